using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// 방장이 게임 시작을 하기 위해 서버로 요청할때 사용한다.
    /// </summary>
    public class GameStartResult
    {
        /// <summary>
        /// 게임 키
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public string gameKey { get; set; }

        /// <summary>
        /// 타임 블록 활성화 여부
        /// 도전탑 스테이지에서 특수 이벤트를 위하여 만들어짐
        /// </summary>
        public bool timeBlockEnable { get; set; }

        /// <summary>
        /// 골든 박스 타입
        /// </summary>
        public TreasureBoxType treasureBoxType;

        /// <summary>
        /// 난이도에 의해 제거되는 허들 개수
        /// </summary>
        public int difficultyRemovableBlocks;

        /// <summary>
        /// 마스터 NPC가 제거하는 페어 개수
        /// </summary>
        public int masterNpcRemovablePairs;

        /// <summary>
        /// 쉬운 아이템 사용 유무
        /// </summary>
        public bool usedEasyItem;

        /// <summary>
        /// 3초 추가 아이템 사용 유무
        /// </summary>
        public bool usedPlus3SecItem;

        /// <summary>
        /// 회수 20(변동) % 감소 아이템을 사용 유무
        /// </summary>
        public bool usedBlinkingSpeedItem;

        /// <summary>
        /// 사용한 회수 20(변동) % 감소 아이템 타입
        /// </summary>
        public GoodsType blinkingSpeedGoodsType;

        /// <summary>
        /// 임시로 아이템 하나를 받을 수 있음(지금은 쉬운아이템, 회수감소아이템만 사용가능)
        /// </summary>
        public GoodsType freeItemGoodsType;

        /// <summary>
        /// 맵 created 축제 불꽃 개수
        /// </summary>
        public List<int> firecrackerCount;

        /// <summary>
        /// 맵 craeted 회전 축제 불꽃 개수
        /// </summary>
        public List<int> spinFirecrackerCount;

        /// <summary>
        /// 맵 created 느낌표 블록 개수
        /// </summary>
        public List<int> exclamationMarkCount;

        /// <summary>
        /// 맵 created 회전 느낌표 블록 개수
        /// </summary>
        public List<int> spinExclamationMarkCount;

        /// <summary>
        /// 맵 created 회전 블록 개수
        /// </summary>
        public List<int> spinBlock;

        /// <summary>
        /// 맵 created 회수 블록 개수(0~3)
        /// </summary>
        public List<int> blinkingBlockCount;

        /// <summary>
        /// 맵 created 물음표 블록 개수
        /// </summary>
        public List<int> questionBlockCount;

        /// <summary>
        /// 감춰진 만복도 아이템 분수의 날리기 효과 제거
        /// </summary>
        public bool exposeFeedBlock;
    }
}
