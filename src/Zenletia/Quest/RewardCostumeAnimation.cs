/*
 * Shows a costume reward. Awake resolves child objects by fixed paths and subscribes to animation
 * events from the Info animator. ShowCostume activates the object, resolves the player's costume,
 * shows its name, spine and level, marks it as new or powered up, fills up to three skill lines
 * and plays a sound. For a powered-up costume, the spine's SkeletonAnimation stays disabled until
 * the Info animator sends "EndCostumeSpineAnim". That event re-enables the spine animation and
 * shows the light. Close hides the clear object and runs the stored callback.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Spine.Unity;

namespace Zenletia.Quest
{
	public class RewardCostumeAnimation : MonoBehaviour 
	{
		private UIPanel					rootPanel;
		private Animator				costumeInfo;
		private UILabel					costumeInfoName;
		private UIPanel					costumeInfoLevel;
		private UILabel					costumeInfoLevelText;
		private GameObject				costumeInfoSpine;
		private SkeletonAnimation		costumeInfoSpineSkelAnim;
		private GameObject				costumeNewText;
		private GameObject				costumePowerUpText;
		private GameObject				costumeLight;
		public GameObject				clear;
		
		/// <summary>
		/// Three skill label slots. The array length drives both the Desc_1 to Desc_3 lookup and
		/// the clearing loop in ShowCostumeSkill.
		/// </summary>
		private UILabel[]				costumeSkillDesc = new UILabel[3];
		
		private UserCostume				userCostume;

		private Action					onClose;

		void Awake()
		{
			SetRefObject();
		}
		
		void SetRefObject()
		{
			// The lookup uses an absolute scene path, so WorldMap/WorldPanel/Clear must exist when
			// Awake runs. Its panel is handed to AttachCostumeSpine.
			rootPanel = SceneManager.instance.FindGameObject("WorldMap/WorldPanel/Clear").GetComponent<UIPanel>();
			
			costumeInfo				= transform.Find("Info").GetComponent<Animator>();
			// Subscribed once per Awake; OnAnimationTrigger receives the Info animator's events
			// from then on.
			costumeInfo.GetComponent<AnimationEventReceiver>().OnAnimationTrigger += OnAnimationTrigger;
			costumeInfoName			= costumeInfo.transform.Find("Name").GetComponent<UILabel>();
			costumeInfoLevel		= costumeInfo.transform.Find("Level").GetComponent<UIPanel>();
			costumeInfoLevelText	= costumeInfo.transform.Find("Level/Text").GetComponent<UILabel>();
			costumeInfoSpine		= costumeInfo.transform.Find("Spine").gameObject;
			
			costumeNewText		= transform.Find("NewText").gameObject;
			costumePowerUpText	= transform.Find("PowerUpText").gameObject;
			costumeLight		= transform.Find("Light").gameObject;
			
			for (int i = 0; i < costumeSkillDesc.Length; i++)
			{
				// The path is 1-based: i = 0 finds Skill/Desc_1/Label and i = 2 finds
				// Skill/Desc_3/Label.
				costumeSkillDesc[i] = transform.Find("Skill/Desc_" + (i + 1) + "/Label").GetComponent<UILabel>();
			}
		}

		public void ShowCostume(string costumeId, Action onClose)
		{
			this.gameObject.SetActive(true);
			
			SetCostume(costumeId);
			ShowCostume();
			ShowCostumeSkill();
			
			SoundManager.instance.PlaySound("costume_capsule_item_a");

			// The callback is stored after the display is built; Close reads it later.
			this.onClose = onClose;
		}
		
		private void SetCostume(string costumeId)
		{
			// A costume the player does not own gets a new record at level 1, so it takes the
			// "new" branch in ShowCostume.
			userCostume = CostumeInspector.instance.GetMyCostume(costumeId);
			if (userCostume == null)
			{
				userCostume = new UserCostume();
				userCostume.costumeId = costumeId;
				userCostume.level = 1;
			}
		}
		
		private void ShowCostume()
		{
			costumeInfoName.text = CostumeInspector.instance.GetCostumeNameString(userCostume.costumeId);

			Transform childSpine = costumeInfoSpine.transform;
			
			// Destroy is deferred until the end of the frame, so childCount stays the same during
			// the loop and every old spine child is removed. This keeps repeated shows from
			// stacking spines.
			for(int i=0; i<childSpine.childCount; i++)
			{
				Destroy(childSpine.GetChild(i).gameObject);
			}

			GameObject spine = CostumeInspector.instance.AttachCostumeSpine(userCostume.costumeId, costumeInfoSpine, rootPanel);
			if (spine != null)
			{
				spine.transform.localPosition = new Vector3(0, -83, 0);
				MeshRenderer spineRenderer = spine.GetComponent<MeshRenderer>();
				// The level panel's sorting layer and order are derived through CostumeInspector
				// from the attached spine renderer's own values.
				costumeInfoLevel.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(spineRenderer.sortingLayerName);
				costumeInfoLevel.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(spineRenderer.sortingOrder);
				costumeInfoLevelText.text = string.Format("Lv.{0}", userCostume.level);
			}
			else
			{
				// Without a spine, the level label is hidden and its text is not set.
				costumeInfoLevel.gameObject.SetActive(false);
			}
			
			// A level above 1 counts as a power-up. The spine animation is paused and the Info
			// animator enabled; OnAnimationTrigger later restarts the spine and turns on the
			// light.
			if (userCostume.level > 1)
			{
				costumeInfoSpineSkelAnim = spine != null ? spine.GetComponent<SkeletonAnimation>() : null;
				if (costumeInfoSpineSkelAnim != null)
				{
					costumeInfoSpineSkelAnim.enabled = false;
				}
				costumeInfo.enabled = true;
				costumeNewText.SetActive(false);
				costumePowerUpText.SetActive(true);
			}
			else
			{
				costumeNewText.SetActive(true);
				costumePowerUpText.SetActive(false);
				costumeLight.SetActive(true);
			}
		}
		
		private void ShowCostumeSkill()
		{
			// skillCount is the index of the next free label slot.
			int skillCount = 0;
			
			for (int i = 0; i < costumeSkillDesc.Length; i++)
			{
				// Old text is cleared first, so slots left unused by this costume show nothing.
				costumeSkillDesc[i].text = string.Empty;
			}
			
			CostumeEffect effect = CostumeInspector.instance.GetCostumeEffect(userCostume.costumeId, userCostume.level);
			if (effect != null)
			{
				// Skills fill slots in a fixed order: login, first stage skill, second stage
				// skill, match. The match skill is written only while a slot remains. For example,
				// a login skill plus two stage skills fill all three slots, and the match skill is
				// dropped.
				if (effect.loginGoods != null && effect.loginGoods.amount > 0)
				{
					string itemName = ScriptLocalization.Get("Text.Item." + (int)effect.loginGoods.goodsType + ".Name");
					costumeSkillDesc[skillCount].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill.LOGIN"), effect.loginVal, itemName, effect.loginGoods.amount);
					skillCount++;
				}
				
				if (effect.stageSkillType != Costume.STAGE_SKILL_TYPE.NONE)
				{
					// The localization key uses the enum name, so each STAGE_SKILL_TYPE value
					// needs a matching "Text.Costume.Item.Skill.<name>" entry.
					costumeSkillDesc[skillCount].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill." + effect.stageSkillType), effect.stageVal);
					skillCount++;
				}
				
				if (effect.stageSkillType2 != Costume.STAGE_SKILL_TYPE.NONE)
				{
					costumeSkillDesc[skillCount].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill." + effect.stageSkillType2), effect.stageVal2);
					skillCount++;
				}
				
				if (effect.matchSkillType != Costume.MATCH_SKILL_TYPE.NONE && skillCount < 3)
				{
					costumeSkillDesc[skillCount].text = string.Format(ScriptLocalization.Get("Text.Costume.Item.Skill." + effect.matchSkillType), effect.matchVal);
				}
			}
		}
		
		private void OnAnimationTrigger(AnimationEvent e)
		{
			// Only "EndCostumeSpineAnim" is handled; other event strings are ignored.
			switch (e.stringParameter)
			{
				case "EndCostumeSpineAnim":
					if (costumeInfoSpineSkelAnim != null)
					{
						costumeInfoSpineSkelAnim.enabled = true;
					}
					costumeLight.SetActive(true);
					break;
			}
		}
		
		void Close()
		{
			// The clear object is hidden before the callback given to ShowCostume runs.
			clear.SetActive(false);
			if(onClose != null) 
			{
				onClose();
			}
		}
	}
}
