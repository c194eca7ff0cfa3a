/*
 * Holds a stage's active flag, last clear grade, best ranking and friend rankings.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	/**
	 * プレイ情報
	 * 		今のところ最終プレイや最高プレイの情報
	 */
	public class StageStatus
	{
		/** 選択中のステージ */
		public bool active { get; set; }
		/** 今のところ最終プレイしたときのクリア評価 */
		public int clearGrade { get; set; }
		/** 今のところ最高到達スコア */
		public Ranking bestRanking { get ; set ; }

		/// <summary>
		/// Stays null until assigned, so readers must check it before iterating.
		/// </summary>
		public List<Ranking> friendRankings { get; set; }
	}
}
