/*
 * Asks the player to review the app, shown 250 units below the origin. Review saves money data
 * first and then calls the review API. On success it opens the store page, reports the coin reward
 * and, after two seconds, shows a thank-you popup that closes the layer; on failure it closes at
 * once. Close opens the gate of the user's active world and marks the next stage to open before
 * hiding.
 */
namespace Zenletia.World {
  using System.Collections;
  using UnityEngine;
  using Zenletia.Support;
  using Zenletia.Extensions;
  using Zenletia.Model;
  using Zenletia.Common;

  public class MarketReviewLayer : LayerManager {

    private const string AndroidMarketURL = "https://play.google.com/apps/testing/com.drarinix.zenletia.mm";

    protected override Vector3 GetInitPosition() {
      return new Vector3(0f, -250f, 0f);
    }

    public override void Initialize(object[] param) {
      base.Initialize(param);

      Show();
    }

    private void Show() {
      Show(null, null);
    }

    void Close() {
      // Runs on every way out, whether the player skips, the API fails or the thank-you popup
      // ends.
      WorldInitializer.instance.GateOpen(SingletonGameobject<LocalInfo>.instance.User.activeWorld);
      SharedData.instance.isOpenNextStage = true;

      SceneManager.instance.HideLayer(null);
    }

    void Review() {
      ClientEvents.SaveMoneyDataBeforeAction();
      ApiRequest.MarketReview().Call((Result result) => {
        Application.OpenURL(AndroidMarketURL);

        StartCoroutine(ShowResultPopup());

        ClientEvents.SendGrowthyGetMoneyData(GoodsType.COIN, GrowthyCode.MONEY_CODE.G_REVIER_REWARD, "REVIEW");

      },
      (ApiErrorType apiErrorType) => {
        Close();
      });
    }

    IEnumerator ShowResultPopup() {

      // Waits two seconds after the store page is opened before the popup appears.
      yield return new WaitForSeconds(2f);

      // The back button stays disabled until the popup's callback re-enables it, just before
      // Close.
      SceneManager.instance.SetBackButtonDisable();

      SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL,
                                                                    ScriptLocalization.Get("Text.MarketReview.Thanks"), UIWidget.Pivot.Left, () => {

                                                                      SceneManager.instance.SetBackButtonEnable();

                                                                      Close();
                                                                    });
    }

  }
}
