/*
 * Shows one boss-stage bonus reward (the second reward or the event reward) as an item icon with
 * its name and amount, then hands control back to the result flow. Initialize receives the reward
 * and the step to display, picks the reward type and amount, and sets a flag. The Start coroutine
 * disables touch, waits for that flag, shows the layer and calls ShowItem. Bad parameters or an
 * empty reward go through Close, which hides the layer and moves ResultManager to its next step.
 */
using System.Collections;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Game;
using Zenletia.Model;
using Zenletia.Inventory.PetShop;

/// <summary>
/// Ingame chest boss bonus reward layer.
/// 인게임 보스 보너스 보상 획득 화면
/// </summary>
public class IngameChestBossBonusRewardLayer : LayerManager
{
    private UILabel resultItemName;						//아이템 이름
	private UISprite resultItemSprite;					//아이템 스프라이트
	private GameManager gameManager;					//인게임 화면 관리자
	private BossStageReward bossStageReward;			//보스 보상    
	private GameObject itemObject;						//보상 ui 오브젝트
	private GameObject petObject;
	private GameObject sparkEffect;						//스파크 이펙트

	private GoodsType rewardType;						//보상 타입
	private int rewardAmount;							//보상 수량

	/// <summary>
	/// Set only at the end of a successful Initialize; Start polls it before showing anything.
	/// </summary>
	private bool initialized = false;


    /// <summary>
    /// Gets the reference object.
    /// </summary>
    protected override void GetRefObject()
    {
        // retrieve gameManager object for open reward treasure
		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		petObject = transform.Find ("ResultPet").gameObject;
		itemObject = transform.Find ("ResultItem").gameObject;

		var info = transform.Find ("ResultPet/Pet_Info");
		info.Find ("Skill").gameObject.AddComponent<PetSkillDescriptionPanel> ();

		resultItemSprite = transform.Find ("ResultItem/Item").gameObject.GetComponent<UISprite>();
        resultItemName = transform.Find("ResultItem/Description").gameObject.GetComponent<UILabel>();
		sparkEffect = transform.Find ("Spark").gameObject;

		// All result parts start hidden; ShowItem later reveals the item object and the spark.
		petObject.SetActive (false);
		itemObject.SetActive (false);
		sparkEffect.SetActive (false);
    }

	public override void Initialize(object[] param)
	{
		base.Initialize (param);

		BossBonusResultDisplayStep displayStep = BossBonusResultDisplayStep.END;

		// A failed check calls Close but keeps running; a null reward is caught by the check
		// below, which returns.
		if (param.Length > 0 && param[0] is BossStageReward && param[0] != null &&
			TreasureInspector.instance.treasureBookList != null) {
			this.bossStageReward = param[0] as BossStageReward;
		} else {
			// param 잘못됐으면 비활성
			Close();
		}

		if (param.Length > 1 && param[1] is BossBonusResultDisplayStep && param[1] != null) {
			displayStep = (BossBonusResultDisplayStep)param[1];
		} else {
			// param 잘못됐으면 비활성
			Close();
		}

		// A reward type that casts to 0 counts as no reward, so REWARD2 with reward2 equal to 0
		// closes the layer.
		if (this.bossStageReward == null ||
			(displayStep == BossBonusResultDisplayStep.REWARD2
				&& (int)this.bossStageReward.reward2 == 0 ||
			displayStep == BossBonusResultDisplayStep.EVENT_REWARD
			&& (int)this.bossStageReward.eventReward == 0)) {
			// 보상 없는데 실행? 종료
			Close();
			return;
		}

		// 만약 보상이 2라면 보상 2를 넣어준다.
		if (displayStep == BossBonusResultDisplayStep.REWARD2) {
			rewardType = bossStageReward.reward2;
			rewardAmount = bossStageReward.rewardAmount2;
		} else {
			// 아니라면 이벤트 보상을 획득.
			rewardType = bossStageReward.eventReward;
			rewardAmount = bossStageReward.eventRewardAmount;
		}

		initialized = true;
	}

    private IEnumerator Start()
    {
        if(SceneManager.instance != null)
        {
            SceneManager.instance.DisableTouchScreen();
        }

		// Checks once per frame until Initialize has finished and a reward is set.
		while(!initialized || this.bossStageReward == null)
		{
			yield return null;
		}
        
        Hashtable ht = new Hashtable();
        ht.Add("direction", Direction.NONE);
        ht.Add("duration", 0f);
        // The callback re-enables the touch input disabled above, then shows the item or closes if
        // no reward type is set.
        Show(delegate () {
            SceneManager.instance.EnableTouchScreen();
			if (this.bossStageReward != null) {
				if (this.rewardType != GoodsType.NONE) {
					ShowItem ();
				} 
				else {
					Close ();
				}
			} else {
				Close ();
			}
        }, ht);
    }

    /// <summary>
    /// Show item.
    /// </summary>
    void ShowItem()
    {
        ItemManager.SetItemIcon(resultItemSprite, this.rewardType);

        resultItemSprite.MakePixelPerfect();
        // For a reward type whose enum value is 5, the name key becomes "Text.Item.5.Name".
        resultItemName.text = string.Format(ScriptLocalization.Get("Text.RandomBox.Result.Description"),
            ScriptLocalization.Get("Text.RandomBox.Got"),
            ScriptLocalization.Get("Text.Item." + (int)this.rewardType + ".Name"),
			this.rewardAmount);

        itemObject.SetActive(true);
        TweenScale tweenScale = itemObject.GetComponent<TweenScale>();
        // EventDelegate.Set replaces any earlier handlers, so the spark appears once, after the
        // scale tween finishes.
        EventDelegate.Set(tweenScale.onFinished, delegate
            {
                sparkEffect.SetActive(true);
            });
        tweenScale.PlayForward();

		SoundManager.instance.PlaySound ("box_getitem", false);
    }

    private void Close()
    {
        // NextStep runs only after the layer has finished hiding.
        SceneManager.instance.HideLayer(delegate {
			gameManager.GetComponent<ResultManager>().NextStep();
        });
    }

}
