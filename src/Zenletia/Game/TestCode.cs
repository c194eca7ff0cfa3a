/*
 * Sets up test data for the game scene and checks the board's block counts. Init reads the test
 * flags in SharedData. With battle test mode alone, it loads a test user, pets and a battle map
 * and turns on match mode. With game, grand prix or map balance test mode, it loads a test user
 * and pets, loads a stage map unless map balance is set, and resets many shared settings to fixed
 * values. Shuffle uses the logic manager taken in Init and logs every block shape whose count is
 * odd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Game
{
    public class TestCode : MonoBehaviour
    {
        private GameLogic logicManager;

        public void Init()
        {

            // If none of the three in-game test modes is set, only the battle test setup can run,
            // and the method returns before it touches the board.
            if (!(SharedData.instance.isGameTestMode || SharedData.instance.isGrandPrixTestMode || SharedData.instance.isMapBalanceTestMode))
            {
                if (SharedData.instance.isBattleTestMode)
                {
                    ApiRequestTest.SetTestUser();
                    ApiRequestTest.SetPetData();
                    ApiRequestTest.SetBattleStageMap();
                    SharedData.instance.matchMode = true;
                }
                return;
            }

            // The logic manager is kept for Shuffle and is assigned only on this path, so Shuffle
            // must come after an Init that reached this line.
            logicManager = SingletonGameobject<BoardController>.instance.LogicManager;

            if (SharedData.instance.isMapBalanceTestMode)
            {
                // Map balance mode adds a new scene object that carries a MapBalanceTest
                // component.
                GameObject work = new GameObject();
                work.name = "MapBalanceTest";
                work.AddComponent<MapBalanceTest>();
            }

            int version = 2000;
            List<AssetBundleInfo> infos = new List<AssetBundleInfo>()
            {
                    new AssetBundleInfo(){bundleName = "Effect", version = version}
                    ,new AssetBundleInfo(){bundleName = "I18N", version = version}
                    ,new AssetBundleInfo(){bundleName = "Intro", version = version}
                    ,new AssetBundleInfo(){bundleName = "Ingame", version = version}
                    ,new AssetBundleInfo(){bundleName = "IngameBlock", version = version}
                    ,new AssetBundleInfo(){bundleName = "Loading", version = version}
                    ,new AssetBundleInfo(){bundleName = "Notice", version = version}
                    ,new AssetBundleInfo(){bundleName = "QuestWorld", version = version}
                    ,new AssetBundleInfo(){bundleName = "QuestWorldBg", version = version}
                    ,new AssetBundleInfo(){bundleName = "Sound", version = version}
                    ,new AssetBundleInfo(){bundleName = "Tutorial", version = version}
                    ,new AssetBundleInfo(){bundleName = "World", version = version}
                    ,new AssetBundleInfo(){bundleName = "WorldBg", version = version}
                    ,new AssetBundleInfo(){bundleName = "Treasure", version = version}
                    ,new AssetBundleInfo(){bundleName = "Pet", version = version}
                    ,new AssetBundleInfo(){bundleName = "Battle", version = version}
                    ,new AssetBundleInfo(){bundleName = "Costume", version = version}
            };

            ApiRequestTest.SetTestUser();
            ApiRequestTest.SetPetData();


            // Map balance mode skips loading the test stage map.
            if (!SharedData.instance.isMapBalanceTestMode)
            {
                ApiRequestTest.SetStageMap();
            }

            // These lines clear the in-game modifiers: no treasure box, no removable pairs or
            // blocks, no equipped start items, no first boss try and no medal event.
            SharedData.instance.ingameTreasureBoxType = TreasureBoxType.NONE;
            SharedData.instance.masterNpcRemovablePairs = 0;
            SharedData.instance.difficultyRemovableBlocks = 0;
            SharedData.instance.gameStart_EasyItemEquipped = false;
            SharedData.instance.gameStart_Plus3SecItemEquipped = false;
            SharedData.instance.gameStart_AutoHintItemEquipped = false;
            SharedData.instance.isFirstTryCurrentBossStage = false;
            SharedData.instance.medalPointEvent = null;
            // The bonus stage gets four gold bar blocks.
            SharedData.instance.bonusStage = new BonusStage { goldbarBlocks = 4 };


            // The stage number is a per-mode offset plus one. A quest run starts at 10000 and
            // gives stage 10001, a bonus run starts at 30000, grand prix starts at 50000, and any
            // other run gives stage 1. The checks run in this order, so quest in-game wins over
            // the grand prix flag.
            int bossId = 0;
            if (ZenleTiaUtils.IsQuestIngame())
            {
                bossId = 10000;
            }
            else if (ZenleTiaUtils.IsBonusIngame())
            {
                bossId = 30000;
            }
            else if (SharedData.instance.isGrandPrixTestMode)
            {
                bossId = 50000;
            }

            SharedData.instance.stage = bossId + 1;

            SharedData.instance.inplayProducts = ApiRequestTest.GetInplayProducts();
            SharedData.instance.timeExtendProducts = ApiRequestTest.GetTimeExtendProducts();
            // Both the second and the third time extension are made available.
            SharedData.instance.secondTimeExtendAvailable = true;
            SharedData.instance.thirdTimeExtendAvailable = true;
            // Three ranking missions with fixed ids are set, and only the red block mission
            // carries extra info.
            SharedData.instance.missionRankingMissions = new List<RankingMissionProgress>
            {
                new RankingMissionProgress { id = 1, type = RankingMissionType.COMBO_5 }
                ,new RankingMissionProgress { id = 5, type = RankingMissionType.QUESTION_BLOCK_CLEAR }
                ,new RankingMissionProgress { id = 7, type = RankingMissionType.RED_BLOCK_CLEAR, extraInfo = "05" }
            };

            SharedData.instance.userBlockCollection = new UserBlockCollection
            {
                currentStep = 1
                ,userWords = new List<BlockCollectionEvent.Word>
                {
                    new BlockCollectionEvent.Word
                    {
                        blockList = new List<string>{"ALPHABET_K_RED", "ALPHABET_E_NONE", "ALPHABET_I_NONE"}
                    }
                    ,new BlockCollectionEvent.Word
                    {
                        blockList = new List<string>{"ALPHABET_P_NONE", "ALPHABET_I_YELLOW", "ALPHABET_L_NONE", "ALPHABET_L_BLUE", "ALPHABET_O_NONE", "ALPHABET_W_RED", "ALPHABET_S_NONE"}
                    }
                }
                ,receivedReward = new List<bool>{false, false}
                ,blockType = BlockCollectionEvent.BlockType.ALPHABET
                ,gainBlock = new BlockCollectionEvent.GainBlock
                {
                    index = 2
                    ,block = "ALPHABET_L_ORANGE"
                }
                ,blockCollectionRewards = new List<RewardGoods>
                {
                    new RewardGoods
                    {
                        goodsType = GoodsType.HINT_ITEM
                        ,petId = -1
                        ,costumeId = "ct_0"
                        ,amount = 2
                    }
                    ,new RewardGoods
                    {
                        goodsType = GoodsType.NONE
                        ,petId = -1
                        ,costumeId = "ct_8"
                        ,amount = 3
                    }
                }
                ,isRewardResult = true
             };
            SharedData.instance.userBlockCollection = null;
            // No free item is granted for the run.
            SharedData.instance.freeItemGoodsType = GoodsType.NONE;
        }

        /// <summary>
        /// No block is moved. The method gathers every playable block on the board and logs each
        /// shape whose count is odd.
        /// </summary>
        public void Shuffle()
        {
            int blockShape;
            int b;
            List<int[]> deck = new List<int[]>();
            // Visits every cell across columns, rows and depth layers.
            for (int i = 0; i < MapData.instance.NUM_COL; i++)
                for (int j = 0; j < MapData.instance.NUM_ROW; j++)
                    for (int k = 0; k < MapData.instance.NUM_DEPTH; k++)
                    {
                        b = logicManager.GetBlockShape(i, j, k);

                        // Blank, obstacle, obstacle border and ice cells are left out. Special
                        // blocks are folded to their normal shape, so both count as one kind.
                        if (logicManager.IsBlank(b) || logicManager.IsObstacleBlock(b) || logicManager.IsObstacleBorder(b) || logicManager.IsIceBlock(b))
                            continue;
                        else
                            deck.Add(new int[] { i, j, logicManager.SpecialToNormal(b) });
                    }

            int count = 0;
            // Each pass takes the shape of the first entry, counts all entries with that shape,
            // then removes them. The loop therefore runs once per distinct shape and stops when
            // the deck is empty. For shapes 3,5,3, the first pass counts two 3s, and the second
            // pass counts one 5 and logs it as an error.
            while (deck.Count > 0)
            {
                string str = string.Empty;
                // Logs the shapes that remain before each pass.
                for (int i = 0; i < deck.Count; i++) str += deck[i][2] + ",";
                Debug.Log("List str:" + str);

                blockShape = deck[0][2];
                count = deck.Count(r => r[2] == blockShape);
                // count % 2 >= 1 holds only for odd counts. The log gives the first entry's
                // column, row and shape, followed by the count.
                if (count % 2 >= 1) Debug.Log("!!!Error" + deck[0][0] + "," + deck[0][1] + "," + deck[0][2] + ":" + count);

                deck.RemoveAll(r => r[2] == blockShape);
            }

            // Logged once, after every shape has been checked.
            Debug.Log("!!!Done");
        }
    }
}
