/*
 * Lists the team ranking reward tiers passed as the first parameter, adding one
 * BattleTeamRewardList prefab from the "battle" asset bundle under the grid for each tier, in list
 * order, before showing the layer.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Battle
{
    public class BattleTeamRewardLayer : LayerManager
    {
        private List<MatchTeamRankingRewards> rankingRewards;

        private GameObject grid;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            rankingRewards = (List<MatchTeamRankingRewards>)param[0];

            SetRefObject();
            SetData();
            Show(null, null);
        }

        /// <summary>
        /// Overrides the base layer's starting position with a point 400 units up.
        /// </summary>
        protected override Vector3 GetInitPosition()
        {
            return new Vector3 (0, 400, 0);
        }

        private void SetRefObject()
        {
            grid = transform.Find("Body/Contents/Grid").gameObject;
        }

        private void SetData()
        {
            GameObject ranking;
            for (int i = 0; i < rankingRewards.Count; i++)
            {
                ranking = NGUITools.AddChild(grid, AssetBundleManager.instance.LoadFrom<GameObject>("battle", "BattleTeamRewardList"));
                ranking.GetComponent<BattleTeamRewardList>().Init(rankingRewards[i]);
            }
        }

        private void Close()
        {
            // Hides with no completion action, so nothing runs after this layer closes.
            SceneManager.instance.HideLayer(null);
        }
    }
}
