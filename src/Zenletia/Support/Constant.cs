/*
 * Holds the program's fixed strings and numbers as public compile-time constants. Layer names sit
 * in the nested static class LayerName, and one tag name sits in TagName. Scene names, asset
 * bundle names, server and API values, saved-setting keys, login codes, currency symbols and
 * gameplay numbers such as heart counts, timers and stage-number bases sit directly on Constant.
 * Nothing here runs or keeps state, so callers simply read Constant.X or Constant.LayerName.X in
 * any order. C# copies const values into each caller at compile time, so a changed value reaches
 * another assembly only after that assembly is rebuilt.
 */
namespace Zenletia.Support
{
/// <summary>
/// 定数クラス.
/// </summary>
	public class Constant {
		
    		// CND用URL
    		public const string CDN_URL = "http://cdn.game.example/prod/img/";
    
    		// CDN用データテーブルURL
    		public const string CDN_URL_DATA_TABLE = "http://cdn.game.example/prod/img/";


        /********************アプリケーション固有の定数***********************/
        public static class LayerName
		{
			/*********************ロビー画面レイヤー***********************/
			
			// バトル準備画面レイヤー
			public const string BATTLE_READY_LAYER = "BattleReadyLayer";
            /// <summary>
            /// Layer values are not formed by one rule: StageInfoLayer has no underscore, but
            /// StageReady_Layer on the next line has one. A layer string can't be built from its
            /// constant name or from a neighbour's pattern, and must be copied exactly as written.
            /// </summary>
            public const string STAGE_INFO_LAYER = "StageInfoLayer";
			public const string STAGE_READY_LAYER = "StageReady_Layer";
			
			// 道具購入画面レイヤー
			public const string ITEM_BUY_LAYER = "ItemBuy_Layer";
			
			// ポップアップレイヤー
			public const string POPUP_LAYER = "PopupLayer";
            /// <summary>
            /// This name sits with POPUP_LAYER and carries the POPUP_ prefix, but its value has no
            /// Popup word, so a search for "Popup" in layer values misses PetSlotPurchaseLayer.
            /// </summary>
            public const string POPUP_PET_SLOT_PURCHASE = "PetSlotPurchaseLayer";

            // プロフィールレイヤー
            public const string PROFILE_LAYER = "WorldMapProfileLayer";
			
			// ユーザークーポン情報レイヤー
			public const string MY_COUPON_INFO = "CouponInfoLayer";

            // 購入情報レイヤー
            public const string MY_PURCHASE_INFO = "PurchaseInfo_Layer";
			
			// ニックネーム編集レイヤー
			public const string PROFILE_NICKNAME_LAYER = "WorldMapProfileNickNameLayer";
			
			// プロフィール画像リストレイヤー
			public const string PROFILE_IMAGE_LAYER = "WorldMapProfileImageListLayer";
			
			// プロフィール画像情報レイヤー
			public const string PROFILE_IMAGE_INFO_LAYER = "WorldMapProfileImageInfoLayer";
			
			// ショップ画面レイヤー
			public const string SHOP = "ShopLayer";
            /// <summary>
            /// Three shop variants follow SHOP. The detail value is the special shop value with
            /// Detail put before Layer, e.g. SpecialShopLayer becomes SpecialShopDetailLayer.
            /// </summary>
            public const string SPECIAL_SHOP_LAYER = "SpecialShopLayer";
            public const string SPECIAL_SHOP_DETAIL_LAYER = "SpecialShopDetailLayer";
			public const string LIMITED_SHOP_LAYER = "LimitedShopLayer";
			
			// LINEフレンドレイヤー
			public const string LINE_FRIEND = "LineFriendLayer";

			// DBフレンドレイヤー
			public const string GAME_FRIEND = "GameFriend_Layer";


			// ハートプレゼントレイヤー
			public const string POST_LAYER = "PostLayer";

            // ハートの所持数が最大になった時のPop-upレイヤー
            public const string MAX_HEART_ALERT_LAYER = "MaxHeartPopupLayer";
			
			// プレゼント情報レイヤー
			public const string SOCIAL_POST_INFO_LAYER = "SocialPostInfo_Layer";
			/// <summary>
			/// The two post info values differ in form: the social one is SocialPostInfo_Layer and
			/// the system one is SystemPostInfoLayer. A suffix search such as "PostInfo_Layer"
			/// finds only the first.
			/// </summary>
			public const string SYSTEM_POST_INFO_LAYER = "SystemPostInfoLayer";
			
