/*
 * Test component that waits half a second, then requests one fixed stage number from the server,
 * sending the saved "usedItems" string and the pet and costume hashes. It stores the returned map
 * and reads its difficulty as a target pair count. It then reinitialises the board logic 100 times
 * in sequence. Each run whose removable block count falls below that target is logged with the
 * remaining block count, and "Done" is logged at the end.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections.Generic;
using Zenletia.Util;
using Zenletia.Support.ABTest;

namespace Zenletia.Game
{
    public class MapBalanceTest : MonoBehaviour
    {
        GameLogic logicManager;
        int removableBlock;
        int remainBlock;
        int pairs;

        IEnumerator Start()
        {
            yield return new WaitForSeconds(0.5f);
            logicManager = SingletonGameobject<BoardController>.instance.LogicManager;
            GetMapData();
        }

        void GetMapData()
        {
            Hashtable param = new Hashtable();
            int stage = 1336;
            param.Add("stageNum", stage);
            param.Add("unattendedItemsStr", PlayerPrefs.GetString("usedItems"));
            param.Add("petHash", PetInspector.instance.petHash);
            param.Add("costumeHash", CostumeInspector.instance.costumeHash);
            
            // Only the success callback is given; it stores the map before reading the difficulty,
            // and then starts the runs.
            ApiRequest.Stage(param).Call((Result result) => {
                MapData.instance.SetMapData(result.playMap);
                pairs = MapData.instance.GetDifficulty();
                Ready();
            },null,null);
        }

        void Ready()
        {
            StartCoroutine(StartLogic());
        }

        IEnumerator StartLogic()
        {
            int count = 0;

            while( count < 100 )
            {
                // Each pass waits for Init to finish before reading its counts, so the runs never
                // overlap.
                yield return StartCoroutine(logicManager.Init(null));
                removableBlock = logicManager.removableBlock;
                remainBlock = logicManager.remainBlock;
                if (removableBlock < pairs)
                {
                    Debug.Log("##############Pairs:" + pairs + "/ RemovableBlock:" + removableBlock + "/ remainBlock:" + remainBlock);
                }
                count++;
            }

            Debug.Log("Done");
        }
    }
}
