using System.Collections.Generic;
using UnityEngine;
using Zenletia.Game;
using Zenletia.Model;

namespace Zenletia.Support
{
    /// <summary>
    /// Display of goods: the icon sprite and the name of each goods type, taken from the item
    /// asset table ("data" bundle, ItemAssetInfo: a JSON list of {type, icon, name,
    /// nameWithNewLine}, names being localization keys) and, for a type the table lacks, from the
    /// conventions "Text.Item.{type}.Name" and "item_{type}". Rewards, fail guides and purchase
    /// methods are shown as the goods type of the same name.
    /// </summary>
    public static class ItemManager
    {
        private const string ITEM_ASSET_BUNDLE = "data";
        private const string ITEM_ASSET_NAME = "ItemAssetInfo";

        /// <summary>
        /// Loads the item asset table into SharedData.itemAssetInfos, keyed by the type number.
        /// </summary>
        public static void SetItemAssetInfo()
        {
            Dictionary<string, ItemAssetInfo> infos = new Dictionary<string, ItemAssetInfo>();
            TextAsset textAsset = AssetBundleManager.instance.LoadFrom<TextAsset>(ITEM_ASSET_BUNDLE, ITEM_ASSET_NAME, false);
            if (textAsset != null && !string.IsNullOrEmpty(textAsset.text))
            {
                foreach (ItemAssetInfo info in LitJson.JsonMapper.ToObject<List<ItemAssetInfo>>(textAsset.text))
                {
                    infos[info.type.ToString()] = info;
                }
            }
            SharedData.instance.itemAssetInfos = infos;
        }

        #region icons
        public static void SetItemIcon(UISprite sprite, GoodsType goodsType)
        {
            if (sprite == null)
                return;
            ItemAssetInfo info = GetItemAssetInfo(goodsType);
            sprite.spriteName = (info != null && !string.IsNullOrEmpty(info.icon)) ? info.icon : "item_" + (int)goodsType;
        }

        public static void SetItemIcon(UISprite sprite, Goods goods)
        {
            if (goods != null)
                SetItemIcon(sprite, goods.goodsType);
        }

        public static void SetItemIcon(UISprite sprite, PostAttachment attachment)
        {
            if (attachment != null)
                SetItemIcon(sprite, (GoodsType)attachment.attachmentType);
        }

        public static void SetItemIcon(UISprite sprite, RewardType rewardType)
        {
            SetItemIcon(sprite, ConvertRewardToGoods(rewardType));
        }

        public static void SetItemIcon(UISprite sprite, PurchaseMethod purchaseMethod)
        {
            SetItemIcon(sprite, ToGoodsType(purchaseMethod.ToString()));
        }
        #endregion

        #region names
        public static string GetItemName(GoodsType goodsType)
        {
            ItemAssetInfo info = GetItemAssetInfo(goodsType);
            if (info != null && !string.IsNullOrEmpty(info.name))
                return ScriptLocalization.Get(info.name);
            return ScriptLocalization.Get("Text.Item." + (int)goodsType + ".Name");
        }

        public static string GetItemName(Goods goods)
        {
            return goods == null ? string.Empty : GetItemName(goods.goodsType);
        }

        public static void SetItemName(UILabel label, GoodsType goodsType)
        {
            if (label != null)
                label.text = GetItemName(goodsType);
        }

        /// <summary>
        /// The name laid out over two lines where the table has such a version.
        /// </summary>
        public static void SetItemNameWithNewLine(UILabel label, GoodsType goodsType)
        {
            if (label == null)
                return;
            ItemAssetInfo info = GetItemAssetInfo(goodsType);
            if (info != null && !string.IsNullOrEmpty(info.nameWithNewLine))
                label.text = ScriptLocalization.Get(info.nameWithNewLine);
            else
                label.text = GetItemName(goodsType);
        }
        #endregion

        #region conversions
        public static GoodsType ConvertRewardToGoods(RewardType rewardType)
        {
            return ToGoodsType(rewardType.ToString());
        }

        /// <summary>
        /// The goods a fail guide recommends; the pet guide has none.
        /// </summary>
        public static GoodsType ConvertFailGuideTypeToGoods(FailGuideType failGuideType)
        {
            return ToGoodsType(failGuideType.ToString());
        }

        private static GoodsType ToGoodsType(string name)
        {
            GoodsType goodsType;
            if (System.Enum.TryParse(name, false, out goodsType) && System.Enum.IsDefined(typeof(GoodsType), goodsType))
                return goodsType;
            return GoodsType.NONE;
        }
        #endregion

        private static ItemAssetInfo GetItemAssetInfo(GoodsType goodsType)
        {
            Dictionary<string, ItemAssetInfo> infos = SharedData.instance.itemAssetInfos;
            if (infos == null)
                return null;
            ItemAssetInfo info;
            infos.TryGetValue(((int)goodsType).ToString(), out info);
            return info;
        }
    }
}