			// ペットショップ画面レイヤー
			public const string PET_SHOP = "PetShopLayer";
			// ペットショップフィルター
			public const string PET_SHOP_FILTER = "PetShopFilterLayer";
			// ペットスピン画面レイヤー
			public const string PET_SPIN = "PetSpinLayer";
			// ペットスピン結果画面レイヤー
			public const string PET_SPIN_RESULT = "PetSpinResultLayer";
			// ペット設定サブレイヤー
			public const string PET_SELECT = "PetSelectorLayer";
            // ロビー画面設定済みペットレイヤー
            public const string PET_EQUIP_FOR_BATTLE = "PetEquipForBattleLayer";
            // ペット情報サブレイヤー
            public const string PET_INFO = "PetInfoLayer";
            // ペット画面共通ポップアップレイヤー
            public const string PET_ALL_POPUP = "PetAllPopupLayer";
			// ペットスピン前確認のポップアップレイヤー
			public const string PET_SPIN_CONFIRM_LAYER = "PetSpinConfirmLayer";

			// ペット強化のポップアップレイヤー
			public const string PET_HOW_TO_UPGRADE = "PetHowToUpgradeLayer";
			// ペットコレクション
			public const string PET_COLLECTION = "PetCollectionLayer";
			// ペットコレクション　一枚
			public const string PET_COLLECTION_BOOK = "PetCollectionBookLayer";
			// ペットコレクション　報酬
			public const string PET_COLLECTION_REWARD = "PetCollectionRewardPopupLayer";
			// ランダム配布箱
			public const string RANDOM_BOX = "RandomBox_Layer";
			
			// 連続アクセスボーナス画面
			public const string CONTINUE_ATTENDANCE = "ContinueAttendanceRewards_Layer";
			// 累積アクセスボーナス画面
			public const string CUMULATIVE_ATTENDANCE = "CumulativeAttendanceRewards_Layer";
			
			// 門解放レイヤー
			public const string GATE_OPEN = "GateOpenLayer";
			/// <summary>
			/// The completion value puts its words in another order (OpenGate...) than GATE_OPEN's
			/// GateOpen..., so a prefix match on "GateOpen" finds only GATE_OPEN.
			/// </summary>
			public const string GATE_OPEN_COMPLETE = "OpenGateCompleteLayer";
			
			//星数ランキング
			public const string STAR_RANKING = "StarRankingLayer";
			
			//フレンドレイヤー
			public const string FRIENDS_LAYER = "FriendsLayer";
			
			//Bavotan応援プレゼント
			public const string CHEERING_GIFT = "CheeringGift_Layer";
			
			//最後まで辿り着いたプレイヤーレイヤー
			public const string LAST_WORLD = "LastWorldLayer";
			
			//設定レイヤー
			public const string SETTING = "SettingLayer";
			
			//プッシュ通知設定
			public const string PUSH_NOTIFICATION_LAYER = "PushNotificationLayer";

			//あたらしくきたボタン（AW20）
			public const string NEWBIE_ATTENDANCE = "NewbieAttendanceRewardsLayer";

			//帰ってきてボタン（AW30）
			public const string COMEBACK_REQUEST = "ComebackRequestLayer";
			
			public const string LANGUAGE_SELECT = "LanguageSelectLayer";
			
			/// <summary>
			/// This is one of the layer values written with the _Layer suffix, like ItemBuy_Layer
			/// and RandomBox_Layer above.
			/// </summary>
			public const string MARKET_REVIEW = "MarketReview_Layer";
			
			// バトルモードは休み中ポップアップレイヤー
			public const string BATTLE_MODE_CLOSED_POPUP = "BattleModeClosedPopupLayer";
			
			/// <summary>
			/// There are six treasure layer names. Five constant names start with TREASURE_, but
			/// the slot purchase one uses the POPUP_ prefix the way POPUP_PET_SLOT_PURCHASE does.
			/// Even so, all six values begin with Treasure.
			/// </summary>
			public const string TREASURE_MAIN = "TreasureMainLayer";
			public const string TREASURE_SCROLL = "TreasureScrollLayer";
			public const string TREASURE_INVENTORY = "TreasureInventoryLayer";
			public const string TREASURE_TUTORIAL = "TreasureTutorialLayer";
			public const string POPUP_TREASURE_SLOT_PURCHASE = "TreasureSlotPurchaseLayer";
			public const string TREASURE_RESULT_LAYER = "TreasureResultLayer";
			
			//マッチ申請／受諾レイヤー
			public const string INVITE_CONFIRM_LAYER = "InviteConfirm_Layer";
			
			// 日替わりミッションレイヤー
			public const string DAILY_MISSION = "DailyMissionLayer";

			// 特別ステージレイヤー
            public const string BONUS_STAGE = "BonusStage_Layer";

            // リクエスト書見をもらうレイヤー
            public const string REQUEST_ITEM_POPUP_LAYER = "RequestItemPopupLayer";

