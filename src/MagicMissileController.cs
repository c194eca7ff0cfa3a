/*
 * A missile item launches volleys of missiles at pairs of matching blocks. Fire picks three or
 * four random removable pairs, calls Kill on both blocks of each pair, queues every chosen block
 * and starts the button cooldown. Update fires one pooled missile at the next queued block every
 * 0.1 s while time runs. Separately, it spawns inactive missile objects at one per 0.1 s until six
 * are pooled. MagicMissile reads NoRemainMissile to decide whether to re-enable touch, and
 * IsOnFireMissile reports whether a volley is still in flight. Update does nothing until
 * Initialize has run.
 */
using System.Collections.Generic;
using Zenletia.Extensions;
using Zenletia.Game;
using Zenletia.Model;
using UnityEngine;

public class MagicMissileController : SingletonGameobject<MagicMissileController> {
  GameManager gameManager;
  GameLogic logicManager;
  TimeManager timeManager;
  
  IngameItemButton buttonMissile;
  
  // missle reference
  GameObject missleEffectObject;
  GameObject missleEffectDimObject;
  GameObject missilePrefab;
  
  // missle data
  bool initialized;
  const float COOLDOWN_TIME = 2.5f;
  float lastShootTime;
  int totalCountShoot;      // 총 몇 번 missile을 발사했는지 확인하기 위한 변수.
  MagicMissile lastMissile; // crash 방지를 위한 코드
  
  float shootDelay = 0.1f;
  Queue<Block> targetBlockQueue = new Queue<Block>();
  
  bool spawnEnabled;        // missile을 미리 prespan해놓을지 결정
  float prespawnDelay = 0.1f;
  int missilePrespawn = 6;
  float prespawnedTime;
  Queue<GameObject> missilePool = new Queue<GameObject>();
  
  public void Initialize(IngameItemButton buttonMissile) {
    gameManager = SingletonGameobject<BoardController>.instance.GameManager;
    logicManager = SingletonGameobject<BoardController>.instance.LogicManager;
    timeManager = SingletonGameobject<BoardController>.instance.TimeManager;
    
    this.buttonMissile = buttonMissile;
    missilePrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "MagicMissile", true);
    missleEffectObject = buttonMissile.transform.Find("missileEffect").gameObject;
    missleEffectDimObject = missleEffectObject.transform.Find("shoot").gameObject;

    missleEffectDimObject.SetActive(false);
    spawnEnabled = true;
    // The first pooled missile is created 0.1 s after Initialize.
    prespawnedTime = Time.time + prespawnDelay;
    initialized = true;
  }
  
  public bool Fire() {
    // 타임 중지 등의 상황에서는 미사일 발사하지 않는다.
    if (!timeManager.IsPlay() && !timeManager.IsFreezed() && !timeManager.IsPlusTime()) {
      return false;
    }
    
    // 사용이 가능한 지 확인하고, 사용 시 쿨다운 모드에 진입 시킨다.
    if (buttonMissile.IsCooling) return false;
    
    ShowDimEffect();            // 버튼 효과
    
    gameManager.ClearSelectedBlockStack();     // 게임 매니저에 저장되어 있던 블록 정보 초기화
    
    // NGUITools.RandomRange includes both ends, so this yields 3 or 4 pair attempts.
    int countPair = NGUITools.RandomRange(3, 4);
    List<Block> pair = new List<Block>();
    bool runAway = false;
    
    // 설정된 수만큼 짝 정보를 생성, 쌍을 이루는 블록 2개를 가져온다.
    for (int i = 0; i < countPair; i++) {
      List<Block> temp = logicManager.GetRandomBlockPairToDestroy();
      // Failed attempts are skipped rather than retried, so a volley may hold fewer pairs than
      // were drawn.
      if (temp == null || temp.Count != 2) continue;
      
      // NPC가 탈출하는 경우 다른 쌍을 삭제하게 만든다.
      if (logicManager.IsRunAwayNpcBlock(temp[0].shape)) {
        // Only temp[0]'s shape is checked. At most one run-away NPC pair is taken per volley, and
        // later ones are skipped.
        if (runAway) continue;
        runAway = true;
      }
      // Each block is given its partner. Only the first argument differs between the two calls.
      temp[0].Kill(false, temp[1]);       // NOTE : Kill 함수를 최초 발동시키는 것.
      temp[1].Kill(true, temp[0]);
      pair.AddRange(temp);
    }
    
    // When no pair is found there is no cooldown, but the dim effect and the selection clear have
    // already happened.
    if (pair.Count <= 0) {
      return false;
    }
    
    // Blocks are queued in pair order, so consecutive missiles hit the two blocks of the same
    // pair.
    pair.ForEach(b => targetBlockQueue.Enqueue(b));
    
    buttonMissile.StartCooling(COOLDOWN_TIME);
    
    return true;
  }
  
  public bool NoRemainMissile {
    get {
      return targetBlockQueue.Count <= 0;
    }
  }
  
  private void FireMissileToBlock() {
    // The counter increases even when the shot is cancelled below.
    totalCountShoot++;
    
    // Missile 보유 목록에 missile이 없으면 취소
    if (missilePool.Count <= 0) {
      return;
    }
    
    // 삭제할 짝 블록 대기열에 수가 없으면, 발사 취소
    if (targetBlockQueue.Count <= 0) {
      return;
    }
    
    GameObject missileObject = missilePool.Dequeue();
    Block aBlock = targetBlockQueue.Dequeue();
    
    MagicMissile missile = missileObject.GetComponent<MagicMissile>();
    // The second argument is true when this dequeue emptied the queue, which marks the volley's
    // final missile.
    missile.Fire(aBlock, targetBlockQueue.Count <= 0);
    
    if (this.NoRemainMissile) {
      lastMissile = missile;
    }
    
    gameManager.ReleaseHint();
  }
  
  public bool IsOnFireMissile() {
    if (this.NoRemainMissile) {
      // Unity's object bool check gives false once the last missile has destroyed itself.
      return lastMissile ? lastMissile.isShot : false;
    }
    return true;
  }
  
  private void ShowDimEffect() {
    // Cancelling the pending hide means a quick second press still shows the effect for the full
    // 1.2 s.
    if (IsInvoking("HideDimEffect")) {
      CancelInvoke("HideDimEffect");
    }
    
    // Switching the object off and on forces a fresh activation even while it is already visible.
    missleEffectDimObject.SetActive(false);
    missleEffectDimObject.SetActive(true);
    Invoke("HideDimEffect", 1.2f);
  }
  
  private void HideDimEffect() {
    if (IsInvoking("HideDimEffect")) {
      CancelInvoke("HideDimEffect");
    }
    
    missleEffectDimObject.SetActive(false);
  }
  
  private void Update() {
    if (!initialized)
      return;
      
    if (timeManager.IsPlay() || timeManager.IsFreezed() || timeManager.IsPlusTime()) {
      // lastShootTime holds the earliest time the next shot is allowed.
      if (targetBlockQueue.Count > 0 && Time.time >= lastShootTime) {
        lastShootTime = Time.time + shootDelay;
        FireMissileToBlock();
      }
    }
    // The pool refills whatever the time state, but only while spawnEnabled is set.
    if (spawnEnabled && missilePool.Count < missilePrespawn && Time.time >= prespawnedTime) {
      prespawnedTime = Time.time + prespawnDelay;
      
      GameObject missile = NGUITools.AddChild(missleEffectObject, missilePrefab);
      missile.SetActive(false);
      missilePool.Enqueue(missile);
    }
  }
}
