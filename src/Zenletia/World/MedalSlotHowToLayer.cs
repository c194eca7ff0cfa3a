/*
 * A how-to panel forced to depth 200 in Awake, placed 5 units below the origin, shown on
 * initialize and hidden by Close.
 */
namespace Zenletia.World {
  using UnityEngine;
  using Zenletia.Support;

  public class MedalSlotHowToLayer : LayerManager {

    public void Awake() {
      this.GetComponent<UIPanel>().depth = 200;
    }

    protected override Vector3 GetInitPosition() {
      return new Vector3(0f, -5f, 0f);
    }

    public override void Initialize(object[] param) {
      base.Initialize(param);

      Show(null, null);
    }

    public void Close() {
      SceneManager.instance.HideLayer(null);
    }
  }
}