            // お知らせバナーレイヤー
            public const string EVENT_NOTICE_BANNER_LAYER = "EventNoticeBannerLayer";

            // イベント詳細レイヤー
            public const string EVENT_NOTICE_FULL_LAYER = "EventNoticeFullLayer";

            // 推奨アイテム購入レイヤー
            public const string LEAD_ITEM_SPECIAL_SHOP_LAYER = "LeadItemSpecialShopLayer";

            /***********************インゲーム共通レイヤー*******************************/

            // ステージ到着イベントレイヤー
            public const string STAGE_ARRIVE_LAYER = "StageArriveLayer";

			//スター数でチェストイベント報酬レイヤー
			public const string STAR_COLLECTION_REWARD_LAYER = "StarCollectionRewardLayer";

            //ステージNavigateレイヤー
            public const string WORLD_NAVIGATE_LAYER = "WorldNavigateLayer";


			/***********************バトル画面レイヤー*******************************/
			// リザルト成功画面レイヤー
			public const string BATTLE_RESULT_LAYER = "ResultBattleLayer";

			// バトルモードランキング報酬レイヤー
			public const string BATTLE_RANKING_REWARD_LAYER = "BattleRankingRewardLayer";
			
			// リクエスト書披見をもらう・シェアするポップアップレイヤー
			public const string REQUEST_BATTLE_POPUP_LAYER = "RequestBattlePopupLayer";

			// バトルモードウィークリー報酬レイヤー
			public const string BATTLE_WEEKLY_REWARD_LAYER = "WeeklyRewardLayer";
			
			// ◆万里の長城対策用　フレンド招待ポップアップレイヤー
			public const string BATTLE_INVITE_FRIEND_POPUP_LAYER = "BattleInvitePopupLayer";
			
			
			/***********************頂上決戦レイヤー*******************************/
			
			// 頂上決戦レイヤー
			public const string BATTLE_TEAM_INFO_LAYER = "BattleTeamInfoLayer";
			/// <summary>
			/// Team battle values follow BattleTeam plus a role plus Layer (Info, Select, Reward,
			/// RankingReward). The ranking reward value contains the reward value's words with
			/// Ranking inserted.
			/// </summary>
			public const string BATTLE_TEAM_SELECT_LAYER = "BattleTeamSelectLayer";
            public const string BATTLE_TEAM_REWARD_LAYER = "BattleTeamRewardLayer";
            public const string BATTLE_TEAM_RANKING_REWARD_LAYER = "BattleTeamRankingRewardLayer";
			
			
			/***********************インゲン重要ステージ画面レイヤー*******************************/
			
			// リザルトレイヤー
			public const string INGAME_RESULT_CLEAR_LAYER = "ResultClearLayer";		// クリア
			/// <summary>
			/// The in-game result values all begin with Result. Failure has two separate layers, a
			/// plain one and one with the shop, so choosing the outcome alone does not pick a
			/// single layer.
			/// </summary>
			public const string INGAME_RESULT_FAIL_LAYER = "ResultFailLayer";		// 失敗
            public const string INGAME_RESULT_FAIL_SHOP_LAYER = "ResultFailShopLayer";       // 失敗（ショップ表示）
            public const string INGAME_RESULT_RANK_UP_LAYER = "ResultRankUpLayer";  // ランク昇級
            public const string INGAME_RESULT_FRIEND_LAYER = "ResultFriendLayer";   // フレンド経験値リザルト
            /// <summary>
            /// The two chest event values differ only in Piece versus Reward after IngameChest. The
            /// boss bonus group below repeats this split.
            /// </summary>
            public const string INGAME_CHEST_PIECE = "IngameChestPieceLayer";//チェストイベント（重要ステージ、Würfel)報酬レイヤー
            public const string INGAME_CHEST_REWARD = "IngameChestRewardLayer";//チェストイベント（重要ステージ、Würfel）最終報酬レイヤー

            // ボスステージボーナス
            public const string INGAME_CHEST_BOSS_BONUS = "IngameChestBossBonusLayer";                  // ボスステージボーナス抽選
            /// <summary>
            /// Piece and Reward are appended to the INGAME_CHEST_BOSS_BONUS value, so all three
            /// boss values share the prefix IngameChestBossBonus. A prefix match on that text hits
            /// all three, and one on IngameChest also hits the two chest values above.
            /// </summary>
            public const string INGAME_CHEST_BOSS_BONUS_PIECE = "IngameChestBossBonusPieceLayer";       // ボスステージボーナス抽選（ピース抽選）
            public const string INGAME_CHEST_BOSS_BONUS_REWARD = "IngameChestBossBonusRewardLayer";     // ボスステージボーナス抽選（最終報酬）

			// ミッションスタンプレイヤー
			public const string MISSION_STAMP_LAYER = "MissionStampLayer";
			
