/*
 * Shared manager that moves the player character from one stage gate to another along one or two
 * splines. CreateCharMove picks the asset bundle for the game mode, creates the character, builds
 * the splines and starts the leave animation. The caller then calls Update every frame. Tween
 * callbacks set START and END, and Update sets MOVE and ARRIVE. When Update sees END, it destroys
 * the character and path objects itself.
 */
using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using System;

namespace Zenletia.World
{
	public class CharPathMgr
	{
        /// <summary>
        /// Every Instance call returns this one object, so its fields carry over from one trip to
        /// the next.
        /// </summary>
        private static readonly CharPathMgr ms_Inst = new CharPathMgr();
		public CharPathMgr()
		{

		}
		public static CharPathMgr Instance
		{
			get
			{
                return ms_Inst;
			}
		}
		/// <summary>
		/// A trip runs LEAVE, START, MOVE, ARRIVE, END and then back to NONE; Update acts only on
		/// START, MOVE and END.
		/// </summary>
		public enum E_CHAR_STATUS
		{
			NONE,
			LEAVE,
			START,
			MOVE,
			END,
			ARRIVE
		}


		GameObject			m_CharObj;
		GameObject 			m_PathObj;
		/// <summary>
		/// Second path, used only when the start and end worlds have different positionOrder
		/// values.
		/// </summary>
		GameObject 			m_PathObj2;
		Spline				m_Spline;
		Spline				m_Spline2;

        StageGate startStageGate;
        StageGate endStageGate;

        string[]			m_strPathPreb = {
			"Road011_preb", "Road021_preb", "Road022_preb", "Road031_preb", "Road032_preb", "Road042_preb"};

		/// <summary>
		/// Seconds per spline; a trip over two splines takes twice as long.
		/// </summary>
		float m_fMoveTime = 2f;
		bool 				m_bPlay;

		float				m_fCurTime = 0f;

        public Action OnBearArrived;
		E_CHAR_STATUS		m_eCharStatus;
        string currentAssetBundle;

