/*
 * Base component for NGUI screen layers that slide in and out. Initialize runs the subclass hooks,
 * saves the panel depth and sets it to -1, shifts the object by postionPrevShow, and activates it.
 * Show must follow Initialize, because it subtracts that same shift. Show then starts a coroutine
 * that tweens the layer in from one screen away. Hide either adds a new tween upward or reverses
 * the Show tween, and destroys or deactivates the object when that tween finishes. The back button
 * is disabled while each tween runs and re-enabled when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace Zenletia.Support
{

	public class LayerManager : UnityEngine.MonoBehaviour
	{
		public string param;
		public delegate void DelegateActivated();
		public DelegateActivated OnActivatedFromBack;
		public delegate void DelegateActivated2(string sParam);
		public DelegateActivated2 OnActivatedFromBack2;

		public delegate void __OnDeactivated();
		public __OnDeactivated OnDeactivated;

		public enum Direction
		{
			NONE,
			TOP,
			BOTTOM,
			LEFT,
			RIGHT
		}


		/// <summary>
		/// Screen size sets the slide distance, so a TOP or BOTTOM entry starts one full screen
		/// height away.
		/// </summary>
		float width = Constant.SCREEN_WIDTH;
		float height = Constant.SCREEN_HEIGHT;

		protected UnityEngine.Vector3 postionPrevShow = new UnityEngine.Vector3(0,0,-10000);	//表示直前に 10,000px 移動させるため。

		/// <summary>
		/// This holds the panel depth saved by Initialize, which Show and Reset put back.
		/// </summary>
		private int depth;
		private TweenPosition tween;
		private Direction direction;



		public void OnDestory( )
		{
			OnActivatedFromBack = null;
		}


		//----------------------------------------------
		/**
		 * 初期化
		 */
		public virtual void Initialize( params object[] param )
		{
			UnityEngine.Debug.Log("LayerManager Initialize!");

			GetRefObject();

			SetActiveStatus();

			//一旦深度を元に戻す
			if (GetComponent<UIPanel>() != null)
			{
				depth = GetComponent<UIPanel>().depth;
				// A depth of -1 keeps the panel below the others until Show restores it.
				GetComponent<UIPanel>().depth = -1;
			}

			transform.localPosition += postionPrevShow;

			gameObject.SetActive( true );
		}

		//----------------------------------------------
		protected virtual UnityEngine.Vector3 GetInitPosition()
		{
			return UnityEngine.Vector3.zero;
		}


		//----------------------------------------------
		/**
		 * 参照するオブジェクトの取得
		 */
		protected virtual void GetRefObject( )
		{}


		//----------------------------------------------
		/**
		 * アクティベートするオブジェクトの切り替え
		 */
		protected virtual void SetActiveStatus()
		{}


		//----------------------------------------------
		/**
		 * 画面を最前面へ移動させる（表示させる）
		 */
		#region 
		protected void Show(Action action = null, Hashtable ht = null)
		{
			#region タッチ可能に
			if (GetComponent<UIPanel>() != null)
				GetComponent<UIPanel>().depth = depth;
			SceneManager.instance.SetBackButtonDisable();
			#endregion

			RefreshSortingLayer();

            ZenleTiaUtils.EnableSortOrderInUIPanel(gameObject);

			direction = Direction.TOP;
			float duration = 0.5f;

			if (ht != null)
			{
				// When ht is given, it must hold both "direction" as a Direction and "duration" as
				// a float, or these casts throw.
				direction = (Direction)ht["direction"];
				duration = (float)ht["duration"];
			}
            
			UnityEngine.Vector3 init = GetInitPosition();

			// Removing the Initialize offset and adding GetInitPosition gives the resting point.
			// For example, at x 0 with a zero init position, TOP gives toY 0 and fromY equal to
			// the screen height.
			float toX = transform.localPosition.x - postionPrevShow.x + init.x;
			float toY = transform.localPosition.y - postionPrevShow.y + init.y;
			float fromX = toX;
			float fromY = toY;

			switch (direction)
			{
				case Direction.NONE:
					fromY = toY;
					break;
				case Direction.TOP:
					fromY = toY + height;
					break;
				case Direction.BOTTOM:
					fromY = toY - height;
					break;
				case Direction.LEFT:
					fromX = toX - width;
					break;
				case Direction.RIGHT:
					fromX = toX + width;
					break;
			}

			StartCoroutine(StartToShow(fromX, fromY, toX, toY, duration, action));

		}

		IEnumerator StartToShow(float fromX, float fromY, float x, float y, float duration, Action action)
		{
			// The coroutine waits two frames before moving the layer.
			yield return null;
			yield return null;
			// The start z is the negated offset, while the tween's from and to both use z 0.
			transform.localPosition = new UnityEngine.Vector3(fromX, fromY, -(postionPrevShow.z));

			tween = GetComponent<TweenPosition>();
			//NULLだった場合コンポーネント追加しておく
			if (tween == null)
			{
				tween = gameObject.AddComponent<TweenPosition>();
			}

			tween.from = new UnityEngine.Vector3(fromX, fromY, 0);
			tween.to = new UnityEngine.Vector3(x, y, 0);
			if (duration != 0) //ダイレクトスキップ防止
				tween.delay = 0.3f;
			tween.duration = duration;
			// The curve overshoots to 1.1 at 80% of the time, then settles at 1, so the layer
			// passes its target by 10% before coming back.
			tween.animationCurve = new UnityEngine.AnimationCurve(
				new UnityEngine.Keyframe(0, 0, 0, 0.4f)
				, new UnityEngine.Keyframe(0.8f, 1.1f, 0f, 0)//途中！
				, new UnityEngine.Keyframe(1, 1, 0.1f, 0));

			EventDelegate.Set(tween.onFinished, () =>
			{
				tween.onFinished.Clear();
				SceneManager.instance.onPlayAnim = false;

				if (action != null)
					action();

				//タッチ可能に
				SceneManager.instance.SetBackButtonEnable();
			});

			tween.PlayForward();


		}
		#endregion

		//----------------------------------------------

        public virtual void Release(Action action)
        {
            Hide(action);
        }
        
        
		/**
		 * 画面を背面に下げる（隠す）
		 */
		#region
		protected void Hide(Action action = null,Hashtable ht = null)
		{
			// Without a tween, a new one moves the layer 1920 up over 0.2 seconds and always
			// destroys the object at the end.
			if (GetComponent<TweenPosition>() == null)
			{
				SceneManager.instance.SetBackButtonDisable();
				//決定アニメ
				tween = gameObject.AddComponent<TweenPosition>();
				tween.from = transform.localPosition;
				tween.to = tween.from + new UnityEngine.Vector3(0, 1920, 0);
				tween.duration = 0.2f;
				EventDelegate.Set(tween.onFinished, () =>
				{
					tween.onFinished.Clear();
					NGUITools.Destroy(gameObject);
					if (action != null)
						action();

					//タッチ可能に
					SceneManager.instance.SetBackButtonEnable();
				});
				tween.PlayForward();
			}
			else
			{
				SceneManager.instance.SetBackButtonDisable();
				tween = GetComponent<TweenPosition>();
				tween.duration = 0.2f;
				tween.delay = 0.0f;
				EventDelegate.Set(tween.onFinished, () =>
				{
					tween.onFinished.Clear();
					// With no action, this branch only reverses the tween and neither destroys nor
					// hides the object.
					if (action != null)
					{
						// In the Intro scene, only an object named "PopupLayer" is destroyed, and
						// other layers are just deactivated.
						if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Intro")
						{
							NGUITools.Destroy(gameObject);
						}
						else
						{
							if(this.gameObject.name == "PopupLayer")
							{
								NGUITools.Destroy(gameObject);
							}
							else
							{
								this.gameObject.SetActive(false);
							}
						}
						action();
					}

					//タッチ可能に
					SceneManager.instance.SetBackButtonEnable();
				});
				// Reversing the Show tween returns the layer to its off-screen start point, now
				// with no delay.
				tween.PlayReverse();
			}


			// These callbacks fire as soon as Hide is called, before the closing tween finishes.
			if (OnActivatedFromBack != null)
			{
				OnActivatedFromBack();
			}
			if (OnActivatedFromBack2 != null)
			{
				OnActivatedFromBack2(param);
			}
		}
		#endregion

		//----------------------------------------------
		/**
		 * リセット処理
		 */
		public void Reset( )
		{
			//一旦深度を元に戻す

			GetComponent<UIPanel>().depth = depth;
			// A UIPanel is required here, since GetComponent is used without a null check.
			gameObject.SetActive( false );
		}

		//----------------------------------------------
		/**
 * ソートできるもの
 */
		void RefreshSortingLayer()
		{
			// A new sorting order is taken from SceneManager on each Show.
			Int32 sortingOrder = SceneManager.instance.GetNextSortingLayerNumber();
			ZenleTiaUtils.AddSortingLayerNumber(gameObject, sortingOrder);
		}
	}
}