			// ダウンロード時利用停止ポップアップ
			public const string BANNED_USER_POPUP_LAYER = "BannedUserPopupLayer";
            
			// コスチュームレイヤー
			public const string COSTUME_SELECTOR_LAYER = "CostumeSelectorLayer";
			// コスチューム情報サブレイヤー
			public const string COSTUME_INFO_LAYER = "CostumeInfoLayer";
			// コスチュームスピン画面レイヤー
			public const string COSTUME_SPIN_LAYER = "CostumeSpinLayer";
			// コスチュームスピン結果画面レイヤー
			public const string COSTUME_SPIN_RESULT_LAYER = "CostumeSpinResultLayer";
			// コスチューム強化のポップアップレイヤー
			public const string COSTUME_HOW_TO_UPGRADE_LAYER = "CostumeHowToUpgradeLayer";
			//コスチューム会員様ボーナス
			public const string COSTUME_LOGIN_BONUS_LAYER = "CostumeLoginBonusLayer";
			// コスチューム画面共通ポップアップレイヤー
			public const string COSTUME_ALL_POPUP = "CostumeAllPopupLayer";
			// コスチュームスピン前確認のポップアップレイヤー
			public const string COSTUME_SPIN_CONFIRM_LAYER = "CostumeSpinConfirmLayer";
			
			// メダルスロット
			public const string MEDAL_SLOT_LAYER = "MedalSlotLayer";
			/// <summary>
			/// The how-to value is the slot value with HowTo inserted before Layer: MedalSlotLayer
			/// becomes MedalSlotHowToLayer.
			/// </summary>
			public const string MEDAL_SLOT_HOW_TO_LAYER = "MedalSlotHowToLayer";
			
			// On Time Event
			public const string ON_TIME_EVENT_LAYER = "OnTimeEventLayer";
			
			// ★挽回支援バージョンアップ★ 休眠復帰ポップアップ
			public const string DORMANT_WAKE_UP_POPUP = "DormantWakeUpPopupLayer";
			
			// ★挽回支援バージョンアップ★ 休眠復帰ポップアップ（累積版）
			public const string DORMANT_CUMULATIVE_WAKE_UP_POPUP = "DormantCumulativeWakeUpPopupLayer";
			
			// ★福引スロット★ 福引スロット
			public const string MYSTERY_SPIN_LAYER = "MysterySpinLayer";
			/// <summary>
			/// The result value is the spin value with Result added before Layer, the same pattern
			/// PET_SPIN_RESULT and COSTUME_SPIN_RESULT_LAYER use.
			/// </summary>
			public const string MYSTERY_SPIN_RESULT_LAYER = "MysterySpinResultLayer";
			
			// ★福袋ショップ★ 福引ショップ
			public const string LUCKY_BAG_SHOP_LAYER = "LuckyBagShopLayer";
			// ★福袋ショップ★ 抽選結果表示
			public const string LUCKY_BAG_RESULT_LAYER = "LuckyBagResultLayer";
			// ★福袋ショップ★ 商品詳細
			public const string LUCKY_BAG_DETAIL_LAYER = "LuckyBagDetailLayer";
			
			// 被リクエスト報酬獲得結果表示レイヤー
			public const string ITEM_RESULT_LAYER = "ItemResultLayer";

			// ★TanTan特典★
			public const string ZENLETIA_BONUS_PACK_LAYER = "ZenleTiaBonusPackLayer";

            // ミッションランキング対戦相手が見つからなかった時のレイヤー
            public const string NO_MATCH_LAYER = "NoMatchLayer";
			
			// ★ミッションランキング★
			// ランキング
			public const string MISSION_RANKING_LAYER = "MissionRankingLayer";

			// ランキング結果
			public const string MISSION_RANKING_CHANGE_LAYER = "MissionRankingChangeLayer";

			// ランキング情報
			public const string MISSION_RANKING_INFO_LAYER = "MissionRankingInfoLayer";

			// ランキング報酬
			public const string MISSION_RANKING_REWARD_LAYER = "MissionRankingRewardLayer";
			
			// ランキング報酬の抽選結果
			public const string MISSION_RANKING_REWARD_RESULT_LAYER = "MissionRankingRewardResultLayer";

			// バナス点報酬
			public const string MISSION_RANKING_BONUS_POINT_LAYER = "MissionRankingBonusPointLayer";

			// チュートリアル
			public const string MISSION_RANKING_TUTORIAL_LAYER = "MissionRankingTutorialLayer";
			
			// 進捗状況の集合時のポップアップ
			public const string MISSION_RANKING_PROGRESS_POPUP = "MissionRankingProgressPopup";
			
			// パズルはまる時のエフェクト
			public const string MISSION_RANKING_PUZZLE_EFFECT = "MissionRankingPuzzleEffect";
			
