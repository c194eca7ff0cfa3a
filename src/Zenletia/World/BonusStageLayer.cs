/*
 * Layer that either sends the player into a bonus stage or dismisses it. Initialize takes an
 * optional cancel callback from its first parameter and then shows the layer. Entering the bonus
 * stage saves the current stage number, switches to a fixed bonus stage number and requests its
 * map, then starts the game and loads the Ingame scene. Cancelling asks the player to confirm and
 * then asks the server to dismiss the bonus stage.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using System;
using Zenletia.Model;
using Zenletia.Common;

namespace Zenletia.World
{
	public class BonusStageLayer : LayerManager {


		public BonusStageLayer()
		{

		}

		void OnEnable()
		{
		}
		
		Action cancelAction;

		public override void Initialize (object[] param)
		{
			base.Initialize(param);

			if (param != null && param.Length > 0)
			{
				cancelAction = (Action)param[0];
			}
			Show();
		}

		void Show()
		{
			Show (null, null);
		}


		/// <summary>
		/// Set on the first press and never cleared, so pressing again sends no duplicate requests.
		/// </summary>
		bool isGoBonusStageButtonStatus = false;

		void GoToBonusStage()
		{
			if (!isGoBonusStageButtonStatus) 
			{
				isGoBonusStageButtonStatus = true;

				// 보너스 스테이지로 빠지기 전, 원래 받아두었던 스테이지 넘버
				SharedData.instance.stageBackup = SharedData.instance.stage;

  				SharedData.instance.stage = 30001;

				SingletonGameobject<Appsflyer_Manager>.instance.Tracking_Bonus_Stage (
					SingletonGameobject<CFaceBook_Manager>.instance.m_UserId, 
					SharedData.instance.stageBackup
				);

				System.Collections.Hashtable htParam = new System.Collections.Hashtable();
				htParam.Add("stageNum", SharedData.instance.stage);

				// The map request comes first: its result fills MapData and the gold bar blocks of
				// the first phase before the start-game request is sent, so the map is ready when
				// the scene loads.
				ApiRequest.Map(htParam).Call(
					(Model.Result resultMap) =>
				{
					MapData.instance.SetMapData(resultMap.playMap);

					System.Collections.Hashtable htStartGameParam = new System.Collections.Hashtable();
					htStartGameParam.Add("clientRandom", "crd123");
					htStartGameParam.Add("stageNum", SharedData.instance.stage);

					SharedData.instance.bonusStage.goldbarBlocks = resultMap.playMap.phases[0].goldbarBlocks;

					ApiRequest.StartGame(htStartGameParam).Call(
						(Result result) =>
						{
                            SharedData.instance.missionRankingMissions = result.missionRankingMissions;

							SceneManager.instance.GoToScene("Ingame");
						});

				});

			}
		}

		void CancelBonusStage()
		{
			string msg = ScriptLocalization.Get("Text.BonusStage.Skip.Desc");

			SceneManager.instance.ShowPopup(
				PopupLayer.PopupType.CONFIRM, 
				SceneManager.HidePrevLayerType.NONE,
				msg, 
				UIWidget.Pivot.Center, 
				() =>
				{
                    ApiRequest.DissmissBonusStage().Call(
						(Result result) =>
						{
							// On success the bonus stage is marked as not playable, and a cancel
							// callback, if one was given, runs instead of the default close; on
							// error the layer just closes.
							SharedData.instance.bonusStage.bonusStagePlayable = false;
							
							if (cancelAction != null)
							{
								cancelAction();
							}
							else
							{
								Close();
							}
						}, 
						(ApiErrorType apiErrorType) =>
						{
							Close();
						});
				});
		}

		private void Close()
		{
			SceneManager.instance.HideLayer(
				() =>
				{
				});
		}
	}
}
