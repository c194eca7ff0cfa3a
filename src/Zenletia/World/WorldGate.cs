using System.Collections;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// The gate at the end of a world on the map. It is open for the worlds already passed, locked
	/// but usable (LOCK_ENABLE) once the player has cleared the last stage of the world in front of
	/// it, and locked otherwise; its three looks are the children "Open", "LockDisable" and
	/// "LockEnable". Tapping a usable gate opens the gate-open screen.
	/// </summary>
	public class WorldGate : MonoBehaviour
	{
		private const float CHANGE_TIME = 1.0f;

		private WorldInfo worldInfo;
		private GATE_MODE gateMode;

		public void Init(WorldInfo worldInfo)
		{
			this.worldInfo = worldInfo;

			User user = LocalInfo.instance.User;
			if (worldInfo.num < user.activeWorld)
				gateMode = GATE_MODE.OPEN;
			else if (worldInfo.num == user.activeWorld && IsLastStageCleared(user))
				gateMode = SharedData.instance.isOpenGate ? GATE_MODE.LOCK_DISABLE : GATE_MODE.LOCK_ENABLE;
			else
				gateMode = GATE_MODE.LOCK_DISABLE;

			ShowMode(gameObject);
		}

		private bool IsLastStageCleared(User user)
		{
			if (worldInfo.stages == null || worldInfo.stages.Count == 0)
				return false;
			return user.maxClearedStage >= worldInfo.stages[worldInfo.stages.Count - 1].num;
		}

		/// <summary>
		/// Plays the change of look on the gate object, one second, and keeps the new mode.
		/// </summary>
		public IEnumerator ChangeGateMode(GATE_MODE mode, GameObject gateObject)
		{
			gateMode = mode;
			Transform effect = gateObject.transform.Find(mode == GATE_MODE.OPEN ? "OpenEffect" : "LockEffect");
			effect.gameObject.SetActive(true);
			SoundManager.instance.PlaySound("se_unlock", false);
			yield return new WaitForSeconds(CHANGE_TIME);
			effect.gameObject.SetActive(false);
			ShowMode(gateObject);
		}

		private void ShowMode(GameObject gateObject)
		{
			Transform t = gateObject.transform;
			t.Find("Open").gameObject.SetActive(gateMode == GATE_MODE.OPEN);
			t.Find("LockDisable").gameObject.SetActive(gateMode == GATE_MODE.LOCK_DISABLE);
			t.Find("LockEnable").gameObject.SetActive(gateMode == GATE_MODE.LOCK_ENABLE);
		}

		void OnClick()
		{
			if (gateMode != GATE_MODE.LOCK_ENABLE || WorldInitializer.instance == null)
				return;
			SceneManager.instance.ShowLayer("GateOpenLayer", SceneManager.HidePrevLayerType.NONE, new object[] { WorldInitializer.instance });
		}
	}
}