        /// <summary>
        /// Maps a road name and world unit index to a prefab name. For example, wm_st_rd_02 gives
        /// Road021_preb for index 1 and Road022_preb for any other index, and wm_st_rd_03 gives
        /// Road031_preb from index 2 up. An unknown road returns null.
        /// </summary>
        string GetPathname(string strRoad, int iWorldUnitIndex)
		{
			if(strRoad.Equals("wm_st_rd_01"))
			{
				return m_strPathPreb[0];
			}
			else if(strRoad.Equals("wm_st_rd_02"))
			{
				if(iWorldUnitIndex == 1)
					return m_strPathPreb[1];
				else
					return m_strPathPreb[2];
			}
			else if(strRoad.Equals("wm_st_rd_03"))
			{
				if(iWorldUnitIndex >= 2)
					return m_strPathPreb[3];
				else
					return m_strPathPreb[4];
			}
			else if(strRoad.Equals("wm_st_rd_04"))
			{
				return m_strPathPreb[5];
			}

			return null;
		}
        public void CreateCharMove(GameObject parent, int targetStageNum,
            WorldInfo startWorldInfo, WorldInfo endWorldInfo,
            int startWorldPositionY, int endWorldPositionY, StageGate startStageGate, StageGate endStageGate)
		{
            this.startStageGate = startStageGate;
            this.endStageGate = endStageGate;

            if (ZenleTiaUtils.IsQuestWorld())
            {
                currentAssetBundle = "questworld";
            }
            else if (ZenleTiaUtils.IsGrandPrix())
            {
                currentAssetBundle = "grandprix";
            }
            else
            {
                currentAssetBundle = "world";
            }

            GameObject uiCharPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(currentAssetBundle, "Char", true);

            m_CharObj = GameObject.Instantiate(uiCharPrefab);
            m_CharObj.transform.parent = parent.transform;
            m_CharObj.transform.localScale = new Vector3(1, 1, 1);
            m_CharObj.GetComponent<UISprite>().depth = 50;

            m_Spline = null;
            m_Spline2 = null;

            // Reset for each trip because the shared instance is reused.
            m_fCurTime = 0;

            // Three cases. If the worlds have different positionOrder values, two splines are
            // built. If both worlds are null, the path named RoadQuest/Path plus the target stage
            // number is used from the scene. Otherwise one spline is built from the path child at
            // the target stage's index.
            if (startWorldInfo != null && endWorldInfo != null
                && startWorldInfo.positionOrder != endWorldInfo.positionOrder)
            {
                string assetPathKey = "";

                GameObject uiPathPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(currentAssetBundle, assetPathKey, true);
                m_PathObj = GameObject.Instantiate(uiPathPrefab);
                m_PathObj.transform.parent = parent.transform;
                m_PathObj.transform.localScale = new Vector3(1, 1, 1);
                GameObject obj2 = null;
                // Scans Path00, Path01 and so on, and builds the spline from the last child found
                // before the first missing one: with Path00 to Path03 it uses Path03. From i = 10
                // the names become Path010 and so on.
                for (int i = 0; i <= 20; i++)
                {
                    Transform tPath = m_PathObj.transform.Find("Path0" + i);
                    if (tPath == null)
                    {
                        m_Spline = new Spline(obj2, startWorldPositionY);
                        break;
                    }
                    
                    obj2 = tPath.gameObject;
                }


                assetPathKey = "";

                uiPathPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(currentAssetBundle, assetPathKey, true);
                m_PathObj2 = GameObject.Instantiate(uiPathPrefab);

                m_PathObj2.transform.parent = parent.transform;
                m_PathObj2.transform.localScale = new Vector3(1, 1, 1);

                obj2 = m_PathObj2.transform.Find("Path00").gameObject;
                if (obj2 != null) 
                {
                    m_Spline2 = new Spline(obj2, endWorldPositionY);
                }
            }
            else if (startWorldInfo == null && endWorldInfo == null)
            {
                // This path is switched on in the scene rather than created, so it is not kept in
                // m_PathObj and is never destroyed by this class.
                GameObject go = parent.transform.Find("RoadQuest/Path" + targetStageNum).gameObject;
                go.SetActive(true);
                m_Spline = new Spline(go, startWorldPositionY);
            }
            else
            {
                string assetPathKey = "";

                GameObject uiPathPrefab = AssetBundleManager.instance.LoadFrom<GameObject>(currentAssetBundle, assetPathKey, true);
                m_PathObj = GameObject.Instantiate(uiPathPrefab);
                m_PathObj.transform.parent = parent.transform;
                m_PathObj.transform.localScale = new Vector3(1, 1, 1);

                // Index 2, for example, selects Path02; if a child is missing before that index,
                // no spline is set.
                int pathPos = startWorldInfo.GetStageIndex(targetStageNum);
                for (int i = 0; i <= 20; i++)
                {
                    Transform tPath = m_PathObj.transform.Find("Path0" + i);

                    if (tPath == null)
                        break;

                    if (i == pathPos)
                    {
                        m_Spline = new Spline(tPath.gameObject, startWorldPositionY);
                        break; 
                    }
                }
            }
            m_CharObj.SetActive(false);
            m_eCharStatus = E_CHAR_STATUS.LEAVE;

            AddLeaveAnimation();
		}

