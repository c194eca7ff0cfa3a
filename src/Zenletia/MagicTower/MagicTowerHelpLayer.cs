/*
 * Shows a help panel that slides in from the top over 0.3 seconds and hides it through the scene
 * manager when the close button is clicked.
 */
using UnityEngine;
using System.Collections;
using Zenletia.MagicTower;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.MagicTower
{
	public class MagicTowerHelpLayer : LayerManager
	{
		UIPanel rootPanel;

		public override void Initialize(object[] param)
		{
			base.Initialize(param);
			Show();
		}

		protected override void GetRefObject()
		{
			Transform t = transform;
			rootPanel = GetComponent<UIPanel>();
		}

		private void Show()
		{
			Hashtable showParams = new Hashtable();
			showParams.Add("direction", Direction.TOP);
			showParams.Add("duration", 0.3f);
			Show(null, showParams);
		}

		public void OnClickClose()
		{
			Close();
		}

		private void Close()
		{
			// Nothing runs after the layer is hidden.
			SceneManager.instance.HideLayer(() =>
			{
			});
		}
	}
}
