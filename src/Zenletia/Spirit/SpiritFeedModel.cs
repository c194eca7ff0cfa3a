/*
 * Shows one feed item's icon and amount. After Awake has cached both children, SetSpiritFeedInfo
 * fills them through SpiritManager and sets a uniform x and y scale, which is 1 by default.
 */
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Spirit
{
    public class SpiritFeedModel : MonoBehaviour
    {
        UISprite iconImage;
        UILabel amountLabel;

        void Awake()
        {
            Transform tr = transform;
            iconImage = tr.Find("Icon").GetComponent<UISprite>();
            amountLabel = tr.Find("Amount").GetComponent<UILabel>();
        }

        public void SetSpiritFeedInfo(string feedID, int amount, float scale = 1f)
        {
            SpiritManager.instance.SetSpiritFeedIcon(iconImage, feedID);
            amountLabel.text = amount.ToString();

            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
