/*
 * Shows the stage information popup for the selected stage. Initialize reads the stage number from
 * SharedData and sends a stage request; the success callback copies event flags, sale data and the
 * play map into SharedData and MapData, and only then does Show fill the panel. Show picks the
 * grand prix view or the regular view. The regular view chooses special, magic tower, normal or
 * boss styling, works out clear conditions, mission block counts, quest timers and friend
 * rankings, and builds the minimap. The swap button toggles between friend rows and the player's
 * own row by changing which method its message calls, and Close either returns to the last world
 * layer or leaves the Ingame scene for the current mode's scene.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Game;
using Hashtable = System.Collections.Hashtable;
using Random = UnityEngine.Random;
using EventType = Zenletia.Model.EventType;
using Zenletia.Model;
using Zenletia.Quest;
using Zenletia.Support;
using Zenletia.GrandPrix;
using UnityEngine.SceneManagement;

namespace Zenletia.World
{
  /// <summary>
  /// Public fields are never assigned in this class, so they must be set on the object before use;
  /// the private objects and labels are looked up by path in GetRefObject.
  /// </summary>
  public class StageInfoLayer : LayerManager
  {

    /// <summary>
    /// ShowStageInfo assigns only NORMAL or SPECIAL, and only the SPECIAL value changes later
    /// behaviour; magic tower stages are stored as NORMAL.
    /// </summary>
    private enum StageType
    {
      NORMAL = 0,
      QUEST = 1,
      SPECIAL = 2,
      BONUS = 3,
    }

    private UIPanel rootPanel = null;
    /// <summary>
    /// Raw stage number from SharedData. Displayed numbers subtract a mode offset (magic tower,
    /// quest or grand prix), while the minimap, boss stage and special gift lookups use the raw
    /// value.
    /// </summary>
    private int currentStage = 0;
    private bool isRepositionMap = false;

    public UITexture minimapTexture = null;
    public UISprite normalRoof = null;
    public UISprite specialStageRoof = null;
    private GameObject bossStageRoof = null;
    public UILabel stageNum = null;
    /// <summary>
    /// One object per clear grade; the first clearGrade entries are switched on, so the array needs
    /// at least as many entries as the highest grade the server returns.
    /// </summary>
    public GameObject[] star = null;
    public UILabel targetTime = null;
    public UIGrid conditionList = null;
    public UILabel conditionGoalDesc = null;
    public GameObject conditionMode = null;
    public GameObject conditionSpecial = null;

    public GameObject bottomRanking = null;
    public GameObject bottomQuest = null;
    public GameObject bottomGrandPrix = null;

    public GameObject worldBestExist = null;
    public GameObject worldBestNotExist = null;
    public UserProfileUI worldBestProfileUi = null;
    public GameObject worldBestNotFriendDefaultPic = null;
    public UILabel worldBestDisplayName = null;
    public UILabel worldBestScore = null;

    public GameObject rankingExist = null;
    public GameObject rankingNotExist = null;
    /// <summary>
    /// Ranking rows: indices 0 to 2 hold the top friends, and index 3 holds the player's own row,
    /// which becomes visible only through ShowMyRank.
    /// </summary>
    public GameObject[] ranks = null;
    public GameObject swap = null;
    public UILabel swapText = null;
    public UIButtonMessage swapButtonMessage = null;
    /// <summary>
    /// Hidden while the ranking rows slide and switched back on when the tween finishes.
    /// </summary>
    public GameObject[] bars = null;
    /// <summary>
    /// Placeholder backgrounds for the first three rows when there are fewer than three friend
    /// rankings.
    /// </summary>
    public GameObject[] backGroundBg = null;
    public TweenPosition rankingsTweenPosition = null;

    public GameObject treasureEvent = null;

    /// <summary>
    /// Server result for this stage; it stays null until the request succeeds, and the ranking and
    /// profile handlers read it.
    /// </summary>
    private StageStatus stageInfo = null;
    private Dictionary<string, List<Product>> productsMap = null;
    private List<Product> products = null;

    private GameObject miniMap = null;
    private GameObject bossStage = null;
    private GameObject stageGO = null;

    private GameObject grandPrixStageGO = null;
    private UILabel grandPrixStageNum = null;
    private UILabel grandPrixMyRecord = null;
    private GameObject grandPrixMyRecordUnknown = null;
    private UISprite grandPrixRoofDeco = null;
    private GrandPrixRanking grandPrixMyRanking = null;

    // 初期化が済んでいるかどうか
    private bool initComplete = false;
    // マイランキングがセットされているかどうか
    private bool isInitMyRank = false;

    // 最終ワールド画面から呼ばれたかどうか
    private bool isCalledLastWorldLayer = false;
    // クリアしたステージ
    private Dictionary<int, int> stageClearedDic = null;
    // 最高ランク
    private int maxGrade = 0;

    // ステージのタイプ
    private StageType stageStatus;
    private StageSpecialGift specialGift = null;
    /// <summary>
    /// Supplies the stage detail type and the phase grids used for mission block counting.
    /// </summary>
    private PlayMap playMap = null;

    private Color myRankColor = new Color(1f, 1f, 1f);
    private Color myRankBorderColor = new Color(192f / 255f, 72f / 255f, 0f / 255f);
    private Color defaultColor = new Color(121f / 255f, 79f / 255f, 28f / 255f);

    /// <summary>
    /// The suffix is chosen by row index and appended to the rank value, so rank 2 in row 1 reads
    /// "2nd".
    /// </summary>
    private string[] rankPostFix = new string[4]
    {
      "st",
      "nd",
      "rd",
      "th"
    };

    public UISprite _magictowerRoof = null;
    public GameObject _magictowerBg = null;
    public GameObject _magictowerBg_Normal = null;
    public GameObject _magictowerBg_AllClear = null;
    public UILabel _magictowerRemainTime = null;
    public UILabel _magictowerballoonLabel = null;

    public override void Initialize(object[] param)
    {
      base.Initialize(param);

      // Only a three-element array sets the return-to-last-world fields. Any other length leaves
      // isCalledLastWorldLayer false, so Close hides the layer the normal way.
      if (param != null && param.Length == 3)
      {
        this.isCalledLastWorldLayer = (bool)param[0];
        this.stageClearedDic = (Dictionary<int, int>)param[1];
        this.maxGrade = (int)param[2];
      }

      // Skips the request when content has already been shown; initComplete becomes true only at
      // the end of ShowStageInfo or ShowGrandPrixStageInfo.
      if (!initComplete)
      {
        this.currentStage = SharedData.instance.stage;

        GetStageInfo();
      }
    }

    private bool _isMagicTowerMode = false;
    private long _magicTowerRemainSeconds = 0; 

    /// <summary>
    /// Restarts the countdown from the latest remaining seconds. The coroutine is stopped by name
    /// first so only one timer runs; StopCoroutine with a string stops only coroutines that were
    /// started with the same string.
    /// </summary>
    public void UpdateMagicTowerRemainTime()
    {
      _magicTowerRemainSeconds = SharedData.instance.magicTower.remainSeconds;
      StopCoroutine("UpdateMagicTowerTimer");
      StartCoroutine("UpdateMagicTowerTimer");
    }

    private IEnumerator UpdateMagicTowerTimer()
    {
      StringBuilder _builder = new StringBuilder();

      // Each pass shows the current value, waits one second, then subtracts one. A start of 2
      // displays 2, 1 and 0 seconds, and the loop exits after the tick that reaches -1.
      while (_magicTowerRemainSeconds > -1)
      {
        TimeSpan span = new TimeSpan(0, 0, (int)_magicTowerRemainSeconds);
        // The builder is emptied on every tick so the new text does not append to the previous
        // one.
        _builder.Remove(0, _builder.Length);
        // Spans of up to 23 hours use the hour and minute format; longer spans use days and hours.
        // 90061 seconds is 1 day, 1 h, 1 min, 1 s, with TotalHours about 25.02, so it shows 1 day
        // 1 hour. A span of 23 h 30 min has TotalHours 23.5 and shows 0 days 23 hours.
        if (span.TotalHours <= 23)
        {
          string formatString = ScriptLocalization.Get("Text.QuestWorld.LeftTime2");
          _magictowerRemainTime.text = _builder.AppendFormat(formatString, span.Hours, span.Minutes).ToString();
        }
        else
        {
          string formatString = ScriptLocalization.Get("Text.QuestWorld.LeftTime1");
          _magictowerRemainTime.text = _builder.AppendFormat(formatString, span.Days, span.Hours).ToString();
        }
        _magicTowerRemainSeconds--;
        yield return new UnityEngine.WaitForSeconds(1.0f);
      }
    }

    protected override void GetRefObject()
    {
      // Every path must exist under this object. Transform.Find returns null for a missing child,
      // and the .gameObject or GetComponent call that follows would then throw.
      Transform myTransform = this.transform;

      rootPanel = GetComponent<UIPanel>();
      bossStageRoof = myTransform.Find("Top/Stage/Frame/Top/BossStageRoof").gameObject;
      this.miniMap = myTransform.Find("Top/Map").gameObject;
      this.bossStage = myTransform.Find("Top/Stage/BossStage").gameObject;
      this.stageGO = myTransform.Find("Top/Stage").gameObject;
      this.grandPrixStageGO = myTransform.Find("Top/GrandPrixStage").gameObject;
      this.grandPrixStageNum = myTransform.Find("Top/GrandPrixStage/Frame/Top/Stage").GetComponent<UILabel>();
      this.grandPrixMyRecord = myTransform.Find("Top/GrandPrixStage/Time/Text").GetComponent<UILabel>();
      this.grandPrixMyRecordUnknown = myTransform.Find("Top/GrandPrixStage/Time/Unknown").gameObject;
      this.grandPrixRoofDeco = myTransform.Find("Top/GrandPrixStage/Frame/Top/Roof/Image").GetComponent<UISprite>();

    }

    protected override void SetActiveStatus()
    {
      // Every optional section starts hidden; the two Show paths switch on only what applies to
      // the current mode and stage.
      this.bossStageRoof.SetActive(false);
      this.miniMap.SetActive(false);
      this.bottomRanking.SetActive(false);
      this.bottomQuest.SetActive(false);
      this.bottomGrandPrix.SetActive(false);
      this.bossStage.SetActive(false);
      this.stageGO.SetActive(false);
      this.grandPrixStageGO.SetActive(false);
    }

    protected override Vector3 GetInitPosition()
    {
      // Fixed start position for the layer, at a local y of 445.
      return new Vector3(0.0f, 445.0f, 0.0f);
    }

    /// <summary>
    /// Called from the stage request's success callback after stageInfo, playMap,
    /// grandPrixMyRanking and MapData are filled, since both display paths read them.
    /// </summary>
    private void Show()
    {
      // 対象が、グランプリでない場合
      if (!ZenleTiaUtils.IsGrandPrix())
      {
        // ステージ情報表示
        this.ShowStageInfo();
      }
      // 対象が、グランプリの場合
      else
      {
        // グランプリ用ステージ表示
        this.ShowGrandPrixStageInfo();
      }

      // Paired with RemoveMiniMiniLayer in Close.
      SceneManager.instance.AttachMiniMiniLayer();

      // Asks for no slide direction and a zero duration for the show transition.
      Hashtable hash = new Hashtable
      {
        {
          "direction",
          LayerManager.Direction.NONE
        },
        {
          "duration",
          0.0f
        }
      };
      this.Show(null, hash);
    }

    private void GetStageInfo()
    {
      // Pending usedItems and rankingMissions strings from PlayerPrefs are sent with this request.
      // They are cleared only in the success callback, so after a failed request they remain for
      // the next one. userMiniCount falls back to 0 when the list is null.
      Hashtable hash = new Hashtable
      {
        {
          "stageNum",
          currentStage
        },
        {
          "unattendedItemsStr",
          PlayerPrefs.GetString("usedItems")
        },
        {
          "rankingMissionsStr",
          PlayerPrefs.GetString("rankingMissions")
        },
        {
          "petHash",
          PetInspector.instance.petHash
        },
        {
          "costumeHash",
          CostumeInspector.instance.costumeHash
        },
        {
          "userMiniCount",
          SharedData.instance.userMiniList != null ? SharedData.instance.userMiniList.Count : 0
        }
      };

      ApiRequest.Stage(hash).Call((result) =>
      {
        // Keeps the fields this layer reads and publishes the event flags, sales, free-pass timers
        // and bonus data to SharedData.
        this.stageInfo = result.stageStatus;
        this.grandPrixMyRanking = result.grandPrixMyRanking;
        SharedData.instance.outplayProducts = result.productsMap;
        SharedData.instance.isBlinkingSpeedEvent = result.isBlinkingSpeedEvent;
        SharedData.instance.isBlinkingSpeedFreeEvent = result.isBlinkingSpeedFreeEvent;
        SharedData.instance.SetBlinkingItemTimer();
        SharedData.instance.isFirstTryCurrentBossStage = result.bossFirstClear;
        SharedData.instance.plus3SecEvent = result.plus3SecEvent;
        SharedData.instance.petSale = result.petSale;
        SharedData.instance.costumeSale = result.costumeSale;
        SharedData.instance.autoHintEvent = result.autoHintEvent;
        SharedData.instance.plus3SecItem30MinFreePass = result.plus3SecItem30MinFreePass;
        SharedData.instance.autoHintItem30MinFreePass = result.autoHintItem30MinFreePass;
        SharedData.instance.SetTimer30MinFreePass();
        SharedData.instance.bonusStage = result.bonusStage;
        // The event is set on the bonusStage object stored on the line before, so this must come
        // after that assignment and needs a non-null result.bonusStage.
        SharedData.instance.bonusStage.bonusStageEvent = result.bonusStageEvent;
        SharedData.instance.firstClearRewardHeartEnable = result.firstClearRewardHeartEnable;

        playMap = result.playMap;
        // MapData must be filled before Show, because ShowStageInfo reads GetTime, GetCondition
        // and IsExpandMap from it.
        MapData.instance.SetMapData(result.playMap);

        // Clearing after success means the pending strings are sent only once.
        PlayerPrefs.SetString("usedItems", string.Empty);
        PlayerPrefs.SetString("rankingMissions", string.Empty);
        PlayerPrefs.Save();

        Show();
        return;
      }, (apiErrorType) =>
      {
        // On any API error the layer closes through the same return path as the close button.
        this.Close();
        return;
      });
    }

    private void ShowStageInfo()
    {
      stageGO.SetActive(true);
      this.treasureEvent.SetActive(false);
      // The badge appears only for the three treasure event types. Gold and silver get their own
      // icons, and TREASURE_BOX_EXPOSE uses the remaining sprite.
      if (SharedData.instance.treasureEvent != null &&
        (SharedData.instance.treasureEvent.eventType == EventType.TREASURE_BOX_EXPOSE ||
        SharedData.instance.treasureEvent.eventType == EventType.TREASURE_BOX_GOLD ||
        SharedData.instance.treasureEvent.eventType == EventType.TREASURE_BOX_SILVER ))
      {
        
        this.treasureEvent.SetActive(true);
        if (SharedData.instance.treasureEvent.eventType == EventType.TREASURE_BOX_GOLD )
        {
          this.treasureEvent.transform.Find("RateUp/Icon").GetComponent<UISprite>().spriteName = "treasure_rateup_1";
        }
        else if(SharedData.instance.treasureEvent.eventType == EventType.TREASURE_BOX_SILVER)
        {
          this.treasureEvent.transform.Find("RateUp/Icon").GetComponent<UISprite>().spriteName = "treasure_rateup_2";
        }
        else
        {
          this.treasureEvent.transform.Find("RateUp/Icon").GetComponent<UISprite>().spriteName = "sblock19";
        }
      }

      // ステージが、ステージ限定アイテムが手に入る場合
      if (SharedData.instance.stageSpecialGiftDic != null &&
          SharedData.instance.stageSpecialGiftDic.ContainsKey(this.currentStage))
      {
        // A special gift takes priority over magic tower styling. SPECIAL later drives the reward
        // display, and specialGift is read from the same dictionary key.
        this.specialStageRoof.gameObject.SetActive(true);

        this.stageStatus = StageType.SPECIAL;
        SharedData.instance.stageSpecialGiftDic.TryGetValue(this.currentStage, out this.specialGift);
      }

      else if (ZenleTiaUtils.IsMagicTower() || ZenleTiaUtils.IsMagicTowerIngame())
      {
        // Magic tower stages get their own roof and background and start the countdown. For the
        // condition section they count as NORMAL.
        this._magictowerRoof.gameObject.SetActive(true);

        this._magictowerBg.gameObject.SetActive(true);

        // 全面開放後はデフォの背景に変更
        if (SharedData.instance.magicTowerAllClear)
        {
          _magictowerBg_Normal.SetActive(false);
          _magictowerBg_AllClear.SetActive(true);
        }
        else
        {
          _magictowerBg_Normal.SetActive(true);
          _magictowerBg_AllClear.SetActive(false);
        }

        this.stageStatus = StageType.NORMAL;
        this.UpdateMagicTowerRemainTime();
      }
      // ステージが通常の場合
      else
      {
        this.normalRoof.gameObject.SetActive(true);
        this.stageStatus = StageType.NORMAL;
      }


      if (ZenleTiaUtils.IsMagicTower() || ZenleTiaUtils.IsMagicTowerIngame())
      {
        // Magic tower numbers are shown relative to MAGICTOWER_STAGE_NUM. Quest worlds overwrite
        // this text further down with their own offset.
        this.stageNum.text = (currentStage - Constant.MAGICTOWER_STAGE_NUM).ToString();
      }
      else
      {
        this.stageNum.text = currentStage.ToString();
      }
      
      // Lights the first clearGrade stars, so grade 2 enables star[0] and star[1].
      if (this.stageInfo.clearGrade != 0)
      {
        for (var i = 0; i < this.stageInfo.clearGrade; i++)
        {
          this.star[i].SetActive(true);
        }
      }

      // Clear条件送信時間を算出
      var conditionTime = MapData.instance.GetTime();
      // GetTime is split into minutes and seconds, so 125 becomes 02:05. The minute variable is
      // reused below for the quest timer.
      var minute = conditionTime / 60;
      var second = conditionTime % 60;
      this.targetTime.text = string.Format("{0:D2}", minute) + ":" + string.Format("{0:D2}", second);

      // ステージ限定報酬獲得の場合
      if (this.stageStatus == StageType.SPECIAL)
      {
        this.conditionSpecial.SetActive(true);
        var rewardIcon = this.conditionSpecial.transform.Find("Reward/Icon").GetComponent<UISprite>();
        SharedData.instance.stageClearReward = null;
        bool isAmountOn = true;

        // アイテムじゃなかった場合
        if (GoodsType.NONE.Equals(specialGift.goodsType))
        {
          // For non-item gifts the icon is hidden and the quest world's clear rewards are
          // searched. A reward matches when its stageNum minus QUEST_STAGE_NUM equals the gift's
          // stageNum; a gift at 5 matches the reward whose stageNum is QUEST_STAGE_NUM + 5.
          rewardIcon.gameObject.SetActive(false);
          var reward = QuestWorldManager.instance.questWorld.clearRewards.Find((element) =>
          {
            return (element.stageNum - Constant.QUEST_STAGE_NUM).Equals(specialGift.stageNum);
          });

          // 報酬が見つかった場合
          if (reward != null)
          {
            // stageClearReward was reset to null above and is set only when a match exists, so a
            // stage without a matching reward leaves it null.
            SharedData.instance.stageClearReward = reward;
            // Loads the named prefab from the questworld bundle, places it next to the icon at a
            // fixed offset and scale, and turns off the amount label through isAmountOn. Only pet
            // and costume rewards call it; other types keep the amount visible.
            System.Action<string> AttachSprite = (prefabName) =>
            {
              // Amountを切る。（いずれの報酬もテキストでの表現はなくなる予定）
              isAmountOn = false;
              var prefab = AssetBundleManager.instance.LoadFrom<GameObject>("questworld", prefabName, true);
              var go = NGUITools.AddChild(rewardIcon.transform.parent.gameObject, prefab);
              go.transform.localPosition = new Vector3(0f, -45f, 0f);
              go.transform.localScale = new Vector3(100f, 100f, 1f);
              return;
            };
            switch (QuestWorldManager.instance.CheckType(reward.reward))
            {
              case QuestWorldManager.RETURN_TYPE.PET:
                // ペットならペットを表示
                AttachSprite("rescue_pet");
                break;
              case QuestWorldManager.RETURN_TYPE.COSTUME:
                // コスチュームならコスチュームを表示
                AttachSprite("rescue_costume");
                break;
            }
          }
        }
        // アイテムだった場合
        else
        {
          ItemManager.SetItemIcon(rewardIcon, specialGift.goodsType);
        }

        // The amount label shows specialGift.amount unless a pet or costume prefab replaced it.
        var rewardAmount = this.conditionSpecial.transform.Find("Reward/Amount");
        rewardAmount.gameObject.SetActive(isAmountOn);
        rewardAmount.GetComponent<UILabel>().text = specialGift.amount.ToString();
      }
      else
      {
        this.conditionSpecial.SetActive(false);
        // Boss stages are keyed by the stage number as a string, so the raw currentStage is
        // converted before the lookup.
        if (SharedData.instance.bossStages != null &&
            SharedData.instance.bossStages.ContainsKey(this.currentStage.ToString()))
        {
          this.conditionList.transform.Find("GoalDesc").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.StageCondition.BossStage");
        }
        else
        {
          this.conditionList.transform.Find("GoalDesc").GetComponent<UILabel>().text = MapData.instance.GetCondition();
        }
      }

      // With no detail type the mode section is hidden and the goal text is either the boss text
      // or the normal text. Mission block stages list each block type the player has to clear.
      if (playMap.stageDetailType == StageDetailType.NONE)
      {
        this.conditionMode.SetActive(false);

        if (SharedData.instance.bossStages != null &&
            SharedData.instance.bossStages.ContainsKey(this.currentStage.ToString()))
        {
          this.conditionGoalDesc.text = ScriptLocalization.Get("Text.StageCondition.BossStage");
        }
        else
        {
          this.conditionGoalDesc.text = ScriptLocalization.Get("Text.Stage.Info.Clear.Condition.Normal");
        }
      }
      // ブロックミッションステージ
      else if (playMap.stageDetailType == StageDetailType.MISSION_BLOCK)
      {
        this.conditionGoalDesc.text = ScriptLocalization.Get("Text.Stage.Info.Clear.Condition.Mission");

        this.conditionMode.SetActive(true);
        var missionBlock = this.conditionMode.transform.Find("MissionBlock").gameObject;
        missionBlock.SetActive(true);
        var blockItem = missionBlock.transform.Find("BlockItem").gameObject;
        blockItem.SetActive(false);

        if (playMap.phases != null && playMap.phases.Count > 0)
        {
          // MissionBlockのタイプ変更時にここも要変更
          int[] blockCountList = new int[6];
          // Counts mission block tiles across the grids of every phase. Tile values 6201 to 6206
          // fall into slots 0 to 5, so a 6203 tile adds to slot 2, which is shown as BlockMission
          // type 3. The array size has to match that range.
          for (int phase = 0; phase < playMap.phases.Count; phase++)
          {
            // detailTypeの設定
            StagePhase stagePhase = playMap.phases[phase];
            for (int i = 0; i < stagePhase.map.Length; i++)
            {
              for (int j = 0; j < stagePhase.map[i].Length; j++)
              {
                var status = stagePhase.map[i][j];
                if (6201 <= status &&
                  status <= 6206)
                {
                  blockCountList[status - 6201] += 1;
                }
              }
            }
          }
          // The hidden BlockItem template is cloned once for each type with a nonzero count; types
          // with no tiles get no entry.
          for (int i = 0; i < blockCountList.Length; i++)
          {
            if (blockCountList[i] > 0)
            {
              var newBlock = NGUITools.AddChild(missionBlock, blockItem);
              newBlock.SetActive(true);

              var icon = newBlock.transform.Find("Icon").gameObject;
              GameObject spine = ZenleTiaUtils.AttachSpine(icon, "ingame", "BlockMission");
              if (spine != null)
              {
                int type = i + 1;
                spine.GetComponent<BlockMission>().Initialize(type);

                // The spine mesh and the count panel sit on the root panel's sorting layer, one
                // and two steps higher, so the count draws over the block art and both draw over
                // the panel.
                var mr = spine.transform.Find(type + "/Enable").GetComponent<MeshRenderer>();
                mr.sortingLayerName = this.rootPanel.sortingLayerName;
                mr.sortingOrder = this.rootPanel.sortingOrder + 1;
              }

              var count = newBlock.transform.Find("Count").GetComponent<UIPanel>();
              count.sortingLayerName = this.rootPanel.sortingLayerName;
              count.sortingOrder = this.rootPanel.sortingOrder + 2;

              var text = newBlock.transform.Find("Count/Text").GetComponent<UILabel>();
              text.text = blockCountList[i].ToString();
            }
          }
          // The grid is repositioned after the clones are added so the visible entries line up.
          missionBlock.GetComponent<UIGrid>().Reposition();
        }
      }

      // Repositioned after the goal text changes so the condition rows stay laid out.
      conditionList.Reposition();

      // クエストワールドの場合
      if (ZenleTiaUtils.IsQuestWorld() || ZenleTiaUtils.IsQuestIngame())
      {
        // Quest stages are numbered relative to QUEST_STAGE_NUM, and the quest footer replaces the
        // ranking footer.
        this.stageNum.text = (currentStage - Constant.QUEST_STAGE_NUM).ToString();
        this.bottomRanking.SetActive(false);
        this.bottomQuest.SetActive(true);
        if (SharedData.instance.clearQuestWorld)
        {
          // 制限時間が無い報酬だった場合の表示

          // アタリウインクに差し替え
          this.bottomQuest.transform.Find("Boss/Char").GetComponent<UISprite>().spriteName = "lg_csc_boss";

          // コメント文を2段表示
          this.bottomQuest.transform.Find("Comment/Frame").GetComponent<UISprite>().height = 220;

          // ２段書くので文を少し上に移動
          this.bottomQuest.transform.Find("Comment/Text").transform.localPosition = new Vector3(-165f, -33f, 0f);

          // 文がちゃんと2つドット置く表示できるように高さを修正
          this.bottomQuest.transform.Find("Comment/Text").GetComponent<UILabel>().height = 190;

          // 中央表示に
          this.bottomQuest.transform.Find("Comment/Text").GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;


          // 文言差し替え
          this.bottomQuest.transform.Find("Comment/Text").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.QuestWorld.BossComment2");

          // 制限時間は描画しない
          this.bottomQuest.transform.Find("Time").gameObject.SetActive(false);
        }
        else
        {
          // With 90000 seconds left, day is 1 and hour is 1, shown in the day and hour format.
          // Under a day, 7260 seconds gives hour 2 and minute 1, shown in the hour and minute
          // format.
          int day = SharedData.instance.questWorldRemainSeconds / 86400;
          int hour;
          if (day > 0)
          {
            hour = (SharedData.instance.questWorldRemainSeconds % 86400) / 3600;
            this.bottomQuest.transform.Find("Time/Text").GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), day, hour);
          }
          else
          {
            hour = SharedData.instance.questWorldRemainSeconds / 3600;
            minute = (SharedData.instance.questWorldRemainSeconds % 3600) / 60;
            this.bottomQuest.transform.Find("Time/Text").GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), hour, minute);
          }

          // 解放ギフトの場合
          if (QuestWorldManager.instance.questWorld.rewardType == 6)
          {
            this.bottomQuest.transform.Find("Comment/Text").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.QuestWorld.BossComment3");
          }
          else
          {
            this.bottomQuest.transform.Find("Comment/Text").GetComponent<UILabel>().text = ScriptLocalization.Get("Text.QuestWorld.BossComment1");
          }
        }
      }
      else
      {
        this.bottomQuest.SetActive(false);

        // マジックタワーでなければフレンドランクを表示
        if (!ZenleTiaUtils.IsMagicTower() && !ZenleTiaUtils.IsMagicTowerIngame())
        {
          // The friend ranking footer stays hidden in magic tower, but the world best and ranking
          // rows below are still filled.
          this.bottomRanking.SetActive(true);
        }

        if (this.stageInfo.bestRanking != null)
        {
          worldBestExist.SetActive(true);
          worldBestNotExist.SetActive(false);

          worldBestProfileUi.Refresh(stageInfo.bestRanking.gameFriend);
          worldBestDisplayName.text = stageInfo.bestRanking.gameFriend.GetDisplayName(false, false);
          // The n0 format adds group separators and no decimals, for example 1,234,567 in an
          // English culture.
          worldBestScore.text = stageInfo.bestRanking.score.ToString("n0");
        }
        else
        {
          worldBestExist.SetActive(false);
          worldBestNotExist.SetActive(true);
        }

        if (stageInfo.friendRankings != null &&
            stageInfo.friendRankings.Count > 0)
        {
          rankingExist.SetActive(true);
          rankingNotExist.SetActive(false);

          // 前回プレイしたときのスコアがある場合はマイランクを表示
          if (stageInfo.friendRankings.Count == 4)
          {
            // Exactly four entries means the fourth belongs to the player, so only then is the
            // swap button offered.
            swap.SetActive(true);
          }

          // ４つ目は表示しない
          int maxRank = stageInfo.friendRankings.Count > 3 ? 3 : stageInfo.friendRankings.Count;
          // maxRank is capped at three. With two friends, rows 0 and 1 are filled and
          // backGroundBg[2] is shown for the empty slot.
          for (int i = 0; i < maxRank; i++)
          {
            ranks[i].SetActive(true);
            attachRankingInfo(ranks[i], stageInfo.friendRankings[i], stageInfo.friendRankings[i].rank + rankPostFix[i]);
          }

          // マイランクを４つ目にセット
          if (stageInfo.friendRankings.Count == 4)
          {
            // Row 3 is filled here but not activated; ShowMyRank activates it.
            attachRankingInfo(ranks[3], stageInfo.friendRankings[3], stageInfo.friendRankings[3].rank + rankPostFix[3]);
          }

          // 表示していない順位の背景を描画
          for (int i = maxRank; i < 3; i++)
          {
            backGroundBg[i].SetActive(true);
          }
        }
        else
        {
          rankingExist.SetActive(false);
          rankingNotExist.SetActive(true);
        }
      }

      // A boss stage overrides whichever roof was turned on earlier and replaces the minimap with
      // the boss panel.
      if (SharedData.instance.bossStages != null &&
          SharedData.instance.bossStages.ContainsKey(this.currentStage.ToString()))
      {
        this.normalRoof.gameObject.SetActive(false);
        this.specialStageRoof.gameObject.SetActive(false);
        this._magictowerRoof.gameObject.SetActive(false);

        this._magictowerBg.gameObject.SetActive(false);

        this.bossStageRoof.SetActive(true);
        this.miniMap.SetActive(false);
        this.bossStage.SetActive(true);
      }
      else
      {
        this.bossStageRoof.SetActive(false);
        this.miniMap.SetActive(true);
        this.bossStage.SetActive(false);

        // The minimap is built only for non-boss stages.
        this.CreateMiniMap();
      }

      // Marks the content as shown, which stops later Initialize calls from requesting again.
      this.initComplete = true;
    }


    private void ShowGrandPrixStageInfo()
    {
      this.grandPrixStageGO.SetActive(true);
      this.bottomGrandPrix.SetActive(true);
      this.miniMap.SetActive(true);

      // Started without a name, so Close's StopCoroutine by name does not stop it. It runs until
      // the object is deactivated or destroyed.
      this.StartCoroutine(this.StartGrandPrixRoofDecoAnim());

      // Grand prix stages are numbered relative to GRAND_PRIX_STAGE_NUM.
      this.grandPrixStageNum.text = (this.currentStage - Constant.GRAND_PRIX_STAGE_NUM).ToString();
      // A record greater than zero counts as existing. Otherwise the unknown marker is shown in
      // place of the time.
      if (this.grandPrixMyRanking != null && this.grandPrixMyRanking.record > 0)
      {
        this.grandPrixMyRecordUnknown.SetActive(false);
        this.grandPrixMyRecord.gameObject.SetActive(true);
        this.grandPrixMyRecord.text = this.grandPrixMyRanking.recordString;
      }
      else
      {
        this.grandPrixMyRecordUnknown.SetActive(true);
        this.grandPrixMyRecord.gameObject.SetActive(false);
      }

      this.CreateMiniMap();

      this.initComplete = true;
    }

    // Rootの部分アニメーションをバラす
    private IEnumerator StartGrandPrixRoofDecoAnim()
    {
      // Frames 1 to 5 are each followed by a 0.1 second wait. After frame 6 the index wraps to 1
      // (6 % 6 + 1), so that frame is held for 1 second before the cycle repeats.
      int index = 1;

      while (true)
      {
        this.grandPrixRoofDeco.spriteName = string.Format("Stage_title_ani{0}", index);
        index = (index % 6) + 1;

        // 1周目は短間隔で反復
        if (index > 1)
        {
          yield return new WaitForSeconds(0.1f);
        }
        // 1周したら間隔を長めにあける
        else
        {
          yield return new WaitForSeconds(1.0f);
        }
      }
    }

    private void CreateMiniMap()
    {
      // ミニマップ作成
      StageMinimapCreator minimapCreator = new StageMinimapCreator();
      // A null texture hides the minimap object instead of showing an empty one.
      Texture2D minimap = minimapCreator.GetMinimap(this.currentStage);
      if (minimap != null)
      {
        this.minimapTexture.mainTexture = minimap;
        this.minimapTexture.depth = 10;
        this.minimapTexture.MakePixelPerfect();
        this.minimapTexture.gameObject.SetActive(true);

        // 拡張モードの場合
        if (MapData.instance.IsExpandMap())
        {
          // Expanded maps are scaled to 0.9 after the pixel-perfect sizing.
          this.minimapTexture.transform.localScale = new Vector3(0.9f, 0.9f);
        }
      }
      else
      {
        this.minimapTexture.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Fills one ranking row. The player's own row gets white text with an outline and loses its
    /// background and heart; other rows show the heart. The row style is not reset here, so
    /// initRanking restores the defaults.
    /// </summary>
    private void attachRankingInfo(GameObject go, Ranking ranking, string rank)
    {
      UILabel rankingLabel = go.transform.Find("Rank").GetComponent<UILabel>();
      rankingLabel.text = rank;
      if (ranking.mine)
      {
        rankingLabel.color = this.myRankColor;
        rankingLabel.effectStyle = UILabel.Effect.Outline;
        rankingLabel.effectColor = this.myRankBorderColor;
        go.transform.Find("Bg").gameObject.SetActive(false);
        go.transform.Find("Heart").gameObject.SetActive(false);
      }
      else
      {
        go.transform.Find("Heart").gameObject.SetActive(true);
      }

      go.transform.Find("Score").GetComponent<UILabel>().text = ranking.score.ToString("n0");
      UserProfileUI profileUI = go.GetComponent<UserProfileUI>();
      profileUI.Refresh(ranking.gameFriend);
    }

    /// <summary>
    /// Restores the default rank colour, removes the outline and shows the background that
    /// attachRankingInfo hides for the player's row.
    /// </summary>
    private void initRanking(GameObject go)
    {
      UILabel rankingLabel = go.transform.Find("Rank").GetComponent<UILabel>();
      rankingLabel.color = this.defaultColor;
      rankingLabel.effectStyle = UILabel.Effect.None;
      go.transform.Find("Bg").gameObject.SetActive(true);
    }

    private void LoadPicture(string url, GameObject go)
    {
      // A null or empty url leaves the texture unchanged.
      if (string.IsNullOrEmpty(url))
      {
        return;
      }

      ProfilePhotoManager.instance.LoadPhoto(url, go.GetComponent<UITexture>());
    }

    /// <summary>
    /// Runs by name from the swap button. It slides the rows 220 to the left over 0.3 seconds,
    /// shows row 3, hides row 0 and swaps the frames of rows 1 and 2. It needs four friend
    /// rankings, which is when the swap button is shown.
    /// </summary>
    private void ShowMyRank()
    {
      foreach (GameObject bar in bars)
      {
        bar.SetActive(false);
      }

      ranks[3].SetActive(true);
      // Row 3 is filled at most once by this method; ShowStageInfo also fills it when four
      // rankings exist.
      if (isInitMyRank == false)
      {
        attachRankingInfo(ranks[3], stageInfo.friendRankings[3], stageInfo.friendRankings[3].rank + rankPostFix[3]);
        isInitMyRank = true;
      }


      rankingsTweenPosition.ResetToBeginning();
      rankingsTweenPosition.from = new Vector3(0f, 0f, 0f);
      rankingsTweenPosition.to = new Vector3(-220f, 0f, 0f);
      rankingsTweenPosition.duration = 0.3f;
      rankingsTweenPosition.PlayForward();

      //フレーム差し替え
      if (ranks[1].transform.Find("Bg") != null)
        ranks[1].transform.Find("Bg").GetComponent<UISprite>().spriteName = "03_up_frame02_ld";

      if (ranks[2].transform.Find("Bg") != null)
        ranks[2].transform.Find("Bg").GetComponent<UISprite>().spriteName = "03_up_frame03_ld";


      ranks[0].SetActive(false);


      // The next press of the same button runs ShowFriendRank, so the two methods alternate.
      swapButtonMessage.functionName = "ShowFriendRank";
      swapText.text = ScriptLocalization.Get("Text.Button.Friends");
      swapText.transform.localPosition = new Vector3(5f, 0f, 0f);

      // The bars stay hidden during the slide and come back when the tween finishes.
      EventDelegate.Add(rankingsTweenPosition.onFinished, () =>
      {
        foreach (GameObject bar in bars)
        {
          bar.SetActive(true);
        }
      });
    }

    /// <summary>
    /// Reverses ShowMyRank: it slides back from -220 to 0, shows row 0, hides row 3 and restores
    /// the frames of rows 1 and 2.
    /// </summary>
    private void ShowFriendRank()
    {
      foreach (GameObject bar in bars)
      {
        bar.SetActive(false);
      }
      ranks[0].SetActive(true);

      rankingsTweenPosition.ResetToBeginning();
      rankingsTweenPosition.from = new Vector3(-220f, 0f, 0f);
      rankingsTweenPosition.to = new Vector3(0f, 0f, 0f);
      rankingsTweenPosition.duration = 0.3f;
      rankingsTweenPosition.PlayForward();


      if (ranks[1].transform.Find("Bg") != null)
        ranks[1].transform.Find("Bg").GetComponent<UISprite>().spriteName = "03_up_frame03_ld";
      if (ranks[2].transform.Find("Bg") != null)
        ranks[2].transform.Find("Bg").GetComponent<UISprite>().spriteName = "03_up_frame02_ld";


      ranks[3].SetActive(false);


      // Points the swap button back at ShowMyRank for the next press.
      swapButtonMessage.functionName = "ShowMyRank";
      swapText.text = ScriptLocalization.Get("Text.Button.My");
      swapText.transform.localPosition = new Vector3(0f, 0f, 0f);

      EventDelegate.Add(rankingsTweenPosition.onFinished, () =>
      {
        foreach (GameObject bar in bars)
        {
          bar.SetActive(true);
        }
      });
    }

    public void OnClickClose()
    {
      Close();
    }

    /// <summary>
    /// Removes the mini layer attached in Show and stops the magic tower countdown before choosing
    /// where to return.
    /// </summary>
    private void Close()
    {
      SceneManager.instance.RemoveMiniMiniLayer();

      StopCoroutine("UpdateMagicTowerTimer");
      // 最終クエストワールドからの呼び出しも、ここで止める（ステージ内部にはクエストワールド用装飾無いし、止めちゃって良い）
      if (isCalledLastWorldLayer == true)
      {
        // Returns to LastWorldLayer with the cleared-stage dictionary and max grade received in
        // Initialize.
        SceneManager.instance.ShowLayer("LastWorldLayer", SceneManager.HidePrevLayerType.ONE, new object[] { stageClearedDic, maxGrade });
      }
      else
      {
        SceneManager.instance.HideLayer(() =>
        {
          // The scene changes only when the active Unity scene is Ingame; elsewhere hiding the
          // layer is enough. Modes are checked in the order quest, grand prix, magic tower, and
          // any other mode goes to World.
          if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ingame")
          {
            if (ZenleTiaUtils.IsQuestWorld() || ZenleTiaUtils.IsQuestIngame())
            {
              SceneManager.instance.GoToScene("QuestWorld");
            }
            else if (ZenleTiaUtils.IsGrandPrix() || ZenleTiaUtils.IsGrandPrixIngame())
            {
              SceneManager.instance.GoToScene("GrandPrix");
            }
            else if (ZenleTiaUtils.IsMagicTower() || ZenleTiaUtils.IsMagicTowerIngame())
            {
              SceneManager.instance.GoToScene("MagicTower");
            }
            else
            {
              SceneManager.instance.GoToScene("World");
            }
          }
        });
      }
    }

    private void MoveInvite()
    {
      Menu.MenuManager.instance.ShowInvite();
    }

    private void ShowReady()
    {
      SceneManager.instance.ShowLayer("StageReady_Layer", SceneManager.HidePrevLayerType.ONE, null);
    }

    /// <summary>
    /// Opens the first friend's profile. It does nothing when rankings are missing, there are too
    /// few, or the row belongs to the player.
    /// </summary>
    private void ShowRank1Profile()
    {
      //通信中、半透明の層オブジェクト生成中、その他の条件待ちでボタン押せるのに対処
      if (this.stageInfo.friendRankings != null &&
          this.stageInfo.friendRankings.Count >= 1 &&
          this.stageInfo.friendRankings[0].gameFriend.mid != LocalInfo.instance.User.mid)
      {
        SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.NONE, new object[] { this.stageInfo.friendRankings[0].gameFriend.mid });
      }
    }

    /// <summary>
    /// Same checks as ShowRank1Profile, applied to the second row.
    /// </summary>
    private void ShowRank2Profile()
    {
      //通信中、半透明の層オブジェクト生成中、その他の条件待ちでボタン押せるのに対処
      if (this.stageInfo.friendRankings != null &&
          this.stageInfo.friendRankings.Count >= 2 &&
          this.stageInfo.friendRankings[1].gameFriend.mid != LocalInfo.instance.User.mid)
      {
        SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.NONE, new object[] { this.stageInfo.friendRankings[1].gameFriend.mid });
      }
    }

    /// <summary>
    /// Same checks as ShowRank1Profile, applied to the third row.
    /// </summary>
    private void ShowRank3Profile()
    {
      //通信中、半透明の層オブジェクト生成中、その他の条件待ちでボタン押せるのに対処
      if (this.stageInfo.friendRankings != null &&
          this.stageInfo.friendRankings.Count >= 3 &&
          this.stageInfo.friendRankings[2].gameFriend.mid != LocalInfo.instance.User.mid)
      {
        SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.NONE, new object[] { this.stageInfo.friendRankings[2].gameFriend.mid });
      }
    }

    /// <summary>
    /// Opens the grand prix ranking for this stage without hiding the current layer.
    /// </summary>
    private void ShowStageRanking()
    {
      SceneManager.instance.ShowLayer("GrandPrixRankingLayer", SceneManager.HidePrevLayerType.NONE, new object[] { GrandPrixRankingLayer.RankingType.STAGE });
    }
  }
}
