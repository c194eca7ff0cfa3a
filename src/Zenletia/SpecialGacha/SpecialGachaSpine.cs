using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.SpecialGacha
{
	/// <summary>
	/// The egg (or costume box) of a special gacha tab. Init shows the one of its type. After a
	/// purchase the egg waits for the player's touch, then hatches (a legend pet with its own
	/// effect, gachaSpineLegendAnim) and calls back, which opens the result; SetGachaAnimInitialize
	/// puts the egg back to rest.
	/// </summary>
	public class SpecialGachaSpine : MonoBehaviour
	{
		private enum State
		{
			IDLE,
			READY,
			HATCHING
		}

		private const float HATCH_TIME = 1.5f;

		public GameObject gachaSpineLegendAnim;

		private State state = State.IDLE;
		private Pet pet;
		private Action onEnd;

		private GameObject idle;
		private GameObject ready;
		private GameObject hatch;

		public void Init(SpecialGachaType gachaType)
		{
			transform.Find("NormalPet").gameObject.SetActive(gachaType == SpecialGachaType.NORMAL_PET);
			transform.Find("PremiumPet").gameObject.SetActive(gachaType == SpecialGachaType.PREMIUM_PET);
			transform.Find("Costume").gameObject.SetActive(gachaType == SpecialGachaType.COSTUME);

			idle = transform.Find("Idle").gameObject;
			ready = transform.Find("Ready").gameObject;
			hatch = transform.Find("Hatch").gameObject;
			SetGachaAnimInitialize();
		}

		public void SetGachaAnimInitialize()
		{
			StopAllCoroutines();
			state = State.IDLE;
			pet = null;
			onEnd = null;
			idle.SetActive(true);
			ready.SetActive(false);
			hatch.SetActive(false);
			gachaSpineLegendAnim.SetActive(false);
		}

		/// <summary>
		/// The egg of the drawn pet waits for the touch that hatches it; onEnd runs when it has hatched.
		/// </summary>
		public void SetGachaAnimPurchase(Pet pet, Action onEnd)
		{
			this.pet = pet;
			this.onEnd = onEnd;
			state = State.READY;
			idle.SetActive(false);
			ready.SetActive(true);
			SoundManager.instance.PlaySound(SpecialGachaSoundFileName.EGG_DROP);
		}

		public void Touch()
		{
			if (state != State.READY)
				return;

			state = State.HATCHING;
			SoundManager.instance.PlaySound(SpecialGachaSoundFileName.EGG_BREAK_CLICK);
			StartCoroutine(Hatch());
		}

		private IEnumerator Hatch()
		{
			ready.SetActive(false);
			hatch.SetActive(true);
			SoundManager.instance.PlaySound(SpecialGachaSoundFileName.EGG_BREAK);
			yield return new WaitForSeconds(HATCH_TIME);

			if (pet != null && pet.grade == PET_GRADE.LEGEND)
			{
				gachaSpineLegendAnim.SetActive(true);
				yield return new WaitForSeconds(HATCH_TIME);
			}

			Action callback = onEnd;
			onEnd = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