			// ★重要ステージ、Würfel★
            public const string WORLD_CLEAR_EVENT_LAYER = "WorldClearEventLayer";	// イベント報酬レイヤー
            public const string WORLD_EVENT_POP_LAYER = "WorldEventPopLayer";		// イベント
			
			// ★★グランプリ★★
			public const string GRAND_PRIX_TIME_RECORD_LAYER = "GrandPrixTimeRecordLayer";		// リザルトの前で成果扱うレイヤー
			/// <summary>
			/// Ranking, reward, join and reward result follow the time record layer above, and each
			/// value begins with GrandPrix.
			/// </summary>
			public const string GRAND_PRIX_RANKING_LAYER = "GrandPrixRankingLayer";				// ランキング
			public const string GRAND_PRIX_REWARD_LAYER = "GrandPrixRewardLayer";				// 報酬
			public const string GRAND_PRIX_JOIN_LAYER = "GrandPrixJoinLayer";					// 初めて入った時の確認画面
			public const string GRAND_PRIX_REWARD_RESULT_LAYER = "GrandPrixRewardResultLayer";	// 報酬抽選結果

			/// <summary>
			/// These two result values break the GrandPrix prefix: one is plain TimeRecordLayer,
			/// and the other puts Result first. A search on GrandPrix misses both.
			/// </summary>
			public const string TIME_RECORD_LAYER = "TimeRecordLayer";							// リザルトのレイヤー
			public const string RESULT_GRAND_PRIX_LAYER = "ResultGrandPrixLayer";				// グランプリのリザルトレイヤー
			public const string GRAND_PRIX_ALL_CLEAR_LAYER = "GrandPrixAllClearLayer";			// グランプリ全ステージクリア＆今週中の成果なしの場合コメント画面

			
			// ★★パッケージショップ★★
			public const string PACKAGE_SHOP_LAYER = "PackageShopLayer";						// パッケージショップ
			/// <summary>
			/// The purchase result value shares the Package prefix with PACKAGE_SHOP_LAYER, so a
			/// prefix match on Package finds both.
			/// </summary>
			public const string PACKAGE_PURCHASE_RESULT_LAYER = "PackagePurchaseResultLayer";	// パッケージ購入結果
			
			// ★ペットのコレクション★
			public const string ALPHABET_COLLECTION_LAYER = "AlphabetCollectionLayer";

            // ★条件的販売商品ショップのUI★
            public const string CONDITIONAL_SHOP_LAYER = "ConditionalShopLayer";		

			
			// ★ブロックのコレクション★
			public const string BLOCK_COLLECTION_LAYER = "BlockCollectionLayer";
			
			// ★ミニ召喚★
			public const string MINI_MINI_LAYER = "MiniMiniLayer";

						
			// 協力プレイ
			public const string EPISODE_LAYER = "EpisodeLayer";
			/// <summary>
			/// The reward and notice values each add one word to EpisodeLayer's value, between
			/// Episode and Layer.
			/// </summary>
			public const string EPISODE_REWARD_LAYER = "EpisodeRewardLayer";
			public const string EPISODE_NOTICE_LAYER = "EpisodeNoticeLayer";
			
			// ✕✕ログインイベント✕✕
			public const string LOGIN_EVENT_LAYER = "LoginEventLayer";
			
			// 限界突破ガチャ
			public const string SPECIAL_GACHA_LAYER = "SpecialGachaLayer";

			/// <summary>
			/// This pet gacha value sits next to SPECIAL_GACHA_LAYER but has no Special prefix; the
			/// two share only the Gacha part.
			/// </summary>
			public const string PET_SIMPLE_GACHA_LAYER = "PetSimpleGachaLayer";

			// チュートリアル
			public const string TUTORIAL_LIST_LAYER = "TutorialListLayer";
			/// <summary>
			/// There are four tutorial layer values. TutorialListLayer, TutorialLayer and
			/// TutorialPagesLayer start with Tutorial, while BattleTutorialLayer starts with Battle
			/// and is missed by that prefix.
			/// </summary>
			public const string BATTLE_TUTORIAL_LAYER = "BattleTutorialLayer";
			public const string TUTORIAL_LAYER = "TutorialLayer";
			public const string TUTORIAL_PAGES_LAYER = "TutorialPagesLayer";
			
			// ★帰ってきてくれて嬉しいよ★
			public const string WELCOME_BACK_LAYER = "WelcomeBackLayer";
			
			// ★福特設販売商品ショップのUI★
			public const string CONDITIONAL_PACKAGE_SHOP_LAYER = "ConditionalPackageShopLayer";	
			
