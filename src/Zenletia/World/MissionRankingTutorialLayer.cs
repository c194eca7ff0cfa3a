namespace Zenletia.World {
  using UnityEngine;
  using Zenletia.Support;

  /// <summary>
  /// The mission ranking's how-to pages, which MissionRankingLayer shows each time it opens until
  /// this layer has been closed once (the ShowedMissionRankingTutorial player preference).
  /// </summary>
  public class MissionRankingTutorialLayer : LayerManager {

    public override void Initialize(object[] param) {
      base.Initialize(param);

      Show(null, null);
    }

    void Close() {
      PlayerPrefs.SetInt(Constant.PLAYER_PREFS_SHOWED_MISSION_RANKING_TUTORIAL, 1);
      PlayerPrefs.Save();
      SceneManager.instance.HideLayer(null);
    }

  }
}
