/*
 * Builds the right LayerManager subclass for a layer name by adding it as a component to the given
 * GameObject, then renames that object to the name. If the object already has a LayerManager, that
 * one is returned untouched, whatever name is passed. An unknown name adds nothing and returns
 * null.
 */
using System.Collections.Generic;
using Zenletia.World;
using Zenletia.Battle;

namespace Zenletia.Support
{
    /// <summary>
    /// Has only static members, so it is used without creating an instance.
    /// </summary>
    public class LayerManagerFactory
    {
        static Dictionary<string, int> layerIndexMap;
        //----------------------------------------------
        /**
         * LayerManager生成メソッド
         * @params layerName	生成するLayerの名称。例)"ShopLayer"
         * @params targetObject LayerManagerを設定する対象のゲームオブジェクト
         * @returns Layerのインスタンスを返す
         */
        public static LayerManager GenerateLayerManager(string layerName, UnityEngine.GameObject targetObject)
        {
            // Any existing LayerManager is returned, even one of a different subclass than the
            // name asks for, and its GameObject keeps its current name.
            if (null != targetObject.GetComponent<LayerManager>())
            {
                return targetObject.GetComponent<LayerManager>();
            }


            // This stays null unless a case below matches.
            LayerManager layerObject = null;
            // Names are matched exactly and case-sensitively; for example, "BattleReadyLayer" adds
            // BattleOptionUI, not a class with that name.
            switch (layerName)
            {
                //マップ画面
                case "ShopLayer":					layerObject = targetObject.AddComponent<Zenletia.World.ShopLayer>();		break;
				//デイリーキャンペーン
				case "DailyMissionLayer":			layerObject = targetObject.AddComponent<Zenletia.World.DailyMissionLayer>(); break;
                //到達報酬
                case "StageArriveLayer":            layerObject = targetObject.AddComponent<Zenletia.World.StageArriveLayer>(); break;
                //スター図鑑
                case "StarCollectionRewardLayer":   layerObject = targetObject.AddComponent<Zenletia.World.StarCollectionRewardLayer>(); break;
                //フレンド追加
                case "LineFriendLayer":             layerObject = targetObject.AddComponent<Zenletia.World.LineFriendLayer>(); break;
                //スターランキング
                case "StarRankingLayer":            layerObject = targetObject.AddComponent<Zenletia.World.StarRankingLayer>(); break;
                //バトルランキング
                case "BattleRankingRewardLayer":    layerObject = targetObject.AddComponent<Zenletia.Battle.BattleRankingRewardLayer>(); break;
				//BattleReadyLayer
				case "BattleReadyLayer":	layerObject = targetObject.AddComponent<Zenletia.Battle.BattleOptionUI>(); break;
                //期間商品
                case "LimitedShopLayer": layerObject = targetObject.AddComponent<Zenletia.World.LimitedShopLayer>(); break;
                //プロフィール画面
                case "WorldMapProfileLayer": layerObject = targetObject.AddComponent<Zenletia.World.WorldMapProfileLayer>(); break;
				//Treasure
				//宝箱
				case "TreasureMainLayer":   layerObject = targetObject.AddComponent<Zenletia.World.TreasureMainLayer>(); break;
				// Each of the four treasure screens has its own name and class, so each needs its
				// own case.
				case "TreasureScrollLayer"://宝箱確認用の巻物
						layerObject = targetObject.AddComponent<Zenletia.World.TreasureScrollLayer>(); break;
				case "TreasureInventoryLayer": layerObject = targetObject.AddComponent<Zenletia.World.TreasureInventoryLayer>(); break;
				case "TreasureResultLayer": layerObject = targetObject.AddComponent<Zenletia.World.TreasureResultLayer>(); break;
				//お知らせ
				case "PostLayer": layerObject = targetObject.AddComponent<Zenletia.World.PostLayer>(); break;
				//ペットスピンガチャ
				case "PetSpinLayer": layerObject = targetObject.AddComponent<Zenletia.World.PetSpinLayer>(); break;
                // Spin and result screens are separate cases, so a new spin screen needs both
                // added or its result layer comes back null.
                case "PetSpinResultLayer": layerObject = targetObject.AddComponent<Zenletia.World.PetSpinResultLayer>(); break;
				//お知らせ4月リリース
				case "SystemPostInfoLayer":	layerObject = targetObject.AddComponent<Zenletia.World.SystemPostInfoLayer>(); break;

                // This case and the three package shop cases take their types from the imported
                // namespaces, not Zenletia.World.
                case "IngameChestBossBonusLayer": layerObject = targetObject.AddComponent<IngameChestBossBonusLayer>(); break;
                //コスチュームスピンガチャ
                case "CostumeSpinLayer":	layerObject = targetObject.AddComponent<Zenletia.World.CostumeSpinLayer>(); break;
				case "CostumeSpinResultLayer": layerObject = targetObject.AddComponent<Zenletia.World.CostumeSpinResultLayer>(); break;
				//コスチュームログインボーナス
				case "CostumeLoginBonusLayer": layerObject = targetObject.AddComponent<Zenletia.World.CostumeLoginBonusLayer>(); break;
				//MEDALスロット
				case "MedalSlotLayer": layerObject = targetObject.AddComponent<Zenletia.World.MedalSlotLayer>(); break;
                //GPガチャ
                case "MysterySpinLayer":	layerObject = targetObject.AddComponent<Zenletia.World.MysterySpinLayer>(); break;
				case "MysterySpinResultLayer": layerObject = targetObject.AddComponent<Zenletia.World.MysterySpinResultLayer>(); break;
				//福袋
				case "LuckyBagShopLayer":	layerObject = targetObject.AddComponent<Zenletia.World.LuckyBagShopLayer>(); break;
				// The lucky bag shop, result and detail screens map one-to-one onto their own
				// classes.
				case "LuckyBagResultLayer": layerObject = targetObject.AddComponent<Zenletia.World.LuckyBagResultLayer>(); break;
				case "LuckyBagDetailLayer": layerObject = targetObject.AddComponent<Zenletia.World.LuckyBagDetailLayer>(); break;
				//リザルトレイヤー
				case "ItemResultLayer":	layerObject = targetObject.AddComponent<Zenletia.World.ItemResultLayer>(); break;
				//特典達成
				case "ZenleTiaBonusPackLayer": layerObject = targetObject.AddComponent<Zenletia.World.ZenleTiaBonusPackLayer>(); break;
                //ミッションランキング
                case "MissionRankingLayer": layerObject = targetObject.AddComponent<Zenletia.World.MissionRankingLayer>(); break;
                //気まぐれノルマ報酬
                case "WorldClearEventLayer": layerObject = targetObject.AddComponent<Zenletia.World.WorldClearEventLayer>(); break;
                //グランプリ
                case "GrandPrixJoinLayer": layerObject = targetObject.AddComponent<Zenletia.World.GrandPrixJoinLayer>(); break;

                //4月10日追加 新課金ショップ
                case "PackageShopLayer": layerObject = targetObject.AddComponent<PackageShopLayer>(); break;
                //4月10日追加 新課金購入結果ダイアログ
                case "PackagePurchaseResultLayer": layerObject = targetObject.AddComponent<PackagePurchaseResultLayer>(); break;
                //4月10日追加 条件達成型新課金ショップ
                case "ConditionalPackageShopLayer": layerObject = targetObject.AddComponent<ConditionalPackageShopLayer>(); break;

                // Names the code opens whose class is named otherwise.
                case "GateOpenLayer": layerObject = targetObject.AddComponent<Zenletia.World.GateLayer>(); break;
                case "LanguageSelectLayer": layerObject = targetObject.AddComponent<Zenletia.World.WorldLanguageSelectLayer>(); break;
                case "ContinueAttendanceRewards_Layer": layerObject = targetObject.AddComponent<Zenletia.World.ContinueAttendanceRewardLayer>(); break;

                // For an unknown name, nothing is added and the caller gets null, so callers must
                // check the result.
                default: break;
            }

            if (null != layerObject)
            {
                // The GameObject takes the requested name only when this call added the component.
                layerObject.gameObject.name = layerName;
            }

            return layerObject;
        }

    }
}