			// ★精霊★
			// 精霊メイン
			public const string SPIRIT_MAIN_LAYER = "SpiritMainLayer";
			// 精霊図書
			public const string SPIRIT_BOOK_LAYER = "SpiritBookLayer";
			// 精霊情報
			public const string SPIRIT_INFO_LAYER = "SpiritInfoLayer";
			// 精霊ガチャ
			public const string SPIRIT_GROUND_LAYER = "SpiritGroundLayer";
			// 精霊獲得イベント
			public const string SPIRIT_GET_EVENT_LAYER = "SpiritGetEventLayer";
			// 精霊獲得結果
			public const string SPIRIT_GET_RESULT_LAYER = "SpiritGetResultLayer";
			// 精霊獲得結果（報酬）
			public const string SPIRIT_REWARD_LAYER = "SpiritRewardLayer";
			
			// ★魔法ガチャ★
			public const string MAGICTOWER_POPUP_LAYER  = "MagicTowerPopupLayer"; //メインの中で"魔道の塔"をタップすると、解除条件(Acc割合＋状態メッセージ)レイヤーが表示される。
			/// <summary>
			/// The extra spaces before = in these two lines only align the text and leave the
			/// values unchanged.
			/// </summary>
			public const string MAGICTOWER_HELP_LAYER   = "MagicTowerHelpLayer"; //"魔道の塔"解除条件レイヤー右上にて"?"タップで、説明レイヤーにが表示される。

			//新ランキング
			public const string MAGICTOWER_RESULTREWARD_LAYER = "MagicTowerResultRewardLayer";
		}
		
		// タグ名定義
		public static class TagName
		{
			// ワールドドパーティクル
			public const string WORLD_PARTICLE = "WorldParticle";
		}
		
		// シーン名定義
		public const string SCENE_NAME_BATTLE = "Battle";
		/// <summary>
		/// There are nine scene names, each a single PascalCase word. Every one has a bundle below
		/// whose value is the same word in lowercase, e.g. Battle and battle, QuestWorld and
		/// questworld, MagicTower and magictower.
		/// </summary>
		public const string SCENE_NAME_WORLD = "World";
		public const string SCENE_NAME_INTRO = "Intro";
		public const string SCENE_NAME_INGAME = "Ingame";
		public const string SCENE_NAME_LOADING = "Loading";
		public const string SCENE_NAME_TUTOTIAL = "Tutorial";
		public const string SCENE_NAME_QUEST_WORLD = "QuestWorld";
		public const string SCENE_NAME_GRAND_PRIX = "GrandPrix";
		public const string SCENE_NAME_MAGICTOWER = "MagicTower";

		//バンドル定義
		public const string ASSET_BUNDLE_NAME_INTRO = "intro";
		/// <summary>
		/// Bundle values are all lowercase. C# string == is case-sensitive, so "Battle" == "battle"
		/// is false, and a scene name can't stand in for its bundle name without ToLowerInvariant
		/// or a case-ignoring comparison.
		/// </summary>
		public const string ASSET_BUNDLE_NAME_BATTLE = "battle";
		public const string ASSET_BUNDLE_NAME_DATA = "data";
		public const string ASSET_BUNDLE_NAME_INGAME = "ingame";
		/// <summary>
		/// The block bundle is separate from the ingame bundle; its value is ingame plus block.
		/// </summary>
		public const string ASSET_BUNDLE_NAME_INGAME_BLOCK = "ingameblock";
		public const string ASSET_BUNDLE_NAME_WORLD = "world";
		public const string ASSET_BUNDLE_NAME_LOADING = "loading";
		public const string ASSET_BUNDLE_NAME_TUTORIAL = "tutorial";
		public const string ASSET_BUNDLE_NAME_QUEST_WORLD = "questworld";
		/// <summary>
		/// The questworldbg value is questworld plus bg, the same pairing that world and worldbg
		/// have below.
		/// </summary>
		public const string ASSET_BUNDLE_NAME_QUEST_WORLDBG = "questworldbg";
		public const string ASSET_BUNDLE_NAME_I18N = "i18n";
		public const string ASSET_BUNDLE_NAME_SOUND = "sound";
		public const string ASSET_BUNDLE_NAME_WORLDBG = "worldbg";
		public const string ASSET_BUNDLE_NAME_NOTICE = "notice";
		public const string ASSET_BUNDLE_NAME_PET = "pet";
		public const string ASSET_BUNDLE_NAME_EFFECT = "effect";
		public const string ASSET_BUNDLE_NAME_TREASURE = "treasure";
		public const string ASSET_BUNDLE_NAME_COSTUME = "costume";
		public const string ASSET_BUNDLE_NAME_COLLABO = "collabo";
		public const string ASSET_BUNDLE_NAME_GRAND_PRIX = "grandprix";
		public const string ASSET_BUNDLE_NAME_MINI_MINI = "minimini";
		public const string ASSET_BUNDLE_NAME_PET_COLLECTION = "petcollection";
		public const string ASSET_BUNDLE_NAME_SPECIAL_GACHA = "specialgacha";
		public const string ASSET_BUNDLE_NAME_INVENTORY = "inventory";
		public const string ASSET_BUNDLE_NAME_LOGIN_EVENT = "loginevent";
		public const string ASSET_BUNDLE_NAME_SPIRIT = "spirit";
		public const string ASSET_BUNDLE_NAME_COMMON = "common";
		public const string ASSET_BUNDLE_NAME_MAGICTOWER = "magictower";

