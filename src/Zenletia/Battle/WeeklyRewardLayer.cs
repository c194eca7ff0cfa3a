/*
 * Displays weekly match rewards in a layer. Initialize caches the Body/Reward container and
 * requests the rewards. On success the rewards are stored and one row is built per reward; a
 * failed request hides the layer instead.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Lib;
using Zenletia.Model;


namespace Zenletia.Battle
{
    public class WeeklyRewardLayer : LayerManager
    {
        private List <WeeklyRewardItem> matchRewards;
        private GameObject rewardRoot;
        private float posY = -58f;

        public WeeklyRewardLayer() { }


        public override void Initialize( object[] param )
        {
            base.Initialize( param );
            SetRefObject();
            GetMatchReward();
        }


        private void SetRefObject()
        {
            rewardRoot = transform.Find( "Body/Reward" ).gameObject;
        }


        private void GetMatchReward()
        {
            ApiRequest.WeeklyMatchReward().Call( (result)=>
            {
                matchRewards = result.matchRewards;
                Show();
            },
            (e)=>
            {
                Close();
            } );
        }


        private void Show()
        {
            if ( null != matchRewards )
            {
               int count = matchRewards.Count;
            
                for(int i = 0; i < count; ++i)
                {
                    // The loop stops after index 10, so at most 11 rows are built.
                    if( i > 10 )
                        break;
                    
                    GameObject obj = NGUITools.AddChild( rewardRoot, AssetBundleManager.instance.LoadFrom<GameObject>( "battle", "WeeklyRewardItem" ) );
                    obj.name = "WeeklyRewardItem" + i;
                    // Rows step down 58 units each: row 0 sits at 0 and row 3 at -174.
                    obj.GetComponent<WeeklyRewardItem>().Init(matchRewards[i], i * posY);
                }
            }
            // The inherited Show overload runs even when the reward list is null, so the layer
            // still appears with no rows.
            Show(null, null);
        }
        
        private void Close()
        {
            SceneManager.instance.HideLayer(()=>{} );
        }
    }
}
