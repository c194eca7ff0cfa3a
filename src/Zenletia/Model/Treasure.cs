using System.Collections.Generic;

/// <summary>
/// 宝物
/// </summary>
namespace Zenletia.Model
{
    /// <summary>
    /// Master data for one treasure; per-level effects are listed in effects.
    /// </summary>
    public class Treasure
    {
        /// <summary>
        /// 参照番号
        /// </summary>
        public int no;
        /// <summary>
        /// 宝物ID
        /// </summary>
        public string id;
        /// <summary>
        /// 名前
        /// </summary>
        public string name;
        /// <summary>
        /// 稀少度
        /// </summary>
        public int grade;
        /// <summary>
        /// 宝物種別
        /// </summary>
        public TreasureType type;
        /// <summary>
        /// 効果リスト
        /// </summary>
        public List<TreasureEffect> effects;
        /// <summary>
        /// 図鑑表示を行うかのフラグ
        /// </summary>
        public bool display;
        /// <summary>
        /// 図鑑表示での表示順
        /// </summary>
        public int order;
        /// <summary>
        /// 解放ステージ
        /// </summary>
        public int unlockStage;
        /// <summary>
        /// BOSS専用宝物
        /// </summary>
        public bool boss;
        /// <summary>
        /// 装備時に表示する画像のファイル名
        /// </summary>
        public string frame;
    }

    /// <summary>
    /// One effect entry at a given enhancement level, with the piece count needed to reach it.
    /// </summary>
    public class TreasureEffect
    {
        /// <summary>
        /// レベル（強化レベル）
        /// </summary>
        public int level;
        /// <summary>
        /// スキル種別
        /// </summary>
        public TreasureSkillType skillType;
        /// <summary>
        /// 報酬種別
        /// </summary>
        public GoodsType goodsType;
        /// <summary>
        /// ペットID
        /// </summary>
        public int pet;
        /// <summary>
        /// 効果値
        /// </summary>
        public double val;
        /// <summary>
        /// 効果値の単位
        /// </summary>
        public string unit;
        /// <summary>
        /// 強化に必要な宝物かけら数
        /// </summary>
        public int piece;
        /// <summary>
        /// 装備時に表示する画像のファイル名
        /// </summary>
        public string frameId;
    }
}
