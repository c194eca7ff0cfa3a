/*
 * Models a player's account: currency and item counters, pass and login flags, owned pets,
 * treasures, costumes, pictures and frames, and profile names. Its methods answer questions from
 * those members. GetOwnItemCount maps a numeric item code to a counter, HasBattlePetSlotPurchased
 * maps a slot index to a purchase flag, and the display-name methods choose a nickname or a real
 * name and may shorten it. Name shortening depends on whether mid matches the user held by the
 * LocalInfo singleton, and item codes 90 to 92 read the SharedData singleton, so those calls reach
 * beyond this object.
 */
using System;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Battle;

namespace Zenletia.Model
{
    public class User
    {
        /// <summary>
        /// ConverDisplayName compares this value with the local player's mid to decide whether the
        /// local-user naming rules apply.
        /// </summary>
        public string mid { get; set; }
        public string accessToken { get; set; }

        /** 選択中のワールド番号 */
        public int activeWorld { get; set; }
        /** 選択中のステージ番号 */
        public int activeStage { get; set; }
        /** クリアしたステージのなかでの最大番号 */
        public int maxClearedStage { get; set; }

        /// <summary>
        /// Free, paid and total counts are separate fields, and nothing in this class adds them up,
        /// so total has to be set alongside the others; the same holds for hearts, diamonds and
        /// spades.
        /// </summary>
        public int freeCoin { get; set; }
        public int paidCoin { get; set; }
        public int totalCoin { get; set; }
        /** 予約中で消化できていないスペード */
        public int reservedCoin { get; set; }

        public int freeHeart { get; set; }
        public int paidHeart { get; set; }
        public int totalHeart { get; set; }
        /** 予約中で消化できていないハート */
        public int reservedHeart { get; set; }

        public int freeDiamond { get; set; }
        public int paidDiamond { get; set; }
        public int totalDiamond { get; set; }
        /** 予約中で消化できていないダイヤモンド */
        public int reservedDiamond { get; set; }

        /// <summary>
        /// Unlike coins, hearts and diamonds, spades have no reserved count.
        /// </summary>
        public int freeSpade { get; set; }
        public int paidSpade { get; set; }
        public int totalSpade { get; set; }

        /** 所持ヒントアイテム数 */
        public int hintItem { get; set; }
        /** 所持シャッフルアイテム数 */
        public int shuffleItem { get; set; }
        /** 所持ハンマーアイテム数 */
        public int hammerItem { get; set; }
        /** 所持タイムエキストラ10秒クーポン数 */
        public int timeExtend10Coupon { get; set; }
        /** 所持タイムエキストラ20秒クーポン数 */
        public int timeExtend20Coupon { get; set; }
        /** 所持ペットスピンエキストラクーポン数 */
        public int normalPetSpinCoupon { get; set; }
        /** 所持ペットスピンプレミアムクーポン数 */
        public int premiumPetSpinCoupon { get; set; }
        /** 所持アイテムのミサイル数 */
        public int missileItem;
        /** 所持アイテムのやさしいパネル数 */
        public int easyItem;

        /** LINE連携ユーザーへの通知配信の有効/無効 */
        public bool recieveLineMsg { get; set; }
        /** プッシュ通知ユーザーへの通知配信の有効/無効 */
        public bool recievePushMsg { get; set; }
        /** 連続ログイン日数 */
        public int continualLoginDays { get; set; }
        /** 月毎ログイン日数 */
        public int monthlyLoginDays { get; set; }

        /** 新規ログイン日数 */
        public int newUserLoginDays { get; set; }

        /** チュートリアルステップ */
        public int tutorialStep { get; set; }

        /** セッションキー */
        public string sessionKey { get; set; }

        /** 受取ってないギフトがある事を示すフラグ */
        public bool newPostArrived { get; set; }

        /** ハートの回復までの残り秒数 */
        public int heartGenRemainSeconds { get; set; }
        /** エリクサの回復までの残り秒数 */
        public int spadeGenRemainSeconds { get; set; }
        public int worldOpenCoupon { get; set; }
        /** 所持アイテム数 プラス3秒 */
        public int plus3SecItem;
        /** 所持アイテム数 ブロック透明解除 */
        public int autoHintItem;
        /** 下に上がるブロック追加アイテムの所持数 */
        public int plusBlockItemCount { get; set; }      

        /** 所持ペット */
        public List<UserPet> ownPets { get; set; }

        /** ハートがパスを持っていて延長期間外のときにセットされるフラグ
         * 延長期間:
         * フリーハート保有数が0になった時に10分延長してハートを回復する仕組み。延長する際にこのフラグを立てる
         * 回収のタイミングや通知の条件として使う。 */
        public bool heartExtended { get; set; }
        /** エリクサがパスを持っていて延長期間外のときにセットされるフラグ */
        public bool spadeExtended { get; set; }

