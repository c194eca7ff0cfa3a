/*
 * Moves the character from one stage gate to another along a spline read from per-world JSON data.
 * CreateCharMove creates the character hidden, builds the spline for the starting stage and starts
 * the leave animation. The caller then calls Move every frame. Tween callbacks and Move both
 * advance the shared status field through LEAVE, START, MOVE, ARRIVE and END. On arrival the gate
 * glows, the profile appears on the destination gate and OnBearArrived is raised.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using Zenletia.Common;
using Zenletia.Model;

namespace Zenletia.World
{
    public class BearMovePath
    {
		BEAR_MOVE_STATUS status;
		GameObject bear;
		Spline spline;
        GameObject pathObj = null;
        StageGate startStageGate;
        StageGate endStageGate;
		/// <summary>
		/// Seconds spent in MOVE; only Move adds to it and nothing in this class resets it.
		/// </summary>
		float currentTime;
        /// <summary>
        /// Total travel time in seconds; the spline parameter is currentTime / moveTime, so 0.5 s
        /// into a 2 s trip the character is at 0.25.
        /// </summary>
        float moveTime = 2f;
        public Action OnBearArrived;
		public void CreateCharMove(GameObject worldInfoGameObject, int startStageNum, WorldInfo worldInfo, StageGate startStageGate, StageGate endStageGate, float moveTime)
		{
			this.startStageGate = startStageGate;
			this.endStageGate = endStageGate;			
            this.moveTime = moveTime;
            GameObject bearPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "Char", true);
			bear = NGUITools.AddChild (worldInfoGameObject, bearPrefab);
            bear.transform.localScale = new Vector3(1,1,1);




            bear.SetActive (false);

            // Create Path
			var assetPathAsset = AssetBundleManager.instance.LoadFrom<UnityEngine.Object>("data", "World"+worldInfo.num +"PandaMove", true);

			TextAsset textAsset = assetPathAsset as TextAsset;

			JsonData jd = JsonMapper.ToObject (textAsset.text);

			List<Vector3> pathList = new List<Vector3> ();

			// The JSON root is keyed by the starting stage number as a string, and each entry is a
			// list of x and y points; z is fixed at 0.
			var pandaMoveList = JsonMapper.ToObject<List<PandaMove>> (jd [startStageNum.ToString()].ToJson ());

			for (int i = 0; i < pandaMoveList.Count; i++) {
				
				pathList.Add (new Vector3 ((float)pandaMoveList [i].x, (float)pandaMoveList [i].y, 0));
			}

			spline = new Spline(pathList);

            // While the status is LEAVE, Move does nothing until AddLeaveAnimation switches it to
            // START.
            status = BEAR_MOVE_STATUS.LEAVE;
            AddLeaveAnimation();

        }

        /// <summary>
        /// START is set only after the start gate's profile has shrunk away over one second; with
        /// no start gate it is set at once. The character's own 0.3 s scale-up does not affect the
        /// status.
        /// </summary>
        private void AddLeaveAnimation()
        {
            if(startStageGate != null)
            {
                if (startStageGate.myProfile == null)
                {
					// The profile is created the first time it is needed and reused on later
					// trips.
					startStageGate.myProfile = NGUITools.AddChild(startStageGate.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("world", "MyProfile", true));
                }
                startStageGate.myProfile.SetActive(true);
                startStageGate.myProfile.GetComponent<MyProfileItem>().Init();

				TweenScale ts = startStageGate.myProfile.AddComponent<TweenScale>();
				ts.from = new Vector3(1, 1, 1);
				ts.to = new Vector3(0, 0, 1);
				ts.duration = 1;
				ts.onFinished.Add(new EventDelegate(() =>
				{
					status = BEAR_MOVE_STATUS.START;
					startStageGate.myProfile.SetActive(false);
				}));
            }
            else
            {
				status = BEAR_MOVE_STATUS.START;
            }
            if (bear != null)
            {
                TweenScale ts = bear.AddComponent<TweenScale>();
                ts.from = new Vector3(0, 0, 1);
                ts.to = new Vector3(1, 1, 1);
                ts.duration = 0.3f;
                ts.onFinished.Add(new EventDelegate(() =>
                {
                    // Removes the finished tween so that no TweenScale component stays on the
                    // character.
                    GameObject.Destroy(ts);
                }));
            }
        }

		/// <summary>
		/// Runs once, when Move finds the time has run out. It chains GlowOn and then GlowOff on
		/// the destination gate. After the glow, the gate is set up as OPEN and its special gift or
		/// boss battle overlay is refreshed if it is active. After the glow fades, the profile
		/// grows and slides to (-110, -10) over 0.7 s, and the end of the scale tween sets END.
		/// Meanwhile the character fades out over 0.5 s.
		/// </summary>
		private void AddArriveAnimation()
		{
			if (startStageGate != null && startStageGate.myProfile != null) 
			{
				startStageGate.myProfile.SetActive(false);
			}
			endStageGate.Pong ();
            endStageGate.InitOpenEffect();

			endStageGate.GlowOn(() =>
			{
				endStageGate.Init(STAGE_OPEN_TYPE.OPEN, endStageGate.stageNum);
                if (endStageGate.specialGift != null && endStageGate.specialGift.activeSelf)
                {
                    endStageGate.specialGift.GetComponent<StageSpecialGiftItem>().UpdateGateSprite(STAGE_OPEN_TYPE.OPEN);
                }
                if (endStageGate.stageBossBattle != null && endStageGate.stageBossBattle.activeSelf)
                {
                    endStageGate.stageBossBattle.GetComponent<StageBossBattleGameObj>().UpdateStage();
                }
                endStageGate.GlowOff(() =>
				{
					if (endStageGate.myProfile == null) 
					{
						endStageGate.myProfile = NGUITools.AddChild(endStageGate.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("world","MyProfile", true));
					}

					TweenScale ts = endStageGate.myProfile.AddComponent<TweenScale>();
					ts.from = new Vector3(0, 0, 1);
					ts.to = new Vector3(1, 1, 1);
					ts.duration = 0.7f;
					ts.onFinished.Add(new EventDelegate(() =>
					{
						status = BEAR_MOVE_STATUS.END;
						GameObject.Destroy(ts);
					}));

					TweenPosition tp = endStageGate.myProfile.AddComponent<TweenPosition>();
					tp.from = new Vector3(0, 0, 0);
					tp.to = new Vector3(-110, -10, 0);
					tp.duration = 0.7f;
					tp.onFinished.Add(new EventDelegate(() =>
					{
						GameObject.Destroy(tp);
					}));

					endStageGate.myProfile.SetActive(true);
					endStageGate.myProfile.GetComponent<MyProfileItem>().Init();
					// Raised as the profile starts to appear, before its 0.7 s tween sets END.
					if (OnBearArrived != null)
					{
						OnBearArrived();
					}

				});
			});

            if (bear != null)
            {
                TweenAlpha ta = bear.AddComponent<TweenAlpha>();
                ta.from = 1f;
                ta.to = 0f;
                ta.duration = 0.5f;
                ta.onFinished.Add(new EventDelegate(() =>
                {
					GameObject.Destroy(ta);
                }));
            }
		}
		public BEAR_MOVE_STATUS GetStaus()
		{
			return status;
		}

		public void DestoryRoadAndBear()
		{
			// Setting NONE first stops Move from moving the trip forward.
			status = BEAR_MOVE_STATUS.NONE;
			if (bear != null) 
			{
				GameObject.Destroy (bear);
				bear = null;
			}
            if (pathObj != null)
            {
                GameObject.Destroy(pathObj);
                pathObj = null;
            }
		}


		/// <summary>
		/// Per-frame step that returns the character's local position. START places the character
		/// at the start of the spline, shows it and sets its depth. MOVE samples the spline until
		/// moveTime has passed, then switches to ARRIVE, so the arrival animation starts only once.
		/// </summary>
		public Vector3 Move(int depth)
		{
			switch (status) 
			{
			case BEAR_MOVE_STATUS.START:
                if (spline != null && bear != null)
                {
                    bear.transform.localPosition = spline.GetPosition(0);
                    bear.SetActive(true);
                }
				status = BEAR_MOVE_STATUS.MOVE;
                bear.GetComponent<UISprite>().depth = depth;
                break;
			case BEAR_MOVE_STATUS.MOVE:
				currentTime = currentTime + Time.deltaTime;

				if (spline != null)
				{
					if (moveTime >= currentTime)
					{
                        // In the last 10 % of the trip (from 1.8 s of 2 s) the depth is set again
                        // and a depth-7 UIPanel is added once; turning the sprite off and on runs
                        // its enable logic again under the new panel.
                        if (moveTime * 0.9f <= currentTime)
                        {
                            bear.GetComponent<UISprite>().depth = depth;

                            if (bear.GetComponent<UIPanel>() == null)
                            {
                                UIPanel panel = bear.AddComponent<UIPanel>();
                                panel.depth = 7;
                                bear.GetComponent<UISprite>().enabled = false;
                                bear.GetComponent<UISprite>().enabled = true;
                            }
                        }
                        Vector3 vector3 = spline.GetPosition(currentTime / moveTime);
						bear.transform.localPosition = vector3;
					}
					else
					{
						status = BEAR_MOVE_STATUS.ARRIVE;
						AddArriveAnimation();
					}
				}
                break;
            default:
                break;
			}

			return bear.transform.localPosition;
		}
		/// <summary>
		/// Start point of the spline, available before the character is shown.
		/// </summary>
		public Vector3 GetBearPosition ()
		{
			return spline.GetPosition(0);
		}
    }
}
