/*
 * Displays block collection progress for the phase handed over by BlockCollectionController.
 * Initialize reads the phase, copies step and block data from SharedData, caches child objects by
 * path and hides the Start, Finish and Reward panels. Show then dispatches on the phase. START
 * shows the current word with the gain block, scales out and closes. FINISH shows the word with
 * the gained slot dimmed, plus the step list with rewards. It then drops the gain block into its
 * slot, fades and continues into the reward step. That step either shows the reward panel or
 * clears the shared data, advances ResultManager and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Game
{
	public class BlockCollectionLayer : LayerManager
	{
		/// <summary>
		/// Chooses which PetInspector texture size SetReward loads: MEDIUM for step icons, LARGE
		/// for the reward panel.
		/// </summary>
		private enum IconSize
		{
			SMALL,
			MEDIUM,
			LARGE,
		}
		
		GameManager gameManager;
		
		BlockCollectionController.Phase phase;

		UserBlockCollection userBlockCollection;
		public BlockCollectionEvent.Block gainBlock;
		
		int currentStep; // 진행 스탭
		int blockListCount; // 보유한 블럭 개수
		/// <summary>
		/// Set from userWords.Count, so this is the number of steps (words). It also picks which
		/// StepList child is used.
		/// </summary>
		int totalStepCount; // 블럭 수집수
		
		GameObject start;
		GameObject finish;
		GameObject reward;
		
		GameObject collection;
		
		GameObject startGainBlock;
		List<GameObject> startBlockList = new List<GameObject>();
		
		GameObject finishGainBlock;
		GameObject finishGainBlockEffect;
		UISprite finishGainBlockEffect2;
		List<GameObject> finishBlockList = new List<GameObject>();
		
		GameObject step;

		public override void Initialize(object[] param)
		{
			// The cast throws if param[0] is not a Phase.
			phase = (BlockCollectionController.Phase)param[0];

			gameManager = SingletonGameobject<BoardController>.instance.GameManager;
			
			// Must run before SetRefObject, because blockListCount and totalStepCount decide which
			// children SetRefObject looks up.
			SetBlockInfo();
			
			SetRefObject();

			start.SetActive(false);
			finish.SetActive(false);
			reward.SetActive(false);

			base.Initialize(param);
			
			Show();
		}
		
		void Show()
		{
			switch(phase)
			{
			case BlockCollectionController.Phase.START:
				StartCoroutine(ShowStartAnimation());
				break;
			case BlockCollectionController.Phase.FINISH:
				StartCoroutine(ShowFinishAnimation());
				break;
			case BlockCollectionController.Phase.REWARD:
				ShowGetReward();
				break;
			}
			
			// StartCoroutine runs each routine up to its first yield right away, so the phase
			// panel is already set up when the layer is shown with Direction.NONE and zero
			// duration.
			Hashtable hash = new Hashtable();
			hash.Add("direction", Direction.NONE);
			hash.Add("duration", 0.0f);
            Show(null, hash);
		}
		
		void SetRefObject()
		{
			start = transform.Find("Start").gameObject;
			finish = transform.Find("Finish").gameObject;
			reward = transform.Find("Reward").gameObject;
			
			collection = transform.Find("Finish/Board/Collection").gameObject;
			
			startGainBlock = transform.Find("Start/Block/Block").gameObject;
			finishGainBlock = transform.Find("Finish/Board/Collection/Block/Block").gameObject;
			finishGainBlockEffect = transform.Find("Finish/Board/Collection/Block/Effect").gameObject;
			finishGainBlockEffect2 = transform.Find("Finish/Board/Collection/Block/Effect2").GetComponent<UISprite>();
			
			// Looks up Block1 through BlockN. For example, a five-block word uses Block1..Block5.
			// A missing child throws on .gameObject.
			for (int i = 0; i < blockListCount; i++)
			{
				startBlockList.Add(transform.Find("Start/Collection/BlockList/Block" + (i + 1)).gameObject);
				finishBlockList.Add(transform.Find("Finish/Board/Collection/BlockList/Block" + (i + 1)).gameObject);
			}
			// There is one step-list layout per step count. For example, four words selects
			// "Finish/Board/Step/StepList/4".
			step = transform.Find("Finish/Board/Step/StepList/" + totalStepCount).gameObject;
		}
		
		void SetBlockInfo()
		{
			userBlockCollection = SharedData.instance.userBlockCollection;
			currentStep = userBlockCollection.currentStep;
			blockListCount = userBlockCollection.userWords[currentStep].blockList.Count;
			totalStepCount = userBlockCollection.userWords.Count;
			gainBlock = ZenleTiaUtils.GetParseCollectionBlock(userBlockCollection.gainBlock.block);
		}
		
		internal static void SetBlock(GameObject go, BlockCollectionEvent.Block b)
		{
			// The frame sprite is chosen by the numeric color and the letter sprite by the
			// lowercased character. For example, color 2 with "A" gives "abc_block_bg2" and
			// "abc_block_alphabet_a". NONE dims the letter to half alpha.
			go.transform.Find("Frame").GetComponent<UISprite>().spriteName = "abc_block_bg" + (int)b.color;
            go.transform.Find("Image").GetComponent<UISprite>().spriteName = "abc_block_alphabet_" + b.character.ToLower();
			
			if (b.color == BlockCollectionEvent.BlockColorType.NONE)
			{
				go.transform.Find("Image").GetComponent<UISprite>().alpha = 0.5f;
			}
			else
			{
				go.transform.Find("Image").GetComponent<UISprite>().alpha = 1.0f;
			}
		}
		
		void SetStartBlockList()
		{
			for (int i = 0; i < blockListCount; i++)
			{
				BlockCollectionEvent.Block block = ZenleTiaUtils.GetParseCollectionBlock(userBlockCollection.userWords[currentStep].blockList[i]);
				SetBlock(startBlockList[i], block);
				startBlockList[i].SetActive(true);
			}			
		}
		
		void SetStartGainBlock()
		{
			SetBlock(startGainBlock, gainBlock);
		}
		
		void SetFinishBlockList()
		{
			for (int i = 0; i < blockListCount; i++)
			{
				BlockCollectionEvent.Block block = ZenleTiaUtils.GetParseCollectionBlock(userBlockCollection.userWords[currentStep].blockList[i]);
				// The slot being gained is drawn with NONE, so it appears dimmed until
				// ChangeGainBlock repaints it with the real block.
				if (i == userBlockCollection.gainBlock.index)
				{
					block.color = BlockCollectionEvent.BlockColorType.NONE;
				}
				SetBlock(finishBlockList[i], block);
				finishBlockList[i].SetActive(true);
			}			
		}
		
		void SetFinishGainBlock()
		{
			SetBlock(finishGainBlock, gainBlock);
		}
		
		void SetStep()
		{
			step.SetActive(true);
			// Steps before currentStep show Complete, the current one shows On, and later ones
			// show neither. For example, currentStep 1 of 3 marks Step1 Complete and Step2 On.
			// Every step gets a reward icon, so blockCollectionRewards needs at least
			// totalStepCount entries.
			for (int i = 0; i < totalStepCount; i++)
			{
				if (i < currentStep)
				{
					step.transform.Find("Step" + (i + 1) + "/Complete").gameObject.SetActive(true);
				}
				else if (i == currentStep)
				{
					step.transform.Find("Step" + (i + 1) + "/On").gameObject.SetActive(true);
				}
				SetReward(step.transform.Find("Step" + (i + 1) + "/Reward").gameObject, userBlockCollection.blockCollectionRewards[i], IconSize.MEDIUM);
			}
		}
		
		void SetReward(GameObject go, RewardGoods goods, IconSize petIconSize)
		{
			// Only the first matching kind is shown: goods type other than NONE, then a pet id of
			// 0 or more, then a costume id other than "ct_0".
			if (goods.goodsType != GoodsType.NONE)
			{
				ItemManager.SetItemIcon(go.transform.Find("Item").GetComponent<UISprite>(), goods.goodsType);	
				go.transform.Find("Item").gameObject.SetActive(true);
			}
			else if (goods.petId > -1)
			{				
				string petTexture = PetInspector.instance.GetPetInfo(goods.petId, true).petString;
				Texture petTexture2D = null;
				switch (petIconSize)
				{
				case IconSize.SMALL:
					petTexture2D = PetInspector.instance.GetTextureSmall(petTexture);
					break;
				case IconSize.MEDIUM:
					petTexture2D = PetInspector.instance.GetTextureMedium(petTexture);
					break;
				case IconSize.LARGE:
					petTexture2D = PetInspector.instance.GetTextureLarge(petTexture);
					break;
				}
				
				go.transform.Find("Pet").GetComponent<UITexture>().mainTexture = petTexture2D;
				go.transform.Find("Pet").gameObject.SetActive(true);
			}
			else if (goods.costumeId != "ct_0")
			{
				CostumeInspector.instance.AttachCostumeObjectById(go.transform.Find("Costume").gameObject, "tantanshop_zenletia_spine", goods.costumeId, Vector3.zero, Vector3.one, gameObject.GetComponent<UIPanel>());
				go.transform.Find("Costume").gameObject.SetActive(true);
			}
			// The amount label is filled whenever the child exists, whatever the reward kind. For
			// example, amount 3 shows "x3".
			if (go.transform.Find("Amount") != null)
			{
				go.transform.Find("Amount").GetComponent<UILabel>().text = "x" + goods.amount;
			}
		}
		
		IEnumerator ShowStartAnimation()
		{
			SoundManager.instance.PlaySound("collection_produce",false);
			start.SetActive(true);
			SetStartBlockList();
			SetStartGainBlock();
			yield return new WaitForSeconds(2.0f);
			start.GetComponent<TweenScale>().PlayForward();
			yield return new WaitForSeconds(0.5f);
			Close();
		}
		
		IEnumerator ShowFinishAnimation()
		{
			finish.SetActive(true);
			
			SetFinishBlockList();
			yield return new WaitForSeconds(0.01f);
			SetFinishGainBlock();
			SetStep();
			
			// The gain block animation, the 2.5 s hold, the fade and the 1.5 s wait run in order
			// before the Finish panel is hidden and the reward step starts.
			MoveGainBlock();
			yield return new WaitForSeconds(2.5f);
			
			FadeOutScreen();
			yield return new WaitForSeconds(1.5f);
			
			finish.SetActive(false);
			ShowGetReward();
		}
		
		void MoveGainBlock()
		{
			SoundManager.instance.PlaySound("collection_get_2",false);
			// Puts the gain block's container at the x position of its target slot and at y -24.
			// The callback is registered before PlayForward, so when the scale ends the block
			// hides, the spark frames play, the board shakes and the slot takes the gained block.
			finishGainBlock.transform.parent.localPosition = new Vector3(finishBlockList[userBlockCollection.gainBlock.index].transform.localPosition.x, -24, 0);
			TweenScale tween = finishGainBlock.GetComponent<TweenScale>();
			tween.AddOnFinished(() => {
				finishGainBlock.gameObject.SetActive(false);
				StartCoroutine(FinishGainBlockEffectAnim());
				ShakeBoard();
				ChangeGainBlock();
			});
			tween.PlayForward();
		}
		
		void ShakeBoard()
		{
			collection.GetComponent<TweenPosition>().PlayForward();
		}
		
		void ChangeGainBlock()
		{
			SetBlock(finishBlockList[userBlockCollection.gainBlock.index], gainBlock);
		}
		
		/// <summary>
		/// Plays three sprite frames at 0.1 s each. MakePixelPerfect resizes the sprite to each
		/// frame's native size.
		/// </summary>
		IEnumerator FinishGainBlockEffectAnim()
		{
			finishGainBlockEffect.SetActive(false);
			finishGainBlockEffect2.gameObject.SetActive(true);
			finishGainBlockEffect2.spriteName = "alphabet_eff1";
			finishGainBlockEffect2.MakePixelPerfect();
			yield return new WaitForSeconds(0.1f); 
			finishGainBlockEffect2.spriteName = "alphabet_eff2";
			finishGainBlockEffect2.MakePixelPerfect();
			yield return new WaitForSeconds(0.1f); 
			finishGainBlockEffect2.spriteName = "alphabet_eff3";
			finishGainBlockEffect2.MakePixelPerfect();
			yield return new WaitForSeconds(0.1f); 
			finishGainBlockEffect2.gameObject.SetActive(false);
		}
		
		void FadeOutScreen()
		{
			// The added panel puts the effect in sorting layer "Layer3". The effect object, hidden
			// earlier by FinishGainBlockEffectAnim, is then reactivated and its scale tween
			// played.
			UIPanel panel = finishGainBlockEffect.AddComponent<UIPanel>();
			panel.sortingLayerName = "Layer3";
			finishGainBlockEffect.SetActive(false);
			finishGainBlockEffect.SetActive(true);
			finishGainBlockEffect.GetComponent<TweenScale>().PlayForward();
		}
		
		void ShowGetReward()
		{
			// With a reward, the panel for currentStep stays open until ReceiveReward runs.
			// Without one, the same cleanup happens at once.
			if (userBlockCollection.isRewardResult)
			{
				SoundManager.instance.PlaySound("collection_reward",false);
				reward.SetActive(true);
				SetReward(reward.transform.Find("Reward").gameObject, userBlockCollection.blockCollectionRewards[currentStep], IconSize.LARGE);
			}
			else
			{
				SingletonGameobject<BlockCollectionController>.instance.ResetData();
				gameManager.GetComponent<ResultManager>().NextStep();
				Close();
			}
		}
		
		void ReceiveReward()
		{
			// The shared data is cleared before ResultManager advances, then the layer is hidden.
			SingletonGameobject<BlockCollectionController>.instance.ResetData();
			gameManager.GetComponent<ResultManager>().NextStep();
			Close();
		} 
		void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