        /** 課金プレイヤーフラグ */
        public bool giftPurchased { get; set; }

        /** ゲームフリーザー購入フラグ */
        public bool gameFreezerPurchased { get; set; }

        /** 招待ボーナスの受け取り回数 */
        public int inviteCount { get; set; }

        /** ハートフリーパス期間の有無 */
        public bool heartFreePassPeriod { get; set; }

        /** エリクサフリーパス期間の有無 */
        public bool spadeFreePassPeriod { get; set; }

        /** ハートフリーパスの残り有効時間 */
        public int heartFreePassRemainSec { get; set; }

        /** エリクサフリーパスの残り有効時間 */
        public int spadeFreePassRemainSec { get; set; }

        /** 　ワールドの最終ステージをプレイ中かどうか */
        public bool lastStageInWorld { get; set; }

        /** 　ユーザの総獲得スター数 */
        public int star { get; set; }

        /** プレゼントBOXの受け取り回数　*/
        public int giftPostCount { get; set; }

        /** 取得した画面タグ*/
        public bool limitedShop { get; set; }
        public bool questWorld { get; set; }
        public bool sendGift { get; set; }
        /** 取得した画面タグ*/
        public bool newNotice { get; set; }
        public bool noticePop { get; set; }

        /** 今日のデイリーミッションのクリア報酬受け取るまでまだかどうか */
        public bool hasNewDailyMissionReward { get; set; }

        public string pictureUrl { get; set; }
        public string displayName { get; set; }
        public string displayNickName { get; set; }
        public string statusMessage { get; set; }
        public int bonusStageHeartMileage { get; set; }
        public int questWorldPlayableActiveStage { get; set; }
        public int matchPlayableActiveStage { get; set; }
        public bool secondPetSlotPurchased { get; set; }
        public bool thirdPetSlotPurchased { get; set; }
        public UserPet[] activePets { get; set; }
        public UserTreasure[] activeTreasures { get; set; }
        public UserTreasure[] ownTreasures;
        public UserCostume[] ownCostumes;
        public UserCostume activeCostume { get; set; }
        public bool termsAgreed { get; set; }

        public bool exploreGoldSlotPurchased;
        public bool exploreSilverSlotPurchased;
        public int blindItem { get; set; }
        public bool missionRankingTermsAgreed { get; set; }
        public string activeFrame { get; set; }
        public int costumeCoupon;
        public bool newCostume;
        public int medalCoupon;        
        
        public string activeSpiritId;

        public List<UserProfilePicture> ownProfilePictures;
        public List<UserFrame> ownFrames;
        public UserProfilePicture activeUserProfilePicture;
        public UserFrame activeUserFrame;

        public bool secondTreasureSlotPurchased { get; set; }
        public bool thirdTreasureSlotPurchased { get; set; }
        public bool newTreasure { get; set; }

        public bool isBlinkingSpeedFreePassPeriod { get; set; }
        /// <summary>
        /// A long; GetOwnItemCount treats any value above 0 as an active pass.
        /// </summary>
        public long blinkingSpeedFreePassRemainSec { get; set; }

