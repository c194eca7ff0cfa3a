/*
 * A popup shown 80 units below the origin as soon as it is initialized; Ok and Close both just
 * hide the layer.
 */
namespace Zenletia.World {
  using UnityEngine;
  using Zenletia.Support;

  public class MaxHeartPopupLayer : LayerManager {

    void OnEnable() {
    }

    void OnDisable() {
    }

    protected override Vector3 GetInitPosition() {
      return new Vector3(0f, -80f, 0f);
    }

    public override void Initialize(object[] param) {
      base.Initialize(param);

      Show(null, null);
    }

    void Ok() {
      Close();
    }

    void Close() {
      SceneManager.instance.HideLayer(null);
    }

  }
}
