/*
 * Shows a goods icon with an optional amount. FromGoods instantiates the DisplayGoods prefab from
 * the ingame asset bundle under a parent, and Initialize maps the goods type to a sprite through a
 * fixed table. The object is hidden when the goods is null or its type is not in the table.
 */
using UnityEngine;
using Zenletia.Model;
using System.Collections.Generic;

public class DisplayGoods : MonoBehaviour
{
    private UISprite itemSprite;
    private UILabel amountLabel;

    /// <summary>
    /// Only SPADE and HEART are listed; any other type hides the display.
    /// </summary>
    List<DisplayGoodsInfos> infos = new List<DisplayGoodsInfos>()
    {
        new DisplayGoodsInfos()
        {
            type = GoodsType.SPADE,
            atlasName = "ItemAtlas",
            spriteName = "spd_s_s"
        },
        
        new DisplayGoodsInfos()
        {
            type = GoodsType.HEART,
            atlasName = "ItemAtlas",
            spriteName = "heart_s_s"
        }
    };

    private void GetObjReference()
    {
        // Children named Item and Count must exist, or Find returns null and the GetComponent call
        // throws.
        itemSprite = transform.Find("Item").GetComponent<UISprite>();
        amountLabel = transform.Find("Count").GetComponent<UILabel>();
    }

    public void Initialize(Goods goods, bool displayAmount = true)
    {
        if (goods == null)
        {
            gameObject.SetActive(false);
            return;
        }

        GetObjReference();
        DisplayGoodsInfos displayInfo = infos.Find(i => i.type == goods.goodsType);

        if(displayInfo == null)
        {
            gameObject.SetActive(false);
            return;
        }

        amountLabel.gameObject.SetActive(displayAmount);
        amountLabel.text = goods.amount.ToString();
        itemSprite.spriteName = displayInfo.spriteName;
        // Resizes the sprite to its native pixel size after the name change.
        itemSprite.MakePixelPerfect();
    }

    public static DisplayGoods FromGoods(Goods goods, GameObject parent, bool displayAmount = true)
    {
        if (goods == null)
        {
            // Null goods create nothing, whereas an unmapped type still creates the object and
            // returns it inactive.
            return null;
        }

        GameObject go = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "DisplayGoods");
        GameObject obj = NGUITools.AddChild(parent, go);
        DisplayGoods displayGoods = obj.GetComponent<DisplayGoods>();
        displayGoods.Initialize(goods, displayAmount);

        return displayGoods;
    }

    private class DisplayGoodsInfos
    {
        public GoodsType type;
        public string atlasName;
        public string spriteName;
        private float width;
        private float height;
    }
}
