/*
 * Gameplay code calls the parameterless notifier methods at fixed points in startup and play, such
 * as splash end, login, terms notice, server login, resource download, game start and end, and
 * pause, and each one invokes its delegate only when a subscriber has assigned one. Money logging
 * works in two phases. SaveMoneyDataBeforeAction snapshots the free and paid balances of four
 * currencies, and a later MoneyLog call takes a second snapshot and sends the differences and the
 * new totals. The snapshot dictionaries are shared static state, so the before-snapshot should be
 * taken before each action whose money change is to be logged, or the change is measured against
 * whatever snapshot came earlier. Item and social records are built on demand from the current
 * user, the stage being played and lookups chosen by the prefix of the item ID.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Util;
using static Zenletia.Model.GrowthyCode;

namespace Zenletia.Support
{
    //+++ Zenletia → Growthy Event
    //++++++++++++++++++++++++++++++++++++++++++++
    public static class ClientEvents
    {
        // Growthyに送信するEvent

        public static System.Action<Boolean> onApplicationPauseEvent;

        /// <summary>
        /// These are plain public delegate fields, not events. A subscriber that assigns with =
        /// replaces any handler already there, while += chains handlers. Any code can also invoke
        /// or clear them directly.
        /// </summary>
        public static System.Action onSplashPostEvent;                  // Splash画面表示終了

        public static System.Action onLineLoginPrevEvent;               // LINE認証前
        public static System.Action onLineLoginPostEvent;               // LINE認証終了

        public static System.Action onNoticePrevEvent;                  // 利用規約同意前
        public static System.Action onNoticePostEvent;                  // 利用規約同意終了
    
        public static System.Action onGameServerLoginPrevEvent;         // ゲームサーバーログイン前
        public static System.Action onGameServerLoginPostEvent;        // ゲームサーバーログイン終了

        public static System.Action onResourceDownloadPrevEvent;        // リソースダウンロード前
        public static System.Action onResourceDownloadPostEvent;        // リソースダウンロード終了

        public static System.Action onGameStartEvent;                   // ゲーム開始
        public static System.Action onGameEndEvent;                     // ゲーム終了

        // 通貨使用ログ用
        private static Dictionary<MONEY_TAG, int> freeMoneyBefore = new Dictionary<MONEY_TAG, int>();
        /// <summary>
        /// Together with the free-before dictionary above, these four hold the per-currency
        /// balances captured by the two snapshot methods. Each snapshot clears and refills its pair
        /// rather than allocating new dictionaries.
        /// </summary>
        private static Dictionary<MONEY_TAG, int> paidMoneyBefore = new Dictionary<MONEY_TAG, int>();
        private static Dictionary<MONEY_TAG, int> freeMoneyAfter = new Dictionary<MONEY_TAG, int>();
        private static Dictionary<MONEY_TAG, int> paidMoneyAfter = new Dictionary<MONEY_TAG, int>();

        // ペット目押しガチャから出現するペットのリストを通知するEvent
        public static Action<List<UserPet>> onSpinPets;

        // 通貨・ソーシャルにかかわるイベントログエベント
        public static Action<GrowthyMoneyLog> onMoneyEvent;
        public static Action<GrowthySocialLog> onSocialEvent;
        public static Action<GrowthyItemLog> onItemEvent;


        /// <summary>
        /// Passes the pause flag through unchanged. The null check keeps this and every notifier
        /// below harmless when nothing is subscribed.
        /// </summary>
        public static void ApplicationPause(Boolean pause)
        {
            if (onApplicationPauseEvent != null)
            {
                onApplicationPauseEvent(pause);
            } 
        }
        // Splash表示終了の通知
        public static void SplashPost()
        {
            if (onSplashPostEvent != null)
            {
                onSplashPostEvent();
            }
        }

        // LINE認証前の通知
        public static void LineLoginPrev()
        {
            if(onLineLoginPrevEvent != null)
            {
                onLineLoginPrevEvent();
            }
        }


        // LINE認証後の通知
        public static void LineLoginPost()
        {
            if (onLineLoginPostEvent != null)
            {
                onLineLoginPostEvent();
            }
        }

        // 利用規約同意前の通知
        public static void ShowNoticePrev()
        {
            if (onNoticePrevEvent != null)
            {
                onNoticePrevEvent();
            }
        }

        // 利用規約同意後の通知
        public static void ShowNoticePost()
        {
            if (onNoticePostEvent != null)
            {
                onNoticePostEvent();
            }
        }


        // リソースダウンロード開始前の通知
        public static void ResourceDownloadPrev()
        {
            if (onResourceDownloadPrevEvent != null)
            {
                onResourceDownloadPrevEvent();
            }
        }

        // リソースダウンロード終了の通知
        public static void ResourceDownloadPost()
        {
            if (onResourceDownloadPostEvent != null)
            {
                onResourceDownloadPostEvent();
            }
        }

        // ゲームサーバーログイン前の通知
        public static void GameServerLoginPrev()
        {
            if(onGameServerLoginPrevEvent != null)
            {
                onGameServerLoginPrevEvent();
            }
        }

        // ゲームサーバーログイン終了の通知
        public static void GameServerLoginPost()
        {
            if (onGameServerLoginPostEvent != null)
            {
                onGameServerLoginPostEvent();
            }
        }

        // ゲーム開始の通知
        public static void GameStart()
        {
            if (onGameStartEvent != null)
            {
                onGameStartEvent();
            }
        }

        // ゲーム終了の通知
        public static void GameEnd()
        {
            if(onGameEndEvent != null)
            {
                onGameEndEvent();
            }
        }

        // ペットガチャで出現したリストを送信
        public static void SpinPets(List<UserPet> spinPets)
        {
            if (onSpinPets != null)
            {
                onSpinPets(spinPets);
            }
        }

        //+++ ログ送信処理
        //++++++++++++++++++++++++++++++++++++++++++++
        private static Dictionary<string, int> ErrorCacheByMessage;

        // 通貨ログの送信
        public static void MoneyLog(MONEY_TAG tag, MONEY_CODE code, string desc = "")
        {
            // When no money subscriber is attached, neither the after-snapshot nor the log
            // happens, so the after values only stay current while someone listens.
            if(onMoneyEvent != null)
            {
                SaveMoneyDataAfterAction();         // 通貨増減時の差分を計算するためにアクション後の値を取得しておく
                // Each change is the after value minus the before value. For example, 500 free
                // diamonds at the before-snapshot and 450 now gives freeAmount -50, so spending is
                // negative and gains are positive.
                int freeAmount = GetMoneyFreeAmount(tag);
                int paidAmount = GetMoneyPaidAmount(tag);
                // A record is sent if either the free part or the paid part moved. The
                // after-snapshot has already been refreshed even when this returns early.
                if(freeAmount == 0 && paidAmount == 0)
                {       // 通貨変動がない場合はログを送信しない
                    return;
                }
                // The totals are the after-snapshot values, meaning the balances as of this call,
                // not as of the before-snapshot.
                GrowthyMoneyLog log = new GrowthyMoneyLog
                {
                    tag = tag,
                    code = code,
                    maxClearedStage = LocalInfo.instance.User.maxClearedStage,
                    freeAmount = freeAmount,
                    freeTotal = GetMoneyFreeTotal(tag),
                    paidAmount = paidAmount,
                    paidTotal = GetMoneyPaidTotal(tag),
                    desc = desc,
                };
                onMoneyEvent(log);
            }
        }

        /// <summary>
        /// The caller supplies the size of the change and whether it is free or paid, instead of
        /// deriving the change from the snapshots. The totals still come from the fresh
        /// after-snapshot. Unlike MoneyLog, a NONE tag is rejected before anything is done.
        /// </summary>
        public static void MoneyLogPartiallyManual(MONEY_TAG tag, MONEY_CODE code, int amount, bool isFree, string desc = "")
        {   // ログ送信タイミングにズレ（消費タイミングの方が遅い）が発生してしまう問題のための暫定的な対策用
            if (onMoneyEvent != null && tag != MONEY_TAG.NONE)
            {
                SaveMoneyDataAfterAction();         // 通貨増減時の差分を計算するためにアクション後の値を取得しておく
                if (amount == 0)
                {       // 通貨変動がない場合はログを送信しない
                    return;
                }
                // Exactly one of freeAmount and paidAmount carries the given amount, and the other
                // is 0. A negative amount passes through as a spend.
                GrowthyMoneyLog log = new GrowthyMoneyLog
                {
                    tag = tag,
                    code = code,
                    maxClearedStage = LocalInfo.instance.User.maxClearedStage,
                    freeAmount = isFree ? amount : 0,
                    freeTotal = GetMoneyFreeTotal(tag),
                    paidAmount = isFree ? 0 : amount,
                    paidTotal = GetMoneyPaidTotal(tag),
                    desc = desc,
                };
                onMoneyEvent(log);
            }
        }

        /// <summary>
        /// Unlike the partial variant, the total for the chosen side is the before value plus the
        /// amount, and that sum is written back into the before dictionary. Repeated calls
        /// therefore accumulate. For example, with 100 free coins in the before-snapshot, calls
        /// with -30 and then -20 report totals of 70 and then 50. isFree defaults to true here.
        /// </summary>
        public static void MoneyLogFullyManual(MONEY_TAG tag, MONEY_CODE code, int amount, bool isFree = true, string desc = "")
        {   // ログ送信タイミングにズレ（消費タイミングの方が遅い）が発生してしまう問題のための暫定的な対策用
            if (onMoneyEvent != null && tag != MONEY_TAG.NONE)
            {
                SaveMoneyDataAfterAction();         // 通貨増減時の差分を計算するためにアクション後の値を取得しておく
                if (amount == 0)
                {       // 通貨変動がない場合はログを送信しない
                    return;
                }
                // Only the side named by isFree gets the manual total. The other side's total
                // comes from the after-snapshot, which may not reflect the same moment.
                GrowthyMoneyLog log = new GrowthyMoneyLog
                {
                    tag = tag,
                    code = code,
                    maxClearedStage = LocalInfo.instance.User.maxClearedStage,
                    freeAmount = isFree ? amount : 0,
                    freeTotal = isFree ? GetMoneyFreeTotalManually(tag, amount) : GetMoneyFreeTotal(tag),
                    paidAmount = isFree ? 0 : amount,
                    paidTotal = isFree ? GetMoneyPaidTotal(tag) : GetMoneyPaidTotalManually(tag, amount),
                    desc = desc,
                };
                onMoneyEvent(log);
            }
        }

        // ソーシャルログの送信
        public static void SocialLog(SOCIAL_CODE code, string friendMid)
        {
            // Only a real social code is logged. The tag is always SOCIAL, and friendMid is passed
            // through as given.
            if (onSocialEvent != null && code != SOCIAL_CODE.NONE)
            {
                GrowthySocialLog log = new GrowthySocialLog
                {
                    tag = SOCIAL_TAG.SOCIAL,
                    code = code,
                    maxClearedStage = LocalInfo.instance.User.maxClearedStage,
                    friendMid = friendMid,
                };
                onSocialEvent(log);
            }
        }

        // アイテムログの送信
        public static void ItemLog(ITEM_CODE code, ITEM_CATEGORY category, string itemId, int amount, string desc = "")
        {
            // Only an ID equal to the empty string is skipped; this matches what GetItemId returns
            // for unmapped goods. Every other ID goes to the helpers below.
            if (onItemEvent != null && itemId != string.Empty)
            {
                // GetItemLevel can run up to three times for one record, through the tag, the
                // level and the previous level. Each run repeats the inspector lookup for the
                // item.
                GrowthyItemLog log = new GrowthyItemLog
                {
                    tag = GetItemTag(code, itemId),
                    code = code,
                    category = category,
                    maxClearedStage = LocalInfo.instance.User.maxClearedStage,
                    playedStage = GetPlayedStage(),
                    itemId = itemId,
                    itemName = GetItemName(itemId),
                    amount = amount,
                    level = GetItemLevel(itemId),
                    prevLevel = GetItemPrevLevel(itemId),
                    desc = desc,
                };
                onItemEvent(log);
            }
        }

        // プレイ中のステージを取得（ゲーム外は0）
        private static int GetPlayedStage()
        {
            return ZenleTiaUtils.IsIngame() ? SharedData.instance.stage : 0;
        }

        // レベル2以上のアイテムはタグを再強化に
        private static ITEM_TAG GetItemTag(ITEM_CODE code, string itemId)
        {
            ITEM_TAG tag = ITEM_TAG.NONE;

            if(code == ITEM_CODE.GET_TREASURE_PIECE)
            {   // お宝欠片はLv概念を持たないので強制で変更に
                tag = ITEM_TAG.CHANGE;
                return tag;
            }
            
            // The level decides the tag even when the record is a gain. For example, a pet at
            // level 3 gives REINFORCE. IDs found in the name table report level 0, so they always
            // give CHANGE, and so do level-1 items.
            int level = GetItemLevel(itemId);
            if (level >= 2) // レベルが2以上は取得であっても再強化とする
            {
                tag = ITEM_TAG.REINFORCE;
            }
            else
            {
                tag = ITEM_TAG.CHANGE;
            }
            return tag;
        }

        /// <summary>
        /// IDs found in the name table return level 0 without any inspector lookup. Other IDs are
        /// split on underscores and dispatched on the first part. For pets, the second part is
        /// parsed as the pet number, so pe_012 looks up pet 12. Costume and treasure IDs are passed
        /// whole. An unknown prefix falls through to 0.
        /// </summary>
        private static int GetItemLevel(string itemId)
        {
            string s;
            int level = 0;
            if(ITEM_NAME.TryGetValue(itemId, out s))
            {   // IDにIDマスターレコードとして存在する場合（バフアイテムなど）
                level = 0;
                return level;
            }
            // IDに数字_が登場する形式を処理
            string[] parts = itemId.Split('_');
            switch(parts[0])
            {   // 数字_が登場するアイテム
                case "pe": // ペット
                    // A pe ID with no underscore, or with a non-numeric second part, makes this
                    // line throw before any log is sent.
                    level = PetInspector.instance.GetUserPet(int.Parse(parts[1])).level;
                    break;
                case "ct": // 衣装
                    level = CostumeInspector.instance.GetMyCostume(itemId).level;
                    break;
                case "tr": // お宝
                case "tm": // マイルトレジャー
                    level = TreasureInspector.instance.GetMyTreasure(itemId).level;
                    break;
            }
            return level;
        }

        /// <summary>
        /// The level is decremented first and then clamped. Level 3 gives 2, level 1 gives 0, and
        /// level 0 would give -1, which becomes 0.
        /// </summary>
        private static int GetItemPrevLevel(string itemId)
        {
            int level = GetItemLevel(itemId);
            return --level >= 0 ? level : 0;
        }

        /// <summary>
        /// Goods types missing from ITEM_ID yield the empty string, which ItemLog treats as no item
        /// and does not log.
        /// </summary>
        public static string GetItemId(GoodsType goods)
        {
            string s;
            if (ITEM_ID.TryGetValue(goods, out s))
            {
                return s;
            }
            return string.Empty;
        }

        /// <summary>
        /// Name table hits return at once. Otherwise the same prefix dispatch as GetItemLevel is
        /// used: pets are looked up by parsed number, costumes and treasures by their full ID. An
        /// unknown prefix gives the empty string.
        /// </summary>
        private static string GetItemName(string itemId)
        {
            string s;
            if (ITEM_NAME.TryGetValue(itemId, out s))
            {
                return s;
            }
            string[] parts = itemId.Split('_');
            switch(parts[0])
            {   // 数字_が登場するアイテム
                case "pe": // ペット
                    return PetInspector.instance.GetPetInfo(int.Parse(parts[1]), true).petString;
                case "ct": // 衣装
                    return CostumeInspector.instance.GetCostumeNameInEnglish(itemId);
                case "tr": // お宝
                case "tm": // マイルトレジャー
                    return TreasureInspector.instance.GetTreasureNameInEnglish(itemId);
            }
            return string.Empty;
        }

        public static string GetPetId(int pet)
        {
            // The number is zero-padded to three digits: 7 becomes pe_007, while 123 and 1234 keep
            // their digits. GetItemLevel and GetItemName parse the number back out of the part
            // after the underscore.
            return "pe_" + string.Format("{0:D3}", pet);
        }

        /// <summary>
        /// Returns its argument unchanged. The value must therefore already start with the ct, tr
        /// or tm prefix that GetItemLevel and GetItemName dispatch on.
        /// </summary>
        public static string GetCostumeId(string costume)
        {
            return costume;
        }

        public static string GetTreasureId(string treasure)
        {
            return treasure;
        }

        // 通貨獲得時のログ作成
        public static void SendGrowthyGetMoneyData(GoodsType goodsType, MONEY_CODE code, string desc = "")
        {
            // 通貨タイプからTag取得
            MONEY_TAG tag = MONEY_TAG.NONE;
            // Goods types with no currency tag send nothing. For mapped types, MoneyLog measures
            // the change against the last before-snapshot.
            tag = GetMoneyTag(goodsType);

            // ログ送信
            if (tag != MONEY_TAG.NONE)
            {
                MoneyLog(tag, code, desc);
            }
        }

        /// <summary>
        /// Only diamonds, coins, hearts and spades map to a tag. Every other goods type returns
        /// NONE, which callers use as the signal to skip logging.
        /// </summary>
        public static MONEY_TAG GetMoneyTag(GoodsType goodsType)
        {
            MONEY_TAG tag = MONEY_TAG.NONE;
            switch (goodsType)
            {
                // ==== 通貨タイプ別のTag
                case GoodsType.DIAMOND:             // 宝石
                    tag = MONEY_TAG.FC;
                    break;
                case GoodsType.COIN:                // コイン
                    tag = MONEY_TAG.SC;
                    break;
                case GoodsType.HEART:               // パズルハート
                    tag = MONEY_TAG.AP;
                    break;
                case GoodsType.SPADE:               // パズルスぺード
                    tag = MONEY_TAG.AP2;
                    break;
            }
            return tag;
        }

        // 通貨消費ログ作成
        public static void SendGrowthyPayMoneyData(string productId)
        {
            // The tag starts as FC and becomes SC only in the cases below that set it. A product
            // ID not listed leaves the code at NONE, and nothing is sent.
            MONEY_TAG tag = MONEY_TAG.FC;
            MONEY_CODE code = MONEY_CODE.NONE;

            switch (productId)
            {
                // === ゴールド、宝石、核系
                case "CP001":
                case "CP002":
                case "CP003":
                case "CP004":
                case "CP005":
                case "CP006":
                case "LP003":
                    code = MONEY_CODE.U_BUY_GOLD;
                    break;
                // === その他
                case "HP001":
                case "HP002":
                    code = MONEY_CODE.U_BUY_AP;
                    break;
                case "MP001":
                case "MP002":
                    code = MONEY_CODE.U_BUY_AP2;
                    break;
                case "HP003":
                case "HP004":
                case "MP004":
                case "SP001":
                case "SP002":
                    code = MONEY_CODE.U_BUY_ITEM;
                    break;
                // バフアイテム
                case "PP001":
                case "PP008":
                case "PP009":
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_BUY_HINT_ITEM;
                    break;
                case "PP016":
                case "PP017":
                case "PP018":
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_BUY_PLUS3SEC_ITEM;
                    break;
                case "PP002":
                case "PP003":
                case "PP004":
                    code = MONEY_CODE.U_BUY_SHUFFLE_ITEM;
                    break;
                case "PP005":
                case "PP006":
                case "PP007":
                    code = MONEY_CODE.U_BUY_HAMMER_ITEM;
                    break;
                case "PP013":
                case "PP014":
                case "PP015":
                    code = MONEY_CODE.U_BUY_MISSILE_ITEM;
                    break;
                case "PP010":
                case "PP011":
                case "PP012":
                    code = MONEY_CODE.U_BUY_EASY_ITEM;
                    break;
                case "PP019":
                case "PP020":
                case "PP021":
                    code = MONEY_CODE.U_BUY_AUTOHINT_ITEM;
                    break;
                case "BP001":
                case "BP002":
                case "BP003":
                    code = MONEY_CODE.U_BUY_BLIND_ITEM;
                    break;
                case "TP001":
                case "TP004":
                case "TP005":
                case "TP007":
                case "TP012":
                    code = MONEY_CODE.U_SPIN_PREMIUMPET_GACHA;
                    break;
                case "TP002":
                case "TP003":
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_SPIN_NORMALPET_GACHA;
                    break; 
                case "TP015":
                    code = MONEY_CODE.U_SPIN_COSTUME_GACHA;
                    break;
                case "OP001":
                    code = MONEY_CODE.U_PET_SLOT2_OPEN;
                    break;
                case "OP002":
                    code = MONEY_CODE.U_PET_SLOT3_OPEN;
                    break;
                case "RP001":
                    code = MONEY_CODE.U_TREASURE_SLOT2_OPEN;
                    break;
                case "RP002":
                    code = MONEY_CODE.U_TREASURE_SLOT3_OPEN;
                    break;
                case "EP001":
                    code = MONEY_CODE.U_EXPLORE_SLOT3_OPEN;
                    break;
                case "EP002":
                    code = MONEY_CODE.U_EXPLORE_SLOT2_OPEN;
                    break;
                // These two IDs share the slot-4 code with EP003 but are logged under SC rather
                // than the default FC. The slot-5 and slot-6 groups below follow the same split.
                case "EP009":
                case "EP006":
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_EXPLORE_PET_SLOT4_OPEN;
                    break;
                case "EP003":
                    code = MONEY_CODE.U_EXPLORE_PET_SLOT4_OPEN;
                    break;
                case "EP010":
                case "EP007":
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_EXPLORE_PET_SLOT5_OPEN;
                    break;
                case "EP004":
                    code = MONEY_CODE.U_EXPLORE_PET_SLOT5_OPEN;
                    break;
                case "EP011":
                case "EP008":
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_EXPLORE_PET_SLOT6_OPEN;
                    break;
                case "EP005":
                    code = MONEY_CODE.U_EXPLORE_PET_SLOT6_OPEN;
                    break;
                case "KP002":                   // 冒険世界開放
                    tag = MONEY_TAG.SC;
                    code = MONEY_CODE.U_WORLD_OPEN;
                    break;
                case "SP005":                   // 神秘の贈り物
                    code = MONEY_CODE.U_BUY_MYSTERYGIFTBOX;
                    break;
                case "IP001":                   // ミルフィーユキャンディ
                case "IP002":                   // ミントチョコキャンディ
                case "IP003":                   // ストロベリーキャンディ
                case "IP004":                   // サンダーマスカットキャンディ
                    code = MONEY_CODE.U_BUY_ITEM;
                    break;
            }

            // ログ送信
            if (code != MONEY_CODE.NONE)
            {
                // The product ID becomes the record's description. Because MoneyLog uses the
                // snapshot difference, nothing is sent if the balances have not changed since the
                // before-snapshot.
                MoneyLog(tag, code, productId);
            }
        }

        // 通貨ログ取得用
        public static void SaveMoneyDataBeforeAction()
        {
            // Call this right before an action whose money change will be logged. The dictionary
            // is cleared before the Add calls because Dictionary.Add throws on a key that is
            // already present.
            freeMoneyBefore.Clear();
            freeMoneyBefore.Add(MONEY_TAG.FC, LocalInfo.instance.User.freeDiamond);
            freeMoneyBefore.Add(MONEY_TAG.SC, LocalInfo.instance.User.freeCoin);
            freeMoneyBefore.Add(MONEY_TAG.AP, LocalInfo.instance.User.freeHeart);
            freeMoneyBefore.Add(MONEY_TAG.AP2, LocalInfo.instance.User.freeSpade);

            paidMoneyBefore.Clear();
            paidMoneyBefore.Add(MONEY_TAG.FC, LocalInfo.instance.User.paidDiamond);
            paidMoneyBefore.Add(MONEY_TAG.SC, LocalInfo.instance.User.paidCoin);
            paidMoneyBefore.Add(MONEY_TAG.AP, LocalInfo.instance.User.paidHeart);
            paidMoneyBefore.Add(MONEY_TAG.AP2, LocalInfo.instance.User.paidSpade);
        }


        /// <summary>
        /// Called by each of the three MoneyLog methods, so the after values always describe the
        /// moment of the most recent log attempt.
        /// </summary>
        private static void SaveMoneyDataAfterAction()
        {
            freeMoneyAfter.Clear();
            freeMoneyAfter.Add(MONEY_TAG.FC, LocalInfo.instance.User.freeDiamond);
            freeMoneyAfter.Add(MONEY_TAG.SC, LocalInfo.instance.User.freeCoin);
            freeMoneyAfter.Add(MONEY_TAG.AP, LocalInfo.instance.User.freeHeart);
            freeMoneyAfter.Add(MONEY_TAG.AP2, LocalInfo.instance.User.freeSpade);

            paidMoneyAfter.Clear();
            paidMoneyAfter.Add(MONEY_TAG.FC, LocalInfo.instance.User.paidDiamond);
            paidMoneyAfter.Add(MONEY_TAG.SC, LocalInfo.instance.User.paidCoin);
            paidMoneyAfter.Add(MONEY_TAG.AP, LocalInfo.instance.User.paidHeart);
            paidMoneyAfter.Add(MONEY_TAG.AP2, LocalInfo.instance.User.paidSpade);
        }

        /// <summary>
        /// A missing key reads as 0. So before any before-snapshot exists, the change equals the
        /// whole current balance; for example, 300 coins now gives +300.
        /// </summary>
        private static int GetMoneyFreeAmount(MONEY_TAG tag)
        {
            int before = 0;
            freeMoneyBefore.TryGetValue(tag, out before);
            int after = 0;
            freeMoneyAfter.TryGetValue(tag, out after);
            return after - before;
        }

        /// <summary>
        /// Reads only the after-snapshot. It returns 0 for a tag that has never been snapshotted.
        /// </summary>
        private static int GetMoneyFreeTotal(MONEY_TAG tag)
        {
            int after = 0;
            freeMoneyAfter.TryGetValue(tag, out after);
            return after;
        }

        /// <summary>
        /// This changes the shared before-snapshot. A later MoneyLog for this tag measures from the
        /// advanced value, so if the real balance has reached that value, MoneyLog sees no change
        /// and sends nothing.
        /// </summary>
        private static int GetMoneyFreeTotalManually(MONEY_TAG tag, int amount)
        {
            int before = 0;
            freeMoneyBefore.TryGetValue(tag, out before);
            before += amount;
            freeMoneyBefore[tag] = before;
            return before;
        }

        /// <summary>
        /// Same after-minus-before rule as the free side, applied to the paid dictionaries.
        /// </summary>
        private static int GetMoneyPaidAmount(MONEY_TAG tag)
        {
            int before = 0;
            paidMoneyBefore.TryGetValue(tag, out before);
            int after = 0;
            paidMoneyAfter.TryGetValue(tag, out after);
            return after - before;
        }

        private static int GetMoneyPaidTotal(MONEY_TAG tag)
        {
            int after = 0;
            paidMoneyAfter.TryGetValue(tag, out after);
            return after;
        }

        /// <summary>
        /// The paid counterpart of the free manual total. It also writes the sum back into the
        /// before dictionary, so later paid changes are measured from it.
        /// </summary>
        private static int GetMoneyPaidTotalManually(MONEY_TAG tag, int amount)
        {
            int before = 0;
            paidMoneyBefore.TryGetValue(tag, out before);
            before += amount;
            paidMoneyBefore[tag] = before;
            return before;
        }
    }
    //++++++++++++++++++++++++++++++++++++++++++++
    //--- Zenletia → Growthy Event
}
