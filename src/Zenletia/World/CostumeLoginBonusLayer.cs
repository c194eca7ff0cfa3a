/*
 * Plays a costume result sequence and then reveals a login reward. Show opens the layer with no
 * direction and zero duration. In its callback, it attaches the spine of the user's active costume
 * under the spine area, plays the character root's scale tween forward and plays a sound. A touch
 * hides the character and fills the reward panel from CostumeInspector.costumeLoginReward. Close
 * clears that reward before base.Close.
 */
namespace Zenletia.World
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenletia.Model;
	using Zenletia.Support;

	// 의상 우연한 뽑기 이벤트 결과 확인 레이어
	// 일회성 이벤트 팝업이므로 닫을 경우 내부 완결 코드를 수행한다
	public class CostumeLoginBonusLayer : WorldPopupLayer
	{
		private UIPanel _rootPanel;

		private GameObject _zenletiaRoot;
		private GameObject _zenletiaSpineArea;

		private GameObject _rewardRoot;
		private UISprite _rewardIcon;
		private UILabel _rewardDescription;

		private Spine.Unity.SkeletonAnimation _zenletiaCostumeSkelAnim;


		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			this.Show();
		}

		protected override void GetRefObject()
		{
			Transform param = transform;
			this._rootPanel = base.GetComponent<UIPanel>();

			//Zenletia
			this._zenletiaRoot = param.Find("ZenleTia").gameObject;
			this._zenletiaSpineArea = param.Find("ZenleTia/SpineArea").gameObject;

			//Reward
			this._rewardRoot = param.Find("Reward").gameObject;
			this._rewardIcon = param.Find("Reward/Item").GetComponent<UISprite>();
			this._rewardDescription = param.Find("Reward/Description").GetComponent<UILabel>();
		}

		// 오브젝트 활성상태 초기화
		protected override void SetActiveStatus()
		{    
			// The character starts visible and the reward starts hidden. ShowReward swaps these
			// two states.
			this._zenletiaRoot.SetActive(true);
			this._rewardRoot.SetActive(false);
		}

		protected override void Show()
		{               
			// These options are passed to base.Show: no slide direction and a zero duration.
			Hashtable ht = new Hashtable();
			ht.Add("direction", LayerManager.Direction.NONE);
			ht.Add("duration", 0f);

			base.Show(()=>{
				GameObject zenletia = CostumeInspector.instance.AttachCostumeSpine(SingletonGameobject<LocalInfo>.instance.User.activeCostume.costumeId, this._zenletiaSpineArea, _rootPanel);
				// If the spine could not be attached, the skeleton field stays null and
				// FadeInCostume exits early.
				if (null != zenletia)
				{
					zenletia.transform.localPosition = new Vector3(0f, -100f, 0f);
					this._zenletiaCostumeSkelAnim = zenletia.GetComponent<Spine.Unity.SkeletonAnimation>();
				}

				TweenScale scale = this._zenletiaRoot.GetComponent<TweenScale>();
				scale.PlayForward();

				SoundManager.instance.PlaySound("costume_capsule_item_a", false);
			}, ht);
		}

		// 의상 뽑기 보상 받기
		private void ShowReward ()
		{     
			this._zenletiaRoot.SetActive(false);
			this._rewardRoot.SetActive(true);

			ItemManager.SetItemIcon(this._rewardIcon, CostumeInspector.instance.costumeLoginReward.goodsType);
			// Format arguments: {0} is the "got" text, {1} is the item name, and {2} is the
			// amount. The name key uses the numeric goods type; for example, a value of 3 gives
			// "Text.Item.3.Name".
			this._rewardDescription.text = string.Format(ScriptLocalization.Get("Text.RandomBox.Result.Description"),
				ScriptLocalization.Get("Text.RandomBox.Got"),
				ScriptLocalization.Get("Text.Item." + (int)CostumeInspector.instance.costumeLoginReward.goodsType + ".Name"),
				CostumeInspector.instance.costumeLoginReward.amount
			);

			SoundManager.instance.PlaySound("box_getitem", false);
		}

		private IEnumerator FadeInCostume()
		{         
			yield return new WaitForSeconds(1f);

			if (null == this._zenletiaCostumeSkelAnim)
				yield break;

			// After one second, alpha drops by 0.02 per step until it is no more than 0.05.
			// Starting from 1, that takes about 48 steps (1 - 0.96 = 0.04), each waiting at least
			// 0.01 seconds.
			while (this._zenletiaCostumeSkelAnim.skeleton.a > 0.05f)
			{
				this._zenletiaCostumeSkelAnim.skeleton.a = this._zenletiaCostumeSkelAnim.skeleton.a - 0.02f;

				yield return new WaitForSeconds(0.01f);
			}                                              
		}

		private void OnTouch()
		{
			SoundManager.instance.PlaySound("input_common", false);

			// A touch moves straight to the reward panel, and ShowReward reads costumeLoginReward,
			// so that value must be set by then.
			this.ShowReward();
		}
			
		// 역팝업 처리
		protected override void Close()
		{
			// Clear
			SingletonGameobject<CostumeInspector>.instance.costumeLoginReward = null;

			// Runs after the reward is cleared, so ShowReward must not run after Close.
			base.Close();
		}
	}
}
