/*
 * Shows a special gift marker on a world-map stage gate. Awake finds the gate sprite (under
 * Roof/Normal or Roof/Collabo in quest worlds, plain Roof elsewhere) and the effect and icon
 * children. Init then sets the gift icon and its draw depth, and the gate sprite for the stage's
 * open state.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
  public class StageSpecialGiftItem : MonoBehaviour
  {
    private UISprite gateSprite;
    private GameObject effect;
    private UISprite specialGiftIcon;

    private StageSpecialGift stageSpecialGift;
    private int worldNum;

    private void Awake()
    {
      SetRefObject();
    }

    private void SetRefObject()
    {
      string worldMapTypeDir = string.Empty;
      // Outside quest worlds the path is just Roof; in quest worlds Collabo overrides Normal.
      if (ZenleTiaUtils.IsQuestWorld())
      {
        worldMapTypeDir = "/Normal";
        if(ZenleTiaUtils.IsQuestWorldMapTypeCollabo())
        {
          worldMapTypeDir = "/Collabo";
        }
      }
      gateSprite = transform.Find("Roof" + worldMapTypeDir).GetComponent<UISprite>();
      effect = transform.Find("Item/Effect").gameObject;
      specialGiftIcon = transform.Find("Item/Icon").GetComponent<UISprite>();
    }

    public void Init(StageSpecialGift stageSpecialGift, STAGE_OPEN_TYPE stageOpenType)
    {
      // Uses world number 0 when none is given.
      Init(stageSpecialGift, stageOpenType, 0);
    }

    public void Init(StageSpecialGift stageSpecialGift, STAGE_OPEN_TYPE stageOpenType, int worldNum)
    {
      this.stageSpecialGift = stageSpecialGift;
      this.worldNum = worldNum;
      ActivateSpecialGift(this.stageSpecialGift);
      UpdateGateSprite(stageOpenType);
    }

    public void UpdateGateSprite(STAGE_OPEN_TYPE stageOpenType)
    {
      switch (stageOpenType)
      {
        case STAGE_OPEN_TYPE.OPEN:
          gateSprite.spriteName = "wm_stage_icon04";
          if(ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland())
          {
            // Sea and winter-island maps use map-specific sprites, e.g. map id 2 gives
            // qm_02_stage_icon04; open types other than OPEN and CLOSED leave the sprite as it
            // was.
            gateSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon04";
          }
          break;
        case STAGE_OPEN_TYPE.CLOSED:
          gateSprite.spriteName = "wm_stage_icon03";
          if (ZenleTiaUtils.IsQuestWorldMapTypeSea() || ZenleTiaUtils.IsQuestWorldMapTypeWinterIsland())
          {
            gateSprite.spriteName = "qm_0" + ZenleTiaUtils.GetQuestWorldMapId() + "_stage_icon03";
          }
          break;
      }
    }


    public void ActivateSpecialGift(StageSpecialGift specialGift)
    {
      ItemManager.SetItemIcon(specialGiftIcon, specialGift.goodsType);
      // A gift in the user's active world draws at depth 411 and others at 256; in both cases the
      // effect sits one step below, so the icon draws above its effect.
      if (worldNum == SingletonGameobject<LocalInfo>.instance.User.activeWorld)
      {
        specialGiftIcon.depth = 411;
        effect.GetComponent<UISprite>().depth = 410;
      }
      else
      {
        specialGiftIcon.depth = 256;
        effect.GetComponent<UISprite>().depth = 255;
      }
    }
  }
}
