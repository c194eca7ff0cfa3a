using UnityEngine;
using Zenletia.Support;

namespace Zenletia.MagicTower
{
	/**
	 * @details One stage button of the magic tower. A cleared stage shows its grade, the next stage to
	 * play is open (and tells MagicTowerUIManager it is the next stage item), later stages are
	 * locked. A tap on a cleared or open stage goes to MagicTowerUIManager.OnClickMagicTowerItem.
	 */
	public class MagicTowerItem : MonoBehaviour
	{
		public UILabel _stageLabel;
		public GameObject _body;
		public GameObject _clear;
		public UISprite[] _clearStars;
		public GameObject _open;
		public GameObject _lock;
		public GameObject _openEffect;

		public bool _isFirstVisit = false;

		private int _stageNum;
		private bool _isPlayable;
		private MagicTowerUIManager _manager;

		public void SetData(int stageNum, MagicTowerUIManager manager)
		{
			_stageNum = stageNum;
			_manager = manager;

			int stageCount = SharedData.instance.magicTower.stageCount;
			int clearCount = SharedData.instance.magicTower.clearGrades.Count;
			int grade = stageNum <= clearCount ? SharedData.instance.magicTower.clearGrades[stageNum - 1] : 0;

			gameObject.SetActive(stageNum <= stageCount);
			_stageLabel.text = stageNum.ToString();

			bool isCleared = grade > 0;
			bool isOpen = !isCleared && stageNum == clearCount + 1;
			_isPlayable = isCleared || isOpen;

			_clear.SetActive(isCleared);
			for (int i = 0; i < _clearStars.Length; i++)
			{
				_clearStars[i].gameObject.SetActive(i < grade);
			}
			_open.SetActive(isOpen);
			_lock.SetActive(!_isPlayable);
			_openEffect.SetActive(false);

			if (isOpen && manager != null)
			{
				manager._nextStageItem = this;
			}
		}

		public int GetStageNum()
		{
			return _stageNum;
		}

		/// <summary>
		/// Hides the stage until ShowFirstVisitEvent reveals it (the first visit's intro).
		/// </summary>
		public void Hide()
		{
			_body.SetActive(false);
		}

		public void ShowFirstVisitEvent()
		{
			_body.SetActive(true);
			_body.transform.localScale = Vector3.zero;
			TweenScale ts = _body.GetComponent<TweenScale>();
			if (ts == null)
			{
				ts = _body.AddComponent<TweenScale>();
			}
			ts.from = Vector3.zero;
			ts.to = Vector3.one;
			ts.duration = 0.3f;
			ts.method = UITweener.Method.BounceIn;
			ts.ResetToBeginning();
			ts.PlayForward();
		}

		/// <summary>
		/// The effect that marks the newly opened stage.
		/// </summary>
		public void EnableAnimation()
		{
			_openEffect.SetActive(true);
		}

		void OnClick()
		{
			if (!_isPlayable || _manager == null)
				return;

			SoundManager.instance.PlaySound("input_common");
			_manager.OnClickMagicTowerItem(this);
		}
	}
}