		// お知らせAPI URL定義
		public const string NOTICE_PATH = "/api/notice/view";
		public const string REVISIT_USER = "REVISIT_USER2";
		
		// 固定文字定義
		public const string HYPHEN  = "-";
		/// <summary>
		/// These separators are strings, unlike the char currency symbols below, so joining two of
		/// them gives text: COMMA + DOT is ",.", while ',' + '.' would be the int 90.
		/// </summary>
		public const string COMMA   = ",";
		public const string DOT		= ".";
		/// <summary>
		/// These are lowercase forms of the booleans. In .NET, bool.ToString() gives "True" and
		/// "False", so these values don't equal its output under ordinal comparison, although
		/// bool.Parse accepts either case.
		/// </summary>
		public const string LOWER_TRUE  = "true";
		public const string LOWER_FALSE = "false";
		/// <summary>
		/// EQUAL, QUESTION and AMPERSAND are the separators of a URL query string, e.g. QUESTION +
		/// "a" + EQUAL + "1" + AMPERSAND + "b" + EQUAL + "2" gives ?a=1&amp;b=2.
		/// </summary>
		public const string EQUAL       = "=";
		public const string QUESTION    = "?";
		public const string AMPERSAND   = "&";
		/// <summary>
		/// This is the key the chosen language is saved under. Changing its text leaves any value
		/// saved under the old key unread.
		/// </summary>
		public const string LanguageSaveStr = "LANGUAGE"; // セーブ用言語キー
		
		//バトルチュートリアル
		public const string BattleTutorialCheck    = "Battle.Tutorial";
		//無限チュートリアル
		public const string InfiniteBattleTutorialCheck    = "InfiniteBattle.Tutorial";
		
		// ゲームサーバHOST名
		public const string GAME_SERVER_HOST_REAL    = "gameserver.game.example";
		/// <summary>
		/// Ports are strings, not ints, so a caller that needs a number must parse them, e.g.
		/// int.Parse(GAME_SERVER_PORT_SSL) gives 443.
		/// </summary>
		public const string GAME_SERVER_PORT_SSL     = "443";
		public const string GAME_SERVER_PORT_NONSSL  = "443";
		
		//TuneiD用キー
		public const string INSTALLED_TUNE = "InstalledTune"; 
		
		// ゲーム内ハート初期値
		public const int DEFAULT_HEART_COUNT        = 5;
		/// <summary>
		/// Each extended cap is two above its default: hearts go from 5 to 7, and spades go from 5
		/// to 7 as well.
		/// </summary>
		public const int EXTEND_HEART_COUNT         = 7;
		public const int DEFAULT_SPADE_COUNT		= 5;
		public const int EXTEND_SPADE_COUNT			= 7;
		
		// フリーズ時間
		public const float FREEZE_TIME_SECOND = 5.0f;
		
		// プラス時間
		public const float PLUS_TIME_SECOND = 3.0f;

		// TUTUスタン時間
		public const float TUTU_STUN_SECOND = 2.0f;
		
		// ペット最大レベル
		public const int PET_MAX_LEVEL = 10;
		
		/// <summary>
		/// Platform labels are in capitals. Comparing with == is case-sensitive, so "IOS" == "iOS"
		/// is false.
		/// </summary>
		public const string IOS = "IOS";
		public const string ANDROID = "ANDROID";
		public const string CODAPAY = "CODAPAY";
		
		// 通貨単位
		public const char YEN = '¥';
		/// <summary>
		/// The currency symbols are not all one character: NTD is three characters and MMR is the
		/// letter K. Code that pads, strips or measures a symbol can't assume a length of one.
		/// </summary>
		public const string USD = "$";
		public const string NTD = "NT$";
		/// <summary>
		/// KRW and YEN are char, not string, and adding a char to a number gives a number. For
		/// example, YEN + 100 is 265 because '¥' is U+00A5 (165), while YEN + "100" or
		/// YEN.ToString() gives text.
		/// </summary>
		public const char KRW = '₩';
		public const string MMR = "K";
		
		// x座標幅
		public const float SCREEN_WIDTH  = 720f;	
		// y座標幅
		public const float SCREEN_HEIGHT = 1280f;

