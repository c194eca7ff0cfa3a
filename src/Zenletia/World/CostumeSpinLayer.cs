using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The costume spin's drawing animation over the named background (param[0], e.g. "TP015"),
	/// for a costume already obtained (param[1], the PurchaseResult). When the spin ends, or on a
	/// tap to skip, it gives way to the CostumeSpinResultLayer.
	/// </summary>
	public class CostumeSpinLayer : LayerManager
	{
		private const float SPIN_TIME = 2.0f;

		private UITexture background;
		private Animator spinAnimator;

		private PurchaseResult purchaseResult;
		private bool isFinished;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			string bgName = param[0] as string;
			purchaseResult = param[1] as PurchaseResult;
			isFinished = false;

			background.mainTexture = AssetBundleManager.instance.LoadFrom<Texture>("world", bgName, true);
			Show(() => StartCoroutine(Spin()), null);
		}

		protected override void GetRefObject()
		{
			background = transform.Find("Background").GetComponent<UITexture>();
			spinAnimator = transform.Find("Spin").GetComponent<Animator>();
		}

		private IEnumerator Spin()
		{
			SoundManager.instance.PlaySound("summon_spin", false);
			spinAnimator.Play("Spin", 0, 0f);
			yield return new WaitForSeconds(SPIN_TIME);
			ShowResult();
		}

		void OnClickSkip()
		{
			ShowResult();
		}

		private void ShowResult()
		{
			if (isFinished)
				return;
			isFinished = true;
			StopAllCoroutines();
			SceneManager.instance.ShowLayer("CostumeSpinResultLayer", SceneManager.HidePrevLayerType.ONE, new object[] { null, purchaseResult, null, null }, null);
		}
	}
}
