/*
 * Runs a gate tutorial as a fixed sequence of steps inside a single coroutine, with stepIndex
 * choosing what each run shows. Start loads nine localized texts, finds the dim panel and the
 * GateLayer in the scene and runs the first step. Each run shows one step's text, moves and scales
 * the guide, and may switch numbered children of step on or off before advancing stepIndex. Step 8
 * shakes the gate layer, plays the three check animations and points the next-world button at
 * NextStep on this object, so pressing it runs step 9, which calls NextWorld on the gate layer.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;

namespace Zenletia.World
{
	public class GateTutorial : MonoBehaviour
	{
		public GameObject master       = null;
		public GameObject desc         = null;
		public UILabel    text         = null;
		public GameObject touch        = null;
		public GameObject dim          = null;
		public GameObject step         = null;
		public GameObject body         = null;
		public GameObject requestBtn   = null;
		public GameObject openBtn      = null;

		public GateLayer   gateLayer   = null;

		/// <summary>
		/// Guide positions: the guide moves from 0 to 1 at the start, from 1 to 2 at step 3, back
		/// again at step 7, and from 1 to 0 at step 8.
		/// </summary>
		Vector3[] masterPosition       = new Vector3[3] {
			new Vector3(-600f, -100f, 0f),
			new Vector3(-100f, -100f, 0f),
			new Vector3(-250f, 300f, 0f)
		};

		/// <summary>
		/// Text box positions: index 0 is used at steps 0 and 7, index 1 at step 3.
		/// </summary>
		Vector3[] descPosition         = new Vector3[2] {
			new Vector3(0, 150, 0),
			new Vector3(80, 370, 0)
		};

		/// <summary>
		/// These three arrays must each have at least three entries, since step 8 uses indices 0 to
		/// 2.
		/// </summary>
		public GameObject[] check      = null;
		public GameObject[] close      = null;
		public GameObject[] open       = null;

		/// <summary>
		/// Indexes tutorialText for steps 0 to 8; step 9 has no text and only calls NextWorld.
		/// </summary>
		int stepIndex                  = 0;
		string[] tutorialText;

		void Start()
		{
			tutorialText = new string[]
			{
				ScriptLocalization.Get("Text.Tutorial.Gate.1"),
				ScriptLocalization.Get("Text.Tutorial.Gate.2"),
				ScriptLocalization.Get("Text.Tutorial.Gate.3"),
				ScriptLocalization.Get("Text.Tutorial.Gate.4"),
				ScriptLocalization.Get("Text.Tutorial.Gate.5"),
				ScriptLocalization.Get("Text.Tutorial.Gate.6"),
				ScriptLocalization.Get("Text.Tutorial.Gate.7"),
				ScriptLocalization.Get("Text.Tutorial.Gate.8"),
				ScriptLocalization.Get("Text.Tutorial.Gate.9"),
			};
			// Replaces any dim and gateLayer set in the inspector with objects found by scene
			// path.
			dim = GameObject.Find("UI Root/Dim").gameObject;
			gateLayer = GameObject.Find("UI Root/Layers/GateOpenLayer").GetComponent<GateLayer>();
			StartCoroutine(NextStep());
		}

		IEnumerator NextStep()
		{
			switch(stepIndex)
			{
				case 0:
					// Touch is blocked for the first two seconds, then the dim panel is raised
					// before the guide slides in.
					SceneManager.instance.DisableTouchScreen();
					yield return new WaitForSeconds(2f);
					SceneManager.instance.EnableTouchScreen();
					dim.GetComponent<UIPanel>().depth = 76;
					yield return new WaitForSeconds(1f);

					master.SetActive(true);
					master.GetComponent<TweenPosition>().from = masterPosition[0];
					master.GetComponent<TweenPosition>().to = masterPosition[1];
					master.GetComponent<TweenPosition>().PlayForward();

					yield return new WaitForSeconds(1f);

					desc.SetActive(true);
					text.text = tutorialText[stepIndex];
					desc.transform.localPosition = descPosition[0];
					touch.SetActive(true);

					break;
                
                case 1:
                    text.text = tutorialText[stepIndex];
					break;
                
                case 2:
                    text.text = tutorialText[stepIndex];
					break;

				case 3:
					desc.SetActive(false);
					touch.SetActive(false);

					// Shows the step child whose name equals the index, "3"; step 6 hides it and
					// shows "6".
					step.transform.Find(stepIndex.ToString()).gameObject.SetActive(true);
					master.GetComponent<TweenPosition>().ResetToBeginning();
					master.GetComponent<TweenPosition>().from = masterPosition[1];
					master.GetComponent<TweenPosition>().to = masterPosition[2];
					master.GetComponent<TweenPosition>().PlayForward();
					master.GetComponent<TweenScale>().PlayForward();

					yield return new WaitForSeconds(1f);

					desc.SetActive(true);
					text.text = tutorialText[stepIndex];
					desc.transform.localPosition = descPosition[1];
					touch.SetActive(true);
					break;

				case 4:
					text.text = tutorialText[stepIndex];
					break;

				case 5:
					text.text = tutorialText[stepIndex];
					break;

				case 6:
					step.transform.Find("3").gameObject.SetActive(false);
					step.transform.Find(stepIndex.ToString() ).gameObject.SetActive(true);
					text.text = tutorialText[stepIndex];
					break;

				case 7:
					desc.SetActive(false);
					touch.SetActive(false);
					step.transform.Find("6").gameObject.SetActive(false);
					master.GetComponent<TweenPosition>().PlayReverse();
					master.GetComponent<TweenScale>().PlayReverse();

					yield return new WaitForSeconds(1f);

					desc.SetActive(true);
					text.text = tutorialText[stepIndex];
					desc.transform.localPosition = descPosition[0];
					touch.SetActive(true);
					break;

				case 8:
					touch.SetActive(false);
					master.GetComponent<UISprite>().spriteName = "gate_ch_02";
					text.text = tutorialText[stepIndex];
					yield return new WaitForSeconds(1f);

					desc.SetActive(false);
					// Shakes the gate layer with a ping-pong tween of plus and minus 15 on x for
					// one second, then destroys the tween and resets the position to zero so no
					// offset is left.
					TweenPosition tp = gateLayer.gameObject.AddComponent<TweenPosition>();
					tp.from = new Vector3(-15f, 0f, 0f);
					tp.to = new Vector3(15f, 0f, 0f);
					tp.duration = 0.02f;
					tp.style = UITweener.Style.PingPong;
					tp.PlayForward();
					yield return new WaitForSeconds(1f);
					Destroy(tp);
					gateLayer.transform.localPosition = Vector3.zero;

					step.transform.Find(stepIndex.ToString()).gameObject.SetActive(true);
					dim.GetComponent<UIPanel>().depth = 74;
					master.GetComponent<TweenPosition>().from = masterPosition[1];
					master.GetComponent<TweenPosition>().to = masterPosition[0];
					master.GetComponent<TweenPosition>().PlayForward();

					yield return new WaitForSeconds(0.5f);

					check[0].SetActive(true);
					check[0].GetComponent<TweenScale>().PlayForward();
					// When a check mark finishes scaling, its closed mark is replaced by the open
					// one and that mark scales in; the three checks start half a second apart.
					EventDelegate.Set(check[0].GetComponent<TweenScale>().onFinished ,
						() => {
							close[0].SetActive(false);
							open[0].SetActive(true);
							open[0].GetComponent<TweenScale>().PlayForward();
						}
					);

					yield return new WaitForSeconds(0.5f);

					SoundManager.instance.PlaySound("result_success_star_1");
					check[1].SetActive(true);
					check[1].GetComponent<TweenScale>().PlayForward();
					EventDelegate.Set(check[1].GetComponent<TweenScale>().onFinished,
					    () => {
							close[1].SetActive(false);
							open[1].SetActive(true);
							open[1].GetComponent<TweenScale>().PlayForward();
					    }
					);

					yield return new WaitForSeconds(0.5f);

					SoundManager.instance.PlaySound("result_success_star_2");
					check[2].SetActive(true);
					check[2].GetComponent<TweenScale>().PlayForward();
					EventDelegate.Set(check[2].GetComponent<TweenScale>().onFinished,
					    () => {
							close[2].SetActive(false);
							open[2].SetActive(true);
							open[2].GetComponent<TweenScale>().PlayForward();
					    }
					);

					yield return new WaitForSeconds(0.5f);
					
					SoundManager.instance.PlaySound("result_success_star_3");
					gateLayer.ShowNextButton();
					// The next-world button now sends NextStep to this object, so a press runs
					// step 9.
					gateLayer.nextWorldButton.GetComponent<UIButtonMessage>().target = gameObject;
					gateLayer.nextWorldButton.GetComponent<UIButtonMessage>().functionName = "NextStep";
					// Clears the close button's function name so the close button no longer calls
					// a method.
					gateLayer.closeBtn.GetComponent<UIButtonMessage>().functionName = string.Empty;
					break;
				
				case 9:
					gateLayer.NextWorld();
					break;
			}

			// Advances after any step, including 9; later calls run no case.
			stepIndex++;
			yield return new WaitForSeconds(0.5f);
		}
	}
}