        /// <summary>
        /// Each trip creates a new profile on the start gate. When its one-second shrink ends,
        /// START is set and the profile is destroyed. With no start gate, START is set at once. The
        /// character scales up from zero over 0.5 s at the same time.
        /// </summary>
        private void AddLeaveAnimation()
        {
            if (startStageGate != null)
            {
                GameObject uiMyProfilePrefab = AssetBundleManager.instance.LoadFrom<GameObject>(currentAssetBundle, "MyProfile", true);
                GameObject myprofileObj = NGUITools.AddChild(startStageGate.gameObject, uiMyProfilePrefab);
                myprofileObj.name = "MyProfile";
                myprofileObj.GetComponent<MyProfileItem>().Init();

                TweenScale ts = myprofileObj.AddComponent<TweenScale>();
                ts.from = new Vector3(1, 1, 1);
                ts.to = new Vector3(0, 0, 1);
                ts.duration = 1f;
                ts.onFinished.Add(new EventDelegate(() =>
                {
                    m_eCharStatus = E_CHAR_STATUS.START;
                    myprofileObj.SetActive(false);
                    GameObject.Destroy(myprofileObj);
                }));
            }
            else
            {
                m_eCharStatus = E_CHAR_STATUS.START;
            }

            if (m_CharObj != null)
            {
                TweenScale ts = m_CharObj.AddComponent<TweenScale>();
                ts.from = new Vector3(0, 0, 1);
                ts.to = new Vector3(1, 1, 1);
                ts.duration = 0.5f;
                ts.onFinished.Add(new EventDelegate(() =>
                {
                    GameObject.Destroy(ts);
                }));
            }

        }

		/// <summary>
		/// Called once, when Update switches to ARRIVE. The destination gate glows, is set up as
		/// OPEN and the glow fades. Then a new profile grows and slides to (-110, -10) over 0.7 s,
		/// and the end of its scale tween sets END, which the next Update cleans up.
		/// </summary>
		private void AddArriveAnimation()
		{
            endStageGate.Pong ();
            endStageGate.InitOpenEffect();

            endStageGate.GlowOn (() =>
			{
				endStageGate.Init (STAGE_OPEN_TYPE.OPEN, endStageGate.stageNum);
				endStageGate.GlowOff (() =>
				{
                    GameObject uiProfilePrefab = AssetBundleManager.instance.LoadFrom<GameObject>(currentAssetBundle, "MyProfile", true);
					GameObject myprofileObj = NGUITools.AddChild(endStageGate.gameObject, uiProfilePrefab);
					myprofileObj.name = "MyProfile";
					myprofileObj.GetComponent<MyProfileItem>().Init();

					TweenScale ts = myprofileObj.AddComponent<TweenScale>();
					ts.from = new Vector3(0, 0, 1);
					ts.to = new Vector3(1, 1, 1);
					ts.duration = 0.7f;
					ts.onFinished.Add(new EventDelegate(() =>
					{
						m_eCharStatus = E_CHAR_STATUS.END;
						GameObject.Destroy(ts);
					}));

					TweenPosition tp = myprofileObj.AddComponent<TweenPosition>();
					tp.from = new Vector3(0, 0, 0);
					tp.to = new Vector3(-110, -10, 0);
					tp.duration = 0.7f;
					tp.onFinished.Add(new EventDelegate(() =>
					{
						GameObject.Destroy(tp);
					}));

					myprofileObj.SetActive(true);

					if (OnBearArrived != null)
					{
						OnBearArrived();
					}

				});
			});

			if (m_CharObj != null)
			{
				TweenAlpha ta = m_CharObj.AddComponent<TweenAlpha>();
				ta.from = 1f;
				ta.to = 0f;
				ta.duration = 0.5f;
				ta.onFinished.Add(new EventDelegate(() =>
				{
					GameObject.Destroy(ta);
				}));
			}
		}
		public E_CHAR_STATUS GetStaus()
		{
			return m_eCharStatus;
		}

		/// <summary>
		/// Setting NONE stops Update from acting; the character and the created paths are then
		/// destroyed.
		/// </summary>
		public void DestoryRoadAndBear()
		{
			m_eCharStatus = E_CHAR_STATUS.NONE;
			if (m_CharObj != null) 
			{
				GameObject.Destroy (m_CharObj);
				m_CharObj = null;
			}
			if (m_PathObj != null) 
			{
				GameObject.Destroy (m_PathObj);
				m_PathObj = null;
			}
            if (m_PathObj2 != null)
            {
                GameObject.Destroy(m_PathObj2);
                m_PathObj2 = null;
            }
		}

