/*
 * Shows the collected-block presentation during play. The gain block comes from
 * SharedData.instance.userBlockCollection and is parsed into gainBlock. The class spawns
 * "BlockCollection" prefab instances from the "ingame" asset bundle for the create, remove, move
 * and timeover effects. It opens "BlockCollectionLayer" with a Phase argument. Several entry
 * points first call IsSetCollectionBlock and do nothing when the shared data holds no collection
 * or no gain block. gainBlock is filled only by Initialize, so Initialize must run before any
 * method that passes gainBlock on. After ResetData, those checked entry points become no-ops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Game
{
	public class BlockCollectionController : SingletonGameobject<BlockCollectionController>
	{
		/// <summary>
		/// ShowStart and ShowFinish open the layer with START and FINISH; BlockCollectionLayer.Show
		/// also handles REWARD.
		/// </summary>
		public enum Phase
		{
        	START,
        	FINISH,
        	REWARD,
		};
		
		UserBlockCollection userBlockCollection;
		public BlockCollectionEvent.Block gainBlock;
		
		/// <summary>
		/// Holds the two instances created by RemoveBlock's second loop, so ShowBlocksInFooter can
		/// hide or show them later. Each RemoveBlock call overwrites both slots.
		/// </summary>
		GameObject [] movedBlocks = new GameObject[2];
		
		/// <summary>
		/// Two slots filled in order by SetCreateBlockEffect. Once effectBlockCount reaches 2,
		/// further calls add nothing.
		/// </summary>
		GameObject [] effectBlock = new GameObject[2];
		int effectBlockCount = 0;
        		
		public BlockCollectionController()
		{
		}
		
		public void Initialize()
		{
			if (IsSetCollectionBlock())
			{
				SetBlockInfo();
			}
		}
		
		public bool IsSetCollectionBlock()
		{
			if (SharedData.instance.userBlockCollection != null &&
				SharedData.instance.userBlockCollection.gainBlock != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		void SetBlockInfo()
		{
			userBlockCollection = SharedData.instance.userBlockCollection;
			gainBlock = ZenleTiaUtils.GetParseCollectionBlock(userBlockCollection.gainBlock.block);
		}
		
		public void SetCreateBlockEffect(GameObject block)
		{
			// Each accepted call parents a hidden prefab instance under the given block.
			// ShowCreateBlockEffect reveals it later.
			if (effectBlockCount < effectBlock.Length)
			{
				GameObject target = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockCollection", true);
				GameObject newChild = NGUITools.AddChild(block, target);
				newChild.SetActive(false);
				effectBlock[effectBlockCount] = newChild;
				effectBlockCount++;
			}
		}
		/// <summary>
		/// Walks every slot regardless of effectBlockCount, so SetCreateBlockEffect must have
		/// filled both slots first.
		/// </summary>
		public void ShowCreateBlockEffect()
		{
			for (int i = 0; i < effectBlock.Length; i++)
			{
				effectBlock[i].SetActive(true);
				effectBlock[i].GetComponent<BlockCollection>().Initialize(gainBlock, Vector3.zero);
				effectBlock[i].GetComponent<BlockCollection>().ShowCreateEffect();
			}
		}
		
		/// <summary>
		/// The 2.5 s wait matches the START layer's own timing of 2.0 s plus 0.5 s before it
		/// closes, so a caller yielding on this coroutine resumes about when the layer goes away.
		/// </summary>
		public IEnumerator ShowStartAnimation()
		{
			if (IsSetCollectionBlock())
			{
				ShowStart();
				yield return new WaitForSeconds(2.5f);
			}
			yield return null;
		}
		
		public void ShowFinishAnimation()
		{
			if (IsSetCollectionBlock())
			{
				ShowFinish();
			}
		}
        
        /// <summary>
        /// The phase travels as param[0], which BlockCollectionLayer.Initialize casts back to
        /// Phase.
        /// </summary>
        void ShowLayer(BlockCollectionController.Phase phase) {
            SceneManager.instance.ShowLayer(
                "BlockCollectionLayer", SceneManager.HidePrevLayerType.NONE, new object[] { phase }, null);
        }

        public void ShowStart() {
            ShowLayer(BlockCollectionController.Phase.START);
        }
		
        public void ShowFinish() {
            ShowLayer(BlockCollectionController.Phase.FINISH);
        }

		/// <summary>
		/// For each of the two source blocks, this spawns two instances under "BlockGrid/Floor1" at
		/// the source's local position. The first loop plays the removal effect in place. The
		/// second loop sends a copy toward dest and records it in movedBlocks. The clear sound
		/// plays once per call.
		/// </summary>
		public void RemoveBlock(GameObject block1, GameObject block2, GameObject dest)
		{
			
			GameObject[] objectArr = new GameObject[] {block1, block2};
			for (int i = 0; i < objectArr.Length; i++)
			{
				GameObject target = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockCollection", true);
				GameObject newChild = NGUITools.AddChild(SceneManager.instance.FindGameObject("BlockGrid/Floor1"), target);
				Vector3 destination = objectArr[i].transform.localPosition;
				newChild.GetComponent<BlockCollection>().Initialize(gainBlock, destination);
				newChild.GetComponent<BlockCollection>().RemoveBlock();
			}
			for (int i = 0; i < objectArr.Length; i++)
			{
				GameObject target = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockCollection", true);
				GameObject newChild = NGUITools.AddChild(SceneManager.instance.FindGameObject("BlockGrid/Floor1"), target);
				Vector3 destination = objectArr[i].transform.localPosition;
				newChild.GetComponent<BlockCollection>().Initialize(gainBlock, destination);
				newChild.GetComponent<BlockCollection>().MoveBlock(dest);
				movedBlocks[i] = newChild;
			}
			SoundManager.instance.PlaySound("collection_clear",false);
			
		}
		
		public void ShowBlockInTimeover(GameObject dest)
		{
			if (IsSetCollectionBlock())
			{
				dest.SetActive(true);
				GameObject target = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockCollection", true);
				GameObject newChild = NGUITools.AddChild(dest.gameObject, target);
				// Raises the effect sprite's depth to 100 so it draws above lower-depth widgets.
				newChild.transform.Find("Effect").GetComponent<UISprite>().depth = 100;
				newChild.GetComponent<BlockCollection>().Initialize(gainBlock, Vector3.zero);
				newChild.GetComponent<BlockCollection>().ShowBlockInTimeover();
			}
		}
		
		public void ShowBlocksInFooter(bool isVisable)
		{
			if (IsSetCollectionBlock())
			{
				for (int i = 0; i < movedBlocks.Length; i++)
				{
					if (movedBlocks[i] != null)
					{
						movedBlocks[i].SetActive(isVisable);
					}
				}
			}
		}
		
		/// <summary>
		/// Clearing the shared collection makes IsSetCollectionBlock return false. The layer calls
		/// this after the reward step.
		/// </summary>
		public void ResetData()
		{
			SharedData.instance.userBlockCollection = null;
		}
	}
}
