/*
 * Plays a pet gacha draw animation, then opens the result layer. Initialize reads three optional
 * parameters: gacha type, product ID and gained pets. Show then turns on the Normal tab for type
 * NONE or the Premium tab for PREMIUM_PET; any other value turns on neither. It attaches a spine
 * under each tab and starts the purchase animation for the first gained pet.
 * ShowPetGachaResultLayer is the spine's callback; it opens PetSpinResultLayer, whose close
 * callback hides this layer.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.SpecialGacha
{
	public class PetSimpleGachaLayer : LayerManager 
	{
		private	GameObject			_tabContentsNormalPet;
		private	GameObject			_tabContentsPremiumPet;
		private	GameObject			_tabContentsTouch;

		private	SpecialGachaSpine	_tabContentsNormalPetSpine;
		private	SpecialGachaSpine	_tabContentsPremiumPetSpine;

		private SpecialGachaType	specialGachaType;
		private string				_petGachaProductID;
		private List<UserPet>		_gainUserPets;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);

			// Parameters are positional: 0 is the gacha type, 1 the product ID, 2 the gained pet
			// list. A missing or null entry leaves its field at the default, so no type means NONE
			// and the Normal tab. A value of the wrong type throws InvalidCastException.
			if (param != null && param.Length > 0 && param[0] != null)
			{
				specialGachaType = (SpecialGachaType)param[0];
			}
			
			if (param != null && param.Length > 1 && param[1] != null)
			{
				_petGachaProductID = (string)param[1];
			}
			
			if (param != null && param.Length > 2 && param[2] != null)
			{
				_gainUserPets = (List<UserPet>)param[2];
			}

			Show();
		}
		
		protected override void GetRefObject()
		{
			Transform	trans = transform;
			_tabContentsNormalPet	= trans.Find("Contents/TabContents/Normal").gameObject;
			_tabContentsPremiumPet	= trans.Find("Contents/TabContents/Premium").gameObject;
			_tabContentsTouch		= trans.Find("Contents/TabContents/Touch").gameObject;
		}

		protected override void SetActiveStatus()
		{
			// All three tab objects start hidden; Show turns on one content tab and
			// StartGachaScene turns on Touch.
			_tabContentsNormalPet.SetActive(false);
			_tabContentsPremiumPet.SetActive(false);
			_tabContentsTouch.SetActive(false);
		}

		private void Show()
		{
			if (specialGachaType == SpecialGachaType.NONE)
			{
				_tabContentsNormalPet.SetActive(true);
			}
			else if (specialGachaType == SpecialGachaType.PREMIUM_PET)
			{
				_tabContentsPremiumPet.SetActive(true);
			}

			AttachSpecialGachaSpine();
			StartGachaScene();
			Show(null, null);
		}

		private void AttachSpecialGachaSpine()
		{
			// One prefab is loaded and instantiated under both tabs, so both spines exist
			// whichever type was chosen. Each sits 200 units up, and the premium spine's legend
			// animation is moved to -915.
			GameObject prefabSpine = AssetBundleManager.instance.LoadFrom<GameObject>("specialgacha", "SpecialGachaSpine");
			
			_tabContentsNormalPetSpine = NGUITools.AddChild(_tabContentsNormalPet, prefabSpine).GetComponent<SpecialGachaSpine>();
			_tabContentsNormalPetSpine.transform.localPosition = new Vector3(0, 200, 0);
			_tabContentsNormalPetSpine.Init(SpecialGachaType.NORMAL_PET);
			
			_tabContentsPremiumPetSpine = NGUITools.AddChild(_tabContentsPremiumPet, prefabSpine).GetComponent<SpecialGachaSpine>();
			_tabContentsPremiumPetSpine.transform.localPosition = new Vector3(0, 200, 0);
			_tabContentsPremiumPetSpine.Init(SpecialGachaType.PREMIUM_PET);
			_tabContentsPremiumPetSpine.gachaSpineLegendAnim.transform.localPosition = new Vector3(0, -915, 0);
		}

		private void StartGachaScene()
		{
			_tabContentsTouch.SetActive(true);

			// Only the first gained pet drives the animation. With a null or empty list no
			// animation is set up, and nothing here opens the result layer.
			if (_gainUserPets != null && _gainUserPets.Count > 0 && _gainUserPets[0] != null)
			{
				Pet gainPet = PetInspector.instance.GetPetInfo(_gainUserPets[0].pet);
				if (specialGachaType == SpecialGachaType.NONE)
				{
					_tabContentsNormalPetSpine.SetGachaAnimPurchase(gainPet, ShowPetGachaResultLayer);
				}
				else if (specialGachaType == SpecialGachaType.PREMIUM_PET)
				{
					_tabContentsPremiumPetSpine.SetGachaAnimPurchase(gainPet, ShowPetGachaResultLayer);
				}
			}
		}

		private void TouchContents()
		{
			if (specialGachaType == SpecialGachaType.NONE)
			{
				_tabContentsNormalPetSpine.Touch();
			}
			else if (specialGachaType == SpecialGachaType.PREMIUM_PET)
			{
				_tabContentsPremiumPetSpine.Touch();
			}
		}

		private void ShowPetGachaResultLayer()
		{
			// The callback ignores isReGacha and closes this layer in every case.
			Action<bool> closeCallback = delegate(bool isReGacha)
			{
				Close();
			};
			// The array is read by position: product ID, gained pets, closeCallback, then the
			// fixed values true, null and false.
			SceneManager.instance.ShowLayer("PetSpinResultLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _petGachaProductID, _gainUserPets, closeCallback, true, null, false }, null);

			// The gained pets are reported through ClientEvents after the result layer is
			// requested.
			ClientEvents.SpinPets(_gainUserPets);
		}
		
		private void Close()
		{
			Action action = null;
			// During play, HideLayer receives an action that resumes the board's GameManager with
			// Continue(true). Outside play, the action stays null.
			if (ZenleTiaUtils.IsIngame()) {
				action = () => {
					SingletonGameobject<BoardController>.instance.GameManager.Continue(true);
				};
			}
			SceneManager.instance.HideLayer(action);
		}
	}
}