		/// <summary>
		/// Returns the character's local y during MOVE and 0 otherwise. START places and shows the
		/// character with depth 20 below the given value.
		/// </summary>
		public float Update(int depth)
		{
			if (E_CHAR_STATUS.START == m_eCharStatus) 
			{
                if (m_Spline != null && m_CharObj != null)
                {
                    m_CharObj.transform.localPosition = m_Spline.GetPosition(0);
                    m_CharObj.SetActive(true);
                }
				m_eCharStatus = E_CHAR_STATUS.MOVE;
                m_CharObj.GetComponent<UISprite>().depth = depth - 20;
			}
			else if (E_CHAR_STATUS.MOVE == m_eCharStatus) 
			{
				m_fCurTime = m_fCurTime + Time.deltaTime;

				// Two-spline trip: the first spline runs from 0 to m_fMoveTime and the second up
				// to twice that, with its parameter rescaled to 0..1. With 2 s per spline, at 3 s
				// the second spline is sampled at (3 - 2) / 2 = 0.5; after 4 s the trip arrives.
				if (m_Spline2 != null) 
				{
					if (m_Spline != null) 
					{
						if (m_fMoveTime >= m_fCurTime) {
							Vector3 vector3 = m_Spline.GetPosition (m_fCurTime / m_fMoveTime);
							
							if (m_CharObj != null) 
							{
								m_CharObj.transform.localPosition = vector3;
							}
						}
						else if (m_fMoveTime * 2f >= m_fCurTime) 
						{
							// From 1.8 s of 4 s onward (with a 2 s move time) the sprite takes the
							// full depth instead of depth - 20.
							if (m_fMoveTime * 1.8f <= m_fCurTime) 
							{
								m_CharObj.GetComponent<UISprite> ().depth = depth;
							}
							float f = (m_fCurTime - m_fMoveTime) / m_fMoveTime;

							Vector3 vector3 = m_Spline2.GetPosition (f);
							if (m_CharObj != null) {
								m_CharObj.transform.localPosition = vector3;
							}
						} 
						else 
						{
							m_eCharStatus = E_CHAR_STATUS.ARRIVE;
							AddArriveAnimation();
						}
					}
				} 
				else if (m_Spline != null) 
				{
					// Single-spline trip: the full depth applies from 60 % of the time (1.2 s of 2
					// s), and after m_fMoveTime the trip arrives.
					if (m_fMoveTime >= m_fCurTime) {
						if (m_fMoveTime * 0.6f <= m_fCurTime) 
						{
							m_CharObj.GetComponent<UISprite> ().depth = depth;
						}
						Vector3 vector3 = m_Spline.GetPosition (m_fCurTime / m_fMoveTime);

						if (m_CharObj != null) 
						{
							m_CharObj.transform.localPosition = vector3;
						}
					}
					else
					{
						m_eCharStatus = E_CHAR_STATUS.ARRIVE;
						AddArriveAnimation();
					}

				}

				return m_CharObj.transform.localPosition.y;
			} 
			else if (E_CHAR_STATUS.END == m_eCharStatus) 
			{
				// END is handled once: the status returns to NONE and everything that was created
				// is destroyed here, so a normal arrival needs no separate cleanup call.
				m_eCharStatus = E_CHAR_STATUS.NONE;

				if (m_CharObj != null) 
				{
					GameObject.Destroy (m_CharObj);
					m_CharObj = null;
				}
				if (m_PathObj != null) 
				{
					GameObject.Destroy (m_PathObj);
					m_PathObj = null;
				}
                if (m_PathObj2 != null)
                {
                    GameObject.Destroy(m_PathObj2);
                    m_PathObj2 = null;
                }
			}
			return 0;
		}
	}
}