        /// <summary>
        /// Returns how many of an item the user holds, chosen by a numeric type code, with each
        /// case returning one counter field. Any code not listed returns 0, the same as holding
        /// none, so a wrong code does not fail loudly. Example: 4 returns hintItem, 107 returns
        /// plusBlockItemCount, and 1 returns 0.
        /// </summary>
        public int GetOwnItemCount(int type)
        {
            switch (type)
            {
                case 4:
                    return hintItem;
                case 5:
                    return shuffleItem;
                case 3:
                    return hammerItem;
                case 27:
                    return blindItem;
                case 33:
                    return missileItem;
                case 32:
                    return easyItem;
                case 36:
                    return plus3SecItem;
                case 41:
                    return autoHintItem;
                case 107:
                    return plusBlockItemCount;
                // Codes 90, 91 and 92 return a flag, not a count: 1 while
                // blinkingSpeedFreePassRemainSec is above 0 or
                // SharedData.instance.isBlinkingSpeedFreeEvent is true, otherwise 0. Because ||
                // short-circuits, a positive remaining time gives 1 without reading the event
                // flag; a remaining time of 0 with no event gives 0.
                case 90:
                case 91:
                case 92:
                    return blinkingSpeedFreePassRemainSec > 0 ||
                    SharedData.instance.isBlinkingSpeedFreeEvent
                    ? 1
                    : 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Slot 0 is always treated as bought, slots 1 and 2 follow their purchase flags, and any
        /// other index, including a negative one, returns false; for example, index 3 gives false.
        /// </summary>
        public bool HasBattlePetSlotPurchased(int slotIndex)
        {
            if (slotIndex == 0) { return true; }
            else if (slotIndex == 1) { return secondPetSlotPurchased; }
            else if (slotIndex == 2) { return thirdPetSlotPurchased; }
            return false;
        }

        /// <summary>
        /// Passes this user's own mid and names to ConverDisplayName, so the local-user test
        /// compares this user with the LocalInfo singleton's user.
        /// </summary>
        public string GetDisplayName(bool isRankingName = false, bool ignoreShortNameIfLocalUser = false)
        {
            return ConverDisplayName(mid, displayName, displayNickName, isRankingName, ignoreShortNameIfLocalUser);
        }

        public static string ConverDisplayName(string mid, string displayName, string displayNickName, bool isRankingName, bool ignoreShortNameIfLocalUser = false)
        {
            const bool IS_USER_LOCAL = true;
            // The null check keeps a missing local User from being dereferenced; in that case
            // isLocalUser is false and only the non-local rules apply.
            bool isLocalUser = (SingletonGameobject<LocalInfo>.instance.User != null && mid == SingletonGameobject<LocalInfo>.instance.User.mid) ? IS_USER_LOCAL : false;

            // IS_USER_LOCAL is just true here, so isNickName is true exactly when displayNickName
            // is non-empty.
            bool isNickName = string.IsNullOrEmpty(displayNickName) != IS_USER_LOCAL;

            string resultName = string.Empty;

            // Ranking names and the local player prefer the nickname and fall back to displayName
            // when the nickname is empty; every other case takes displayName.
            if (isRankingName || isLocalUser)
            {
                resultName = isNickName ? displayNickName : displayName;
            }
            else
            {
                resultName = displayName;
            }

            // 文字列を生データ化する
            var unicodes = System.Text.Encoding.UTF32.GetBytes(resultName);
            // Encodes the name to UTF-32, converts it to UTF-8 and decodes it again; valid text
            // comes back unchanged and unpaired surrogates become replacement characters. If the
            // chosen name is null, GetBytes throws ArgumentNullException.
            var utf8 = System.Text.Encoding.Convert(System.Text.Encoding.UTF32, System.Text.Encoding.UTF8, unicodes);

            resultName =  System.Text.Encoding.UTF8.GetString(utf8);

            // The local player keeps the full name when ignoreShortNameIfLocalUser is set. A
            // ranking name for another player is cut only if it came from a nickname, so a long
            // displayName there stays whole. Every other case falls through to the length check
            // below.
            if (isLocalUser && ignoreShortNameIfLocalUser) { }
            else if ((isRankingName && !isLocalUser))
            {
                if (isNickName)
                {
                    // Length counts UTF-16 code units; at 7 or more, the name becomes its first 4
                    // units followed by "...". Example: the nickname "Starlight" (9) becomes
                    // "Star...", while "Sakura" (6) is kept as is.
                    if(resultName.Length >= 7)
                    {
                        resultName = string.Format("{0}...", resultName.Substring(0, 4));
                    }        
                }
            }
            else if (resultName.Length >= 7)
            {
                // Reached for non-ranking names of other players and for the local player when
                // ignoreShortNameIfLocalUser is false; for example, "Moonriver" becomes "Moon...".
                resultName = string.Format("{0}...", resultName.Substring(0, 4));
            }
            return resultName;
        }

        public bool HasNewProfilePicture
        {
            get
            {
                // A null list gives false. Otherwise Find returns the first picture flagged as
                // new, or null when none is, and the comparison turns that into true or false.
                return ownProfilePictures != null && ownProfilePictures.Find(delegate (UserProfilePicture p) {
                    return p.newProfilePicture;
                }) != null;
            }
        }

        public bool HasNewProfileFrame
        {
            get
            {
                // Follows the same rule as HasNewProfilePicture, using each frame's newFrame flag.
                return ownFrames != null && ownFrames.Find(delegate (UserFrame p) {
                    return p.newFrame;
                }) != null;
            }
        }

        public bool HasActiveProfilePicture { get { return activeUserProfilePicture != null; } }
    
        public bool IsActiveProfilePicture(string id)
        {
            return activeUserProfilePicture != null && activeUserProfilePicture.profilePictureId == id;
        }

        public string GetPictureSpriteName()
        {
            // Returns null when no picture is active; otherwise returns the name
            // ProfilePicture.GetPictureSpriteName gives for the active id, so callers must handle
            // null.
            return activeUserProfilePicture != null
                ? ProfilePicture.GetPictureSpriteName(activeUserProfilePicture.profilePictureId) : null;
        }

        public bool IsActiveProfileFrame(string id)
        {
            return activeUserFrame != null && activeUserFrame.frameId == id;
        }

        public string GetFrameSpriteName()
        {
            // Returns null when no frame is active, as the picture lookup does.
            return activeUserFrame != null ?
                Frame.GetFrameSpriteName(activeUserFrame.frameId) : null;
        }
    }
}
