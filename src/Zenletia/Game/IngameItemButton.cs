using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>
    /// A footer item button with a count and a cool-down: while cooling the button is shut and
    /// its cool-down cover shows until the time has passed.
    /// </summary>
    public class IngameItemButton : MonoBehaviour
    {
        public bool IsCooling { get; private set; }

        UILabel countLabel;
        UISprite coolGauge;
        float coolEnd;

        public void Initialize(GoodsType goodsType)
        {
            countLabel = transform.Find("Text").GetComponent<UILabel>();
            coolGauge = transform.Find("Cool").GetComponent<UISprite>();
            coolGauge.gameObject.SetActive(false);
        }

        public void UpdateStatus(int count)
        {
            countLabel.text = count.ToString();
        }

        public void StartCooling(float seconds)
        {
            IsCooling = true;
            coolEnd = Time.time + seconds;
            coolGauge.gameObject.SetActive(true);
            GetComponent<Collider>().enabled = false;
        }

        void Update()
        {
            if (!IsCooling)
            {
                return;
            }

            if (Time.time < coolEnd)
            {
                return;
            }

            IsCooling = false;
            coolGauge.gameObject.SetActive(false);
            GetComponent<Collider>().enabled = true;
        }
    }
}
