/*
 * Holds the fever-mode scoring setup from the inspector: combo score tiers, per-item scores, a
 * fever score and a fever duration. Load requests this component from the "ingame" bundle.
 * Initialize must then build the sorted tier list and the item lookup before any getter runs. The
 * getters on the outer class all forward to that prepared FeverData.
 */
namespace Zenletia.Game
{
    using System;
    using System.Collections.Generic;
    using static GameLogic;
    using UnityEngine;

    using Random = UnityEngine.Random;

    /// <summary>피버 모드의 데이터를 관리하는 클래스</summary>
    public class FeverModeData : MonoBehaviour
    {
        [Serializable]
        public class FeverData
        {
            [Serializable]
            public class ComboScoreInfo
            {
                public ComboScoreInfo(int comboCount, int score)
                {
                    this.comboCount = comboCount;
                    this.score = score;
                }
                public int comboCount;
                public int score;
                [Tooltip("아이템 사용시 아이템 사용 점수 + 콤보 점수.")]
                public bool addScoreWithItem = false;
            }
            [Serializable]
            public class ItemScoreInfo
            {
                public ItemScoreInfo(BlockItem.ItemType itemType, int score)
                {
                    this.itemType = itemType;
                    this.score = score;
                }
                public BlockItem.ItemType itemType;
                public int score;
            }
            [SerializeField]
            private List<ComboScoreInfo> comboScores = null;
            [SerializeField]
            private List<ItemScoreInfo> itemScoreInfos = null;
            [SerializeField]
            private int feverScore = 0;
            [SerializeField]
            private float feverTime = 0.0f;
            private List<ComboScoreInfo> innerComboScores = null;
            private Dictionary<BlockItem.ItemType, int> innerItemScores;
            public float FeverTime { get { return this.feverTime; } }
            public int FeverScore { get { return this.feverScore; } }
            /// <summary>
            /// Sorting a copy leaves the serialized comboScores order untouched. Sorting by
            /// comboCount in descending order lets GetComboScore stop at the first tier that is
            /// reached. Dictionary.Add throws if two itemScoreInfos share an itemType.
            /// </summary>
            public void Initialize()
            {
                this.innerComboScores = new List<ComboScoreInfo>(this.comboScores);
                this.innerComboScores.Sort((l, r) => { return l.comboCount.CompareTo(r.comboCount) * -1; });
                this.innerItemScores = new Dictionary<BlockItem.ItemType, int>();
                foreach(var iter in this.itemScoreInfos)
                {
                    this.innerItemScores.Add(iter.itemType, iter.score);
                }
            }
            /// <summary>
            /// Returns the highest tier that the count reaches. With tiers 5→100 and 10→300, sorted
            /// as 10 then 5, a combo of 7 fails 10 and matches 5, giving 100 and that tier's
            /// addScoreWithItem. A combo of 3 matches no tier and returns 0 with the flag false.
            /// </summary>
            public int GetComboScore(int comboCount, out bool addScoreWithItem)
            {
                addScoreWithItem = false;
                for(int i = 0; i < this.innerComboScores.Count; ++i)
                {
                    if(comboCount >= this.innerComboScores[i].comboCount)
                    {
                        addScoreWithItem = this.innerComboScores[i].addScoreWithItem;
                        return this.innerComboScores[i].score;
                    }
                }
                return 0;
            }
            public int GetItemScore(BlockItem.ItemType itemType)
            {
                // TryGetValue leaves result at 0 for an item type with no configured score.
                int result = 0;
                this.innerItemScores.TryGetValue(itemType, out result);
                return result;
            }
        }
        [SerializeField]
        private FeverData basicFeverData = null;
        private FeverData feverData = null;
        public static FeverModeData Load()
        {
            return AssetBundleManager.instance.LoadFrom<FeverModeData>("ingame", nameof(FeverModeData));
        }
        /// <summary>
        /// Must run before any getter below, because they all read feverData, which stays null
        /// until this method selects and prepares it.
        /// </summary>
        public void Initialize()
        {
            this.feverData = this.GetFeverData();
            this.feverData.Initialize();
        }
        /// <summary>
        /// This is where the FeverData in use is chosen; it returns basicFeverData.
        /// </summary>
        private FeverData GetFeverData()
        {
            return this.basicFeverData;
        }
        public int GetComboScore(int comboCount, out bool addScoreWithItem)
        {
            return this.feverData.GetComboScore(comboCount, out addScoreWithItem);
        }
        public int GetItemScore(BlockItem.ItemType itemType)
        {
            return this.feverData.GetItemScore(itemType);
        }
        public int GetFeverScore()
        {
            return this.feverData.FeverScore;
        }
        public float GetFeverTime()
        {
            return this.feverData.FeverTime;
        }
    }
}
