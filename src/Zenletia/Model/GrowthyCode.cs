using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// Growthy에서 사용되는 로그 코드와 아이템 ID매핑 변수들
    /// ※ 제네럴 프로젝트에서만 사용되는 코드를 포함하고 있음 ※
    /// 
    /// ★★★★★
    /// 새로운 아이템 관련 로그코드 추가시, GrowthyHelper.MakeItemLog() 에 케이스 추가 필요!
    /// ★★★★★
    /// 
    /// </summary>
    public class GrowthyCode
    {
        /// <summary>
        /// 아이템 ID (구글 서버에서 사용하는 값과 맞춰줌)
        /// </summary>
        public static Dictionary<GoodsType, string> ITEM_ID = new Dictionary<GoodsType, string>
        {
            {GoodsType.HAMMER_ITEM, "ITEM003"},
            {GoodsType.HINT_ITEM, "ITEM004"},
            {GoodsType.SHUFFLE_ITEM, "ITEM005"},
            {GoodsType.BLIND_ITEM, "ITEM027"},
            {GoodsType.PLUS_BLOCK_ITEM, "ITEM107"},
            {GoodsType.EASY_ITEM, "ITEM032"},
            {GoodsType.MISSILE_ITEM, "ITEM033"},
            {GoodsType.AUTO_HINT_ITEM, "ITEM041"},
            {GoodsType.PLUS3SEC_ITEM, "ITEM036"},
            {GoodsType.GAME_FREEZER, "ITEM013"},
            {GoodsType.HEART_FREE_PASS, "ITEM011"},
            {GoodsType.HEART_EXTENDER, "ITEM012"},
            {GoodsType.SPADE_FREE_PASS, "ITEM024"},
            {GoodsType.HEART_30MIN_FREE_PASS, "ITEM065"},
            {GoodsType.AUTO_HINT_ITEM_30MIN_FREE_PASS, "ITEM067"},
            {GoodsType.PLUS_3SEC_ITEM_30MIN_FREE_PASS, "ITEM066"},
            {GoodsType.WORLD_OPEN_COUPON, "ITEM006"},
            {GoodsType.ADHOC_WORLD_OPEN, "ITEM015"},
            {GoodsType.ADHOC_TIME_EXTENDER_10, "ITEM016"},
            {GoodsType.ADHOC_TIME_EXTENDER_20, "ITEM017"},
            {GoodsType.ADHOC_TIME_EXTENDER_2_10, "ITEM030"},
            {GoodsType.ADHOC_TIME_EXTENDER_2_20, "ITEM031"},
            {GoodsType.TIME_EXTENDER_10_COUPON, "ITEM007"},
            {GoodsType.TIME_EXTENDER_20_COUPON, "ITEM008"},
            {GoodsType.NORMAL_PET_SPIN_COUPON, "ITEM021"},
            {GoodsType.PREMIUM_PET_SPIN_COUPON, "ITEM009"},
            {GoodsType.COSTUME_COUPON, "ITEM039"},
            {GoodsType.RANDOMBOX_MEDAL_COUPON, "ITEM064"},
            {GoodsType.EXPLORE_TREASURE_IRON_COUPON, "ITEM069"},
            {GoodsType.ADHOC_TIME_EXTENDER_3_15, "ITEM084"},
        };

        /// <summary>
        /// 아이템 명 (구글 서버에서 사용하는 값과 맞춰줌)
        /// </summary>
        public static Dictionary<string, string> ITEM_NAME = new Dictionary<string, string>
        {
            {"ITEM003", "HAMMER_ITEM"},
            {"ITEM004", "HINT_ITEM"},
            {"ITEM005", "SHUFFLE_ITEM"},
            {"ITEM027", "BLIND_ITEM"},
            {"ITEM032", "EASY_ITEM"},
            {"ITEM033", "MISSILE_ITEM"},
            {"ITEM041", "AUTOHINT_ITEM"},
            {"ITEM036", "PLUS3SEC_ITEM"},
            {"ITEM013", "GAME_FREEZER"},
            {"ITEM011", "HEART_FREE_PASS"},
            {"ITEM012", "HEART_EXTENDER"},
            {"ITEM024", "SPADE_FREE_PASS"},
            {"ITEM065", "HEART_30MIN_FREE_PASS"},
            {"ITEM067", "AUTO_HINT_ITEM_30MIN_FREE_PASS"},
            {"ITEM066", "PLUS_3SEC_ITEM_30MIN_FREE_PASS"},
            {"ITEM006", "WORLD_OPEN_COUPON"},
            {"ITEM015", "ADHOC_WORLD_OPEN"},
            {"ITEM016", "ADHOC_TIME_EXTENDER_10"},
            {"ITEM017", "ADHOC_TIME_EXTENDER_20"},
            {"ITEM030", "ADHOC_TIME_EXTENDER_2_10"},
            {"ITEM031", "ADHOC_TIME_EXTENDER_2_20"},
            {"ITEM007", "TIME_EXTENDER_10_COUPON"},
            {"ITEM008", "TIME_EXTENDER_20_COUPON"},
            {"ITEM021", "NORMAL_PET_SPIN_COUPON"},
            {"ITEM009", "PREMIUM_PET_SPIN_COUPON"},
            {"ITEM039", "COSTUME_COUPON"},
            {"ITEM064", "RANDOMBOX_MEDAL_COUPON"},
            {"ITEM069", "EXPLORE_TREASURE_IRON_COUPON"},
            {"ITEM084", "ADHOC_TIME_EXTENDER_3_15"},
            {"ITEM107", "PLUS_BLOCK_ITEM"},
        };

        /// <summary>
        /// 팬텀의 재화 변화 코드들
        /// </summary>
        public enum MONEY_CODE
        {
            // 0. NONE
            NONE = 0,

            // 1~29 : Chage(증가)
            G_BUY_AT_SHOP = 1, // 상점에서 직접 구매
            /// <summary>
            /// Codes 1 to 29 mark currency gains; these values are sent as log codes, so never
            /// renumber existing entries.
            /// </summary>
            G_BUY_BY_1ST = 2, // 1위 했을 때
            G_FREE_CHARGE = 3, // 무료 충전
            G_STAGE_PLAY = 4, // 스테이지 클리어 획득
            G_QUEST_PLAY = 5, // 퀘스트 클리어 획득
            G_BATTLE_PLAY = 6, // 일반 랭킹전 보수
            G_FIRST_USE_REWARD = 7, // 최초 사용 보수
            G_ATTENDANCE_REWARD = 8, // 출석 보수
            G_REVIER_REWARD = 9, // 리뷰 보수
            G_SOCIAL_REWARD = 10, // 소셜 보수 받고 골드 획득
            G_BATTLE_RANKING_REWARD = 11, // 주간 랭킹 보수
            G_LASTWEEK_RANKING_REWARD = 12, // 지난주 랭킹 보수
            G_COLLECTION_REWARD = 13, // 컬렉션(MAX펫 완성) 보수
            G_EVENT_REWARD = 14, // 이벤트 보수
            G_OPERATOR_REWARD = 15, // 운영자 보수
            G_BONUS_STAGE_REWARD = 16, // 보너스 스테이지 보수
            G_AUTO_REGENERATION = 17, // AP 자동 리젠(받았을때)
            G_QUEST_REWARD = 18, // 미션 보수
            G_MYSTERYGIFTBOX_REWARD = 19, // 신비한 선물 보수
            G_LUCKYGIFTBOX_REWARD = 20, // 행운의 선물 보수
            G_ARRIVAL_STAGE_REWARD = 21, // 특정 스테이지 도착 보수
            G_COMPLETE_STAGE_REWARD = 22, // 특정 스테이지 클리어 보수
            G_COMPLETE_ADVENTURE = 23, // 모험 완료 보수
            G_LEVEL_UP_TREASURE = 24, // 보물 레벨업 보수
            G_BUY_BONUS_PACK = 25, // 보너스 팩 구매
            G_PRESENT_COSTUME = 26, // 의상 보상
            G_GACHA_MEDAL = 27, // 뽑기 메달 보상 추가
            G_WELCOME_BACK_REWARD = 28, // 슬립자 복귀
            G_DORMANCY_WAKE_REWARD = 29, // 휴면 계정 복구

            // 30~59 : Consumed(소비)
            U_BUY_GOLD = 30, // 골드 구매
            /// <summary>
            /// Codes 30 and above mark currency spending; add new codes after 58 rather than
            /// reusing a number.
            /// </summary>
            U_BUY_AP = 31, // AP 리필 구매
            U_BUY_AP2 = 32, // AP 구매
            U_STAGE_PLAY = 33, // 스테이지 플레이
            U_QUEST_PLAY = 34, // 퀘스트 플레이
            U_BATTLE_PLAY = 35, // 랭킹전 플레이
            U_BUY_ITEM = 36, // 상점에서 아이템 구매
            U_BUY_HAMMER_ITEM = 37, // 망치 분할 능력 아이템 구매
            U_BUY_HINT_ITEM = 38, // 갈림길 제시 능력 아이템 구매
            U_BUY_SHUFFLE_ITEM = 39, // 재배치 능력 아이템 구매
            U_BUY_MISSILE_ITEM = 40, // 미사일 능력 아이템 구매
            U_BUY_BLIND_ITEM = 41, // 공개 능력 아이템 구매
            U_BUY_EASY_ITEM = 42, // 쉬운 능력 아이템 구매
            U_BUY_AUTOHINT_ITEM = 43, // 자동 힌트 능력 아이템 구매
            U_BUY_PLUS3SEC_ITEM = 44, // 3초 추가 능력 아이템 구매

            /// <summary>
            /// Gacha, world opening and slot purchases continue the spending range without a gap.
            /// </summary>
            U_SPIN_NORMALPET_GACHA = 45, // 일반 펫 뽑기
            U_SPIN_PREMIUMPET_GACHA = 46, // 럭키 펫 뽑기
            U_SPIN_COSTUME_GACHA = 47, // 의상 뽑기
            U_WORLD_OPEN = 48, // 월드 개방
            U_PET_SLOT2_OPEN = 49, // 펫 슬롯2개 구매
            U_PET_SLOT3_OPEN = 50, // 펫 슬롯3개 구매
            U_TREASURE_SLOT2_OPEN = 51, // 보물 슬롯2개 구매
            U_TREASURE_SLOT3_OPEN = 52, // 보물 슬롯3개 구매
            U_EXPLORE_SLOT2_OPEN = 53,  // 탐사 슬롯2개 구매
            U_EXPLORE_SLOT3_OPEN = 54,  // 탐사 슬롯3개 구매
            U_EXPLORE_PET_SLOT4_OPEN = 55,  // 탐사 탐험대 슬롯4개 구매
            U_EXPLORE_PET_SLOT5_OPEN = 56,  // 탐사 탐험대 슬롯5개 구매
            U_EXPLORE_PET_SLOT6_OPEN = 57,  // 탐사 탐험대 슬롯6개 구매
            U_BUY_MYSTERYGIFTBOX = 58,  // 신비한 선물 구매
        }

        /// <summary>
        /// 팬텀의 재화 변화 태그
        /// </summary>
        public enum MONEY_TAG
        {
            // 0. NONE
            NONE = 0,

            // 재화
            FC = 1, // FC
            /// <summary>
            /// Currency tags; FC and SC are kept apart from the AP and AP2 tags.
            /// </summary>
            SC = 2, // SC
            AP = 3, // AP
            AP2 = 4, // AP2
        }

        /// <summary>
        /// 소셜에서 사용하는 로그 태그
        /// </summary>
        public enum SOCIAL_TAG
        {
            // 0. NONE
            NONE = 0,
            /// <summary>
            /// SOCIAL is the only non-NONE social tag; every social log uses it.
            /// </summary>
            SOCIAL = 1,
        }

        /// <summary>
        /// 소셜에서 사용하는 로그 코드
        /// </summary>
        public enum SOCIAL_CODE
        {
            // 0. NONE
            NONE = 0,

            /// <summary>
            /// Social action codes; the numeric value is what gets logged, so keep the values
            /// fixed.
            /// </summary>
            SEND_INVITE = 1, // 초대 보내기
            ACCEPT_INVITE = 2, // 초대 받기
            SHOW_OFF = 3, // Show off 보내기
            SEND_PRESENT_HEART = 4, // 하트 선물 보내기
            RECEIVE_PRESENT_HEART = 5, // 하트 선물 받기
            REQUEST_HEART = 6, // 하트 부탁
            REQUEST_KEY = 7, // 열쇠 부탁
            ACCEPT_REQUEST_KEY = 8, // 상대방 요청에 의한 열쇠 보내기
        }

        /// <summary>
        /// 아이템 로깅시 사용하는 로그 태그
        /// </summary>
        public enum ITEM_TAG
        {
            // 0. NONE
            NONE = 0,
            /// <summary>
            /// Item log tags: CHANGE for gains or losses, REINFORCE for level changes, which fill
            /// prevLevel.
            /// </summary>
            CHANGE = 1,
            REINFORCE = 2,
        }

        /// <summary>
        /// 아이템 로깅시 사용하는 로그 코드
        /// </summary>
        public enum ITEM_CODE
        {
            // 0. NONE
            NONE = 0,
            /// <summary>
            /// Item log codes; new codes also need a case where item logs are built, as the class
            /// note says.
            /// </summary>
            SOCIAL_REWARD = 1,
            BUY_ITEM = 2,
            GACHA_COSTUME_ITEM = 3,
            GACHA_MYSTERY_ITEM = 4,
            GACHA_MEDAL_ITEM = 5,
            GACHA_NORMAL_PET = 6,
            GACHA_PREMIUM_PET = 7,
            GACHA_COSTUME = 8,
            USE_ITEM = 9,
            USE_COUPON = 10,
            EVENT_ADMIN = 11,
            DAILY_ATTENDANCE_REWARD = 12,
            DAILY_MISSION_REWARD = 13,
            QUESTWORLD_CLEAR_REWARD = 14,
            WORLD_COLLECTION_REWARD = 15,
            USE_WORLD_OPEN = 16,
            ARRIVAL_STAGE_REWARD = 17,
            COMPLETE_STAGE_REWARD = 18,
            LUCKYGIFTBOX_ITEM = 19, // 행운의 선물
            GET_TREASURE_PIECE = 20, // 보물 조각
            GET_TREASURE = 21, // 보물
            GET_TUTORIAL_ITEM = 22, //튜토리얼 아이템 
            LASTWEEK_RANKING_REWARD = 23,
            COSTUME_REWARD = 24,
            BATTLE_RANKING_REWARD = 25,
            /// <summary>
            /// 보너스 팩 보상
            /// </summary>
            BUY_BONUS_PACK = 26,
            /// <summary>
            /// 이벤트 스페셜 패키지 보상
            /// </summary>
            BUY_ITEM_PACKAGE = 27,
            /// <summary>
            /// 슬립 보상
            /// </summary>
            WELCOME_BACK_REWARD = 28,
        }

        /// <summary>
        /// 아이템 로깅시 사용하는 카테고리
        /// </summary>
        public enum ITEM_CATEGORY
        {
            // 0. NONE
            NONE = 0,
            /// <summary>
            /// Category of the logged item; COSTUME and PET are owned by the account, not consumed.
            /// </summary>
            CONSUMPTION = 1, // 소모품
            COSTUME = 2, // 의상, 계정에 소유
            PET = 3, // 펫, 계정에 소유
            TREASURE_MAGIC = 4, // 매직보물
            TREASURE_REWARD = 5, // 월드보물
        }
    }
}
