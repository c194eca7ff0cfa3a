/*
 * Treasure skills are rolled when reserved and applied later. ReserveTreasureSkill rolls a percent
 * chance for BLINKING and QUESTION skills, records each successful type once, and loads the shared
 * block effect prefab. InvokeReservedSkill walks the recorded types and, for each one, turns up to
 * two matching special blocks into normal blocks with the effect attached. A successful
 * reservation must happen before invocation, because it is what loads the effect. The list is
 * never cleared in this class, so each invocation applies every recorded skill again.
 */
using System;
using System.Collections.Generic;
using Zenletia.Extensions;
using Zenletia.Game;
using Zenletia.Model;
using UnityEngine;

/// <summary>
/// 인게임에서 특별 이벤트를 발생시키는 스킬을 관리한다.
/// </summary>
public class IngameSkillController : SingletonGameobject<IngameSkillController> {
  
  // skill reference
  private GameObject treasureSkillBlockEffect;
  
  // skill data
  private List<TreasureSkillType> reservedTreasureSkill = new List<Zenletia.Model.TreasureSkillType>();
  
  /// <summary>
  /// 보물 스킬을 기록한다.
  /// </summary>
  public void ReserveTreasureSkill(TreasureEffect skill) {
    if (skill == null) return;
    // Skill types other than BLINKING and QUESTION are ignored without a roll.
    switch (skill.skillType) {
      case TreasureSkillType.BLINKING:
      case TreasureSkillType.QUESTION: // NOTE : 보물 스킬은 1회만 발동한다 (지뢰랑 동시에 못 터지게)
        // skill.val is read as a percent chance. For example, 30 succeeds when the roll lands
        // between 0 and 30.
        if (OK((float)skill.val)) {
          AddTreasureSkill(skill.skillType);
          LoadTreasureSkillBlockEffect();
        }
        break;
    }
  }
  
  private void AddTreasureSkill(TreasureSkillType type) {
    // Each type is stored at most once, so reserving the same skill twice still applies it once
    // per invocation.
    if (!reservedTreasureSkill.Contains(type)) reservedTreasureSkill.Add(type);
  }
  
  private void LoadTreasureSkillBlockEffect() {
    // Unity's GameObject bool check loads the prefab only on the first success, or again after it
    // has been destroyed.
    if (!treasureSkillBlockEffect) {
      treasureSkillBlockEffect = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "TreasureSkillBlockEffect", true);
    }
  }
  
  private bool OK(float percent) {
    // The float Range includes 100, so a value of 100 or more always succeeds.
    return UnityEngine.Random.Range(0.0f, 100.0f) <= percent;
  }
  
  public void InvokeReservedSkill() {
    InvokeTreasureSkill();
  }
  
  private void InvokeTreasureSkill() {
    this.reservedTreasureSkill.ForEach((s) => {
      switch (s) {
        case TreasureSkillType.QUESTION:
          MakeQuestionNormal(2);
          break;
        
        case TreasureSkillType.BLINKING:
          MakeBlinkBlockNormal(2);
          break;
      }
    });
  }
  
  private void MakeQuestionNormal(int count) {
    GameLogic logic = SingletonGameobject<BoardController>.instance.LogicManager;
    GridItem grid = SingletonGameobject<BoardController>.instance.GridManager;
    
    for (int i = 0; i < count; i++) {
      Block block = null;
      // A null position means no matching block is left, so fewer than count blocks may change.
      GameLogic.Position pos = logic.GetRandomBlockPosition(logic.IsQuestionBlock);
      if (pos != null) {
        block = grid.GetBlockByPosition(pos.x, pos.y, pos.z);
      }
      
      if (block != null) {
        SingletonGameobject<BoardController>.instance.GameManager.ClearSelectedBlockStack();

        // Question blocks are hidden before the change, while blink blocks are cleared and then
        // have their blink state reset.
        block.HideBlock();
        logic.ChangeBlock(block, GameLogic.Blocks.NORMAL);
        // The effect is parented to the converted block and destroys itself after 1.5 seconds.
        GameObject go = NGUITools.AddChild(block.gameObject, treasureSkillBlockEffect);
        go.SetActive(true);
        go.SetDestroyTimer(1.5f);
      }
    }
  }
  
  private void MakeBlinkBlockNormal(int count) {
    GameLogic logic = SingletonGameobject<BoardController>.instance.LogicManager;
    GridItem grid = SingletonGameobject<BoardController>.instance.GridManager;
    
    for (int i = 0; i < count; i++) {
      Block block = null;
      GameLogic.Position pos = logic.GetRandomBlockPosition(logic.IsBlinkBlock);
      
      if (pos != null) {
        block = grid.GetBlockByPosition(pos.x, pos.y, pos.z);
      }
      
      if (block != null) {
        SingletonGameobject<BoardController>.instance.GameManager.ClearSelectedBlockStack();

        block.ClearBlock();
        logic.ChangeBlock(block, GameLogic.Blocks.NORMAL);
        SingletonGameobject<BoardController>.instance.GameManager.ResetBlinkBlock(true);
        GameObject go = NGUITools.AddChild(block.gameObject, treasureSkillBlockEffect);
        go.SetActive(true);
        go.SetDestroyTimer(1.5f);
      }
    }
  }
}