		// Quest world stages are numbered from this base.
		public const int QUEST_STAGE_NUM      = 10000;
		
		// Bonus stages are numbered from this base.
		public const int BONUS_STAGE_NUM      = 30000;

		// Grand prix stages are numbered from this base.
		public const int GRAND_PRIX_STAGE_NUM = 50000;

		// Magic tower stages are numbered from this base.
		public const int MAGICTOWER_STAGE_NUM = 60000;
		
		// ワールド１のステージ数
		public const int WORLD_1_STAGE_NUM = 20;
		
		// ワールドN(2～)のステージ数
		public const int WORLD_N_STAGE_NUM = 15;
		
		/// <summary>
		/// This value is declared apart from the login kinds below, and 10 does not equal any of
		/// them (1, 2, -11, -13).
		/// </summary>
		public const int CLOSE_LEAD_LINE_LOGIN = 10; // ID連携せずにログインしてる時、閉じると出るLINEアカウント連携へ進むためのpopup
		
		//ログイン種別
		public const int LINE_USER         =  1;// LINEログインユーザー（英語ならTwitterユーザー、FBユーザーも含める）
		/// <summary>
		/// Login kinds are ints. The two user kinds are positive and the two outcome codes below
		/// are negative.
		/// </summary>
		public const int GUEST             =  2;// ゲストログインユーザー
		/// <summary>
		/// CLOSE (-11) and NOT_AGREE_LINE_TERM (-13) skip -12, so the codes are not consecutive and
		/// can't be stepped through by adding or subtracting one.
		/// </summary>
		public const int CLOSE             = -11;// LINE連携ログインでクローズ（自動ログインのためエラーではない）
		public const int NOT_AGREE_LINE_TERM = -13; //LINE連携利用規約に同意していない
		
		/// <summary>
		/// The login method strings differ only for the automatic case, loginWithoutView.
		/// MANUAL_LINE_LOGIN and MANUAL_GUEST_LOGIN both hold login, so the text alone doesn't show
		/// which manual constant produced it.
		/// </summary>
		public const string AUTO_LOGIN = "loginWithoutView";//オート
		public const string MANUAL_LINE_LOGIN = "login";//手動(line)
		public const string MANUAL_GUEST_LOGIN = "login"; //手動（guest)
		
		// プレイヤープリファレンスランク
		public const string PLAYER_PREFS_APP_VERSION = "AppVersion";
		/// <summary>
		/// For these saved-setting keys, the string value is what gets stored, not the constant
		/// name. A constant can be renamed freely, but changing its value leaves anything saved
		/// under the old text behind.
		/// </summary>
		public const string PLAYER_PREFS_BANNER_NOTICE_MGT = "BannerNoticeMgt"; 
        public const string PLAYER_PREFS_FULL_NOTICE_MGT = "FullNoticeMgt";
        /// <summary>
        /// The three notice keys end in Mgt and cover banner, full and pet notices, each under its
        /// own key.
        /// </summary>
        public const string PLAYER_PREFS_PET_NOTICE_MGT = "PetNoticeMgt";
		
		public const string PLAYER_PREFS_INGAME_FAILED_COUNT = "IngameFailedCount";
		
        // マッチ招待受諾状態を保存するプレイヤープリファレンスキー
        public const string PLAYER_PREFS_MATCH_INVITE_STATUS = "MatchInviteStatus";

        /// <summary>
        /// Shown tutorials are kept under one general key, while the treasure and mission ranking
        /// tutorials have separate keys of their own.
        /// </summary>
        public const string PLAYER_PREFS_SHOWED_TUTORIALS = "ShowedTutorials";

        public const string PLAYER_PREFS_SHOWED_TREASURE_TUTORIAL = "ShowedTreasureTutorial";

        // Collabo Event
        public const string PLAYER_PREFS_COLLABO_EVENT = "CollaboEvent";

		// ★TanTan特典 ワールドマップ画面パック１毎日表示する設定
		public const string PLAYER_PREFS_ZENLETIA_BONUS_PACK_DAILY_SHOW = "ZenleTiaBonusPackDailyShow";

		//　ミッションランキング画面、チュートリアルを見たかどうか
		public const string PLAYER_PREFS_SHOWED_MISSION_RANKING_TUTORIAL = "ShowedMissionRankingTutorial";
		
		//　グランプリ説明聞いたかどうか
		public const string PLAYER_PREFS_GRANDPRIX_JOIN_AGREE = "GrandPrixJoinAgree";

		// 精霊の安眠プレイヤープリファレンスキー
		public const string PLAYER_PREFS_SPIRIT_DAILY_SLEEP = "SpiritDailySleep";
	}
	
	
}
