/*
 * Shows what a lucky bag gave the player, then plays the reveal as a chain of callbacks.
 * Initialize takes the product, the bag's reward and the purchase results from its parameter
 * array. SetLuckyBagShopInfo builds the pet and item widgets up front, while their containers stay
 * hidden, and the layer first appears in its opening state. ShowResult shakes the bag and fades in
 * a light; when the light's scale tween ends, the result panel replaces the opening and the pets
 * fade in. The pet fade starts the costume capsule Spine animation, whose completion shows the
 * costume and then the items, and the close button appears last.
 */
namespace Zenletia.World {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using Zenletia.Support;
  using Zenletia.Model;
  using Zenletia.Common;
  using Zenletia.Extensions;
  using Spine.Unity;
  using Spine;

  public class LuckyBagResultLayer : Zenletia.Support.LayerManager {

    private UIPanel _rootPanel;

    private I2.Loc.Localize _title;
    private GameObject _opening;
    private UISprite _openingLuckyBag;
    private GameObject _openingLight;
    private GameObject _result;
    private GameObject _rewardPet;
    private UIGrid _rewardPetGrid;
    private GameObject _rewardPetGridItem;
    private GameObject _rewardCostume;
    private GameObject _rewardCostumeCapsule;
    private GameObject _rewardCostumeInfo;
    private GameObject _rewardItem;
    private UIGrid _rewardItemGrid;
    private GameObject _rewardItemGridItem;
    private GameObject _closeButton;

    private Product _product;
    private LuckyBagReward _luckyBagReward;
    private List<PurchaseResult> _purchaseResults;

    /// <summary>
    /// Set on the first ShowResult call and never cleared, so the reveal chain runs at most once
    /// per layer instance.
    /// </summary>
    private bool _isResultShowing = false;

    /// <summary>
    /// Holds only the pet widgets that were actually created; ShowResultPet walks this list, and
    /// when it is empty the reveal skips straight to the costume step.
    /// </summary>
    private List<GameObject> rewardPetList = new List<GameObject>();

    /// <summary>
    /// Used both as the asset name loaded from the "costume" bundle and as the animation name
    /// GachaRewardAnimationFinished waits for, so the prefab's animation must carry this exact
    /// name.
    /// </summary>
    private const string SPINE_ANIM_NAME_GACHA_REWARD = "zenletia_gacha_reward";

    // Use this for initialization
    public override void Initialize(object[] param) {

      base.Initialize(param);

      // Expected order is [Product, LuckyBagReward, List<PurchaseResult>], matching what
      // LuckyBagShopLayer passes; `as` leaves a field null when the type does not match. Index 1
      // must hold a reward, because SetLuckyBagShopInfo reads its costume id and totals directly.
      if (param != null && param.Length > 0) {
        this._product = param[0] as Product;
      }

      if (param != null && param.Length > 1) {
        this._luckyBagReward = param[1] as LuckyBagReward;
      }

      if (param != null && param.Length > 2) {
        this._purchaseResults = param[2] as List<PurchaseResult>;
      }

      // Depends on the references found in GetRefObject, since every widget below is read through
      // those fields.
      SetLuckyBagShopInfo();
      Show();
    }

    /// <summary>
    /// Each path must exist in the prefab; Find returns null for a missing child, and the following
    /// .gameObject or GetComponent then throws.
    /// </summary>
    protected override void GetRefObject() {

      Transform parentTransform = this.transform;

      _rootPanel = gameObject.GetComponent<UIPanel>();

      _title = parentTransform.Find("Title/Text").GetComponent<I2.Loc.Localize>();
      _opening = parentTransform.Find("Opening").gameObject;
      _openingLuckyBag = parentTransform.Find("Opening/LuckyBag").GetComponent<UISprite>();
      _openingLight = parentTransform.Find("Opening/Light").gameObject;
      _result = parentTransform.Find("Result").gameObject;
      _rewardPet = parentTransform.Find("Result/RewardPet").gameObject;
      _rewardPetGrid = parentTransform.Find("Result/RewardPet/Grid").GetComponent<UIGrid>();
      _rewardPetGridItem = parentTransform.Find("Result/RewardPet/Grid/Pet").gameObject;
      _rewardCostume = parentTransform.Find("Result/RewardCostume").gameObject;
      _rewardCostumeCapsule = parentTransform.Find("Result/RewardCostume/Capsule").gameObject;
      _rewardCostumeInfo = parentTransform.Find("Result/RewardCostume/Costume").gameObject;
      _rewardItem = parentTransform.Find("Result/RewardItem").gameObject;
      _rewardItemGrid = parentTransform.Find("Result/RewardItem/Grid").GetComponent<UIGrid>();
      _rewardItemGridItem = parentTransform.Find("Result/RewardItem/Grid/Item").gameObject;
      _closeButton = parentTransform.Find("Result/Button").gameObject;
    }

    /// <summary>
    /// The pet and item templates are hidden so their clones start hidden; the opening is visible
    /// and the result panel stays off until ShowResultRewards swaps them.
    /// </summary>
    protected override void SetActiveStatus() {

      _opening.SetActive(true);
      _openingLight.SetActive(false);
      _result.SetActive(false);
      _rewardCostumeInfo.SetActive(false);
      _rewardPetGridItem.SetActive(false);
      _rewardItem.SetActive(false);
      _rewardItemGridItem.SetActive(false);
      _closeButton.SetActive(false);
    }

    private void SetLuckyBagShopInfo() {

      // 타이틀 설정
      if (_product != null) {
        // Drops the first two characters of the product id, so an id such as "TP01" gives the term
        // suffix "01" and the sprite "pocket_01"; ids shorter than two characters would throw.
        _title.SetTerm(string.Format("Sprite.LuckyBag.Text.luckybag_title_{0}", _product.productId.Substring(2)));

        // 행운 주머니 이미지
        _openingLuckyBag.spriteName = string.Format("pocket_{0}", _product.productId.Substring(2));
      }

      // 펫 보상 설정
      if (_purchaseResults != null && _purchaseResults.Count > 0) {

        for (int i = 0; i < _purchaseResults.Count; i++) {

          UserPet userPet = _purchaseResults[i].userPet;

          if (userPet != null) {
            // Purchase results with no pet, or whose pet has no info, add no widget.
            Pet petInfo = PetInspector.instance.GetPetInfo(userPet.pet, true);

            if (petInfo != null) {
              GameObject rewardPet = NGUITools.AddChild(_rewardPetGrid.gameObject, _rewardPetGridItem);

              if (rewardPet != null) {
                // Pet details stay hidden behind the egg until ShowResultPet activates them and
                // runs their fade.
                rewardPet.transform.Find("PetInfo").gameObject.SetActive(false);

                // The texture arrives later; the callback captures this pet's widget, so the icon
                // can be filled in even after the reveal has started.
                PetInspector.instance.GetTextureMediumByAsync(petInfo.petString, (Texture tex) => {
                  UITexture petIcon = rewardPet.transform.Find("PetInfo/Icon").GetComponent<UITexture>();
                  petIcon.mainTexture = tex;
                  petIcon.gameObject.SetPetAni(UIWidget.Pivot.Bottom, 1.06f, 1f, 1f, 1.06f);
                });

                string name = ScriptLocalization.Get("Text.Pet." + userPet.pet + ".Name");
                // Names longer than five characters are cut to five plus "...", so a seven-letter
                // name "Abcdefg" becomes "Abcde...".
                if (name.Length > 5) {
                  name = name.Substring(0, 5) + "...";
                }
                rewardPet.transform.Find("PetInfo/Grade").GetComponent<UISprite>().spriteName = PetInspector.instance.GetGradeSpriteName(petInfo.grade);
                rewardPet.transform.Find("PetInfo/Name").GetComponent<UILabel>().text = name;
                rewardPet.transform.Find("PetInfo/Level").GetComponent<UILabel>().text = string.Format("Lv.{0}", userPet.level);

                UISprite eggSprite = rewardPet.transform.Find("Egg/Image").GetComponent<UISprite>();

                // Bronze, silver and gold pets hatch from the gold egg; every other grade uses the
                // premium egg.
                if (petInfo.grade == PET_GRADE.BRONZE || petInfo.grade == PET_GRADE.SILVER || petInfo.grade == PET_GRADE.GOLD) {
                  eggSprite.spriteName = "superpremium_egg_gold";
                } else {
                  eggSprite.spriteName = "superpremium_egg_premium";
                }

                rewardPetList.Add(rewardPet);
              }
            }
          }
        }
        // Lays out the grid now; ShowResultRewards repositions it again once the result panel is
        // active.
        _rewardPetGrid.Reposition();
      }

      // 코스튬 보상 설정
      if (string.IsNullOrEmpty(_luckyBagReward.rewardCostumeId) == false) {

        // Position and scale are applied only when a costume object comes back, but the name label
        // below is set either way.
        GameObject costume = CostumeInspector.instance.AttachCostumeSpine(_luckyBagReward.rewardCostumeId, _rewardCostumeInfo, this._rootPanel);

        if (costume != null) {
          // Draw order comes from the root panel's order, so the Spine mesh is layered relative to
          // this NGUI panel.
          costume.GetComponent<MeshRenderer>().sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(this._rootPanel.sortingOrder);
          costume.transform.localPosition = new Vector3(0f, -80f, 0f);
          costume.transform.localScale = new Vector3(70f, 70f, 1f);
        }

        _rewardCostumeInfo.transform.Find("Name").GetComponent<UILabel>().text = CostumeInspector.instance.GetCostumeNameString(_luckyBagReward.rewardCostumeId);
      }

      // 상품 보상 설정
      if (_luckyBagReward.totalRewards != null && _luckyBagReward.totalRewards.Count > 0) {

        for (int i = 0; i < _luckyBagReward.totalRewards.Count; i++) {
          GameObject item = NGUITools.AddChild(_rewardItemGrid.gameObject, _rewardItemGridItem);

          if (item != null) {
            // The row is active, but it stays invisible until ShowResultItem turns on its hidden
            // _rewardItem container.
            item.SetActive(true);

            UISprite sprite = item.transform.Find("Icon").GetComponent<UISprite>();
            ItemManager.SetItemIcon(sprite, _luckyBagReward.totalRewards[i].goodsType);

            // 코인 아이콘 위치 보정
            sprite.transform.localPosition = new Vector3(0f, 5f, 0f);

            UILabel amount = item.transform.Find("Amount").GetComponent<UILabel>();
            amount.text = string.Format("x{0}", _luckyBagReward.totalRewards[i].amount);
          }
        }

        _rewardItemGrid.Reposition();
      }
    }

    /// <summary>
    /// Shows the opening, then calls the base Show with Direction.NONE and a zero duration.
    /// </summary>
    private void Show() {
      ShowOpening();

      Hashtable args = new Hashtable();
      args.Add("direction", Direction.NONE);
      args.Add("duration", 0f);
      Show(null, args);
    }

    private void ShowOpening() {
      _opening.SetActive(true);
    }

    private void ShowResult() {

      if (_isResultShowing)
        return;

      // The flag is set before the coroutine starts, so a second call made during the shake
      // returns at once.
      _isResultShowing = true;

      StartCoroutine(ShakeLuckyBag());
    }

    /// <summary>
    /// Twenty steps of 0.03 s (about 0.6 s) flip the bag's x between -5 and +5, starting at -5 and
    /// ending at +5, while keeping y and setting z to 0. The original x is not restored, because
    /// the opening is hidden soon after.
    /// </summary>
    private IEnumerator ShakeLuckyBag() {

      SoundManager.instance.PlaySound("box_ready", false);

      int count = 0;
      Vector3 pos = _openingLuckyBag.transform.localPosition;
      float posX = 5f;
      while (count < 20) {
        posX *= -1;
        _openingLuckyBag.transform.localPosition = new Vector3(posX, pos.y, 0);
        ++count;

        yield return new WaitForSeconds(0.03f);
      }

      ShowResultRewards();

      yield break;
    }

    /// <summary>
    /// The panel swap happens in the scale tween's finish callback, so that tween's length decides
    /// when the rewards appear. The capsule sound plays as soon as the tweens start.
    /// </summary>
    private void ShowResultRewards() {

      _openingLight.SetActive(true);
      _openingLight.GetComponent<TweenAlpha>().PlayForward();
      TweenScale lightScale = _openingLight.GetComponent<TweenScale>();
      lightScale.SetOnFinished(() => {
        _opening.SetActive(false);
        _result.SetActive(true);
        _rewardPetGrid.Reposition();
        _rewardItemGrid.Reposition();

        ShowResultPet();
      });
      lightScale.PlayForward();

      SoundManager.instance.PlaySound("costume_capsule_get", false);
    }

    private void ShowResultPet() {

      // Each pet wires its own fade callback into ShowResultCosutume, so with several pets the
      // costume capsule animation is created once per pet; with no pets the costume reveal starts
      // at once.
      if (rewardPetList.Count == 0) {
        ShowResultCosutume();
        return;
      }

      for (int i = 0; i < rewardPetList.Count; i++) {
        GameObject rewardPet = rewardPetList[i];

        GameObject infoObj = rewardPet.transform.Find("PetInfo").gameObject;

        rewardPet.SetActive(true);
        infoObj.SetActive(true);

        // The egg fades out and is then deactivated. The break sound is delayed by the tween's own
        // delay, so it lines up with the moment the fade begins.
        TweenAlpha eggAlpha = rewardPet.transform.Find("Egg/Image").GetComponent<TweenAlpha>();
        eggAlpha.SetOnFinished(() => {
          rewardPet.transform.Find("Egg").gameObject.SetActive(false);
        });
        eggAlpha.PlayForward();
        // Invoke finds PlaySoundEggBreak by its string name, so renaming that method silently
        // stops the sound.
        Invoke("PlaySoundEggBreak", eggAlpha.delay);

        // The pet's info fade carries the next step of the chain, the costume capsule animation.
        TweenAlpha petAlpha = infoObj.GetComponent<TweenAlpha>();
        petAlpha.SetOnFinished(() => {
          ShowResultCosutume();
        });
        petAlpha.PlayForward();
      }
    }

    private void PlaySoundEggBreak() {

      SoundManager.instance.PlaySound("petspin_break_egg", false);
    }

    /// <summary>
    /// Runs whether or not the reward has a costume id. The chain continues only through the Spine
    /// completion event wired up in CreateGachaRewardSpine.
    /// </summary>
    private void ShowResultCosutume() {

      CreateGachaRewardSpine();
    }

    /// <summary>
    /// Replaces the capsule with the costume info, then moves on to the items, the last reward
    /// group.
    /// </summary>
    private void ShowResultCosutumeInfo() {

      _rewardCostumeCapsule.SetActive(false);
      _rewardCostumeInfo.SetActive(true);

      ShowResultItem();
    }

    /// <summary>
    /// Each call clones a new capsule under _rewardCostumeCapsule, placed 640 units down and scaled
    /// 100x. Its renderer takes its sorting layer and order from the root panel so it draws with
    /// the NGUI widgets.
    /// </summary>
    private void CreateGachaRewardSpine() {

      // 보물 상자 애니메이션 생성
      GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("costume", SPINE_ANIM_NAME_GACHA_REWARD, true);
      SkeletonAnimation skeletonAnimation = NGUITools.AddChild(_rewardCostumeCapsule, prefab).GetComponent<SkeletonAnimation>();

      MeshRenderer meshRenderer = skeletonAnimation.GetComponent<MeshRenderer>();
      meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(this._rootPanel.sortingLayerName);
      meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(this._rootPanel.sortingOrder);

      skeletonAnimation.transform.localPosition = new Vector3(0, -640, 0);
      skeletonAnimation.transform.localScale = new Vector3(100, 100, 1);

      // Both handlers belong to this clone's animation state; the complete handler moves the
      // reveal on, and the event handler only plays sound.
      skeletonAnimation.state.Complete += GachaRewardAnimationFinished;
      skeletonAnimation.state.Event += GachaRewardAnimationEvent;
    }

    /// <summary>
    /// Complete can fire for any track entry, so only an entry whose animation name equals the
    /// reward constant advances to the costume info. Null entries or animations are ignored.
    /// </summary>
    private void GachaRewardAnimationFinished(TrackEntry trackEntry) {

      if (trackEntry == null)
        return;

      if (trackEntry.animation == null)
        return;

      if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_REWARD) {
        ShowResultCosutumeInfo();
      }
    }

    private void GachaRewardAnimationEvent(TrackEntry trackEntry, Spine.Event spineEvent) {

      // Only the Spine event named "sfx_boom" plays a sound, the capsule opening; other events are
      // ignored.
      if (spineEvent.Data.Name == "sfx_boom") {
        SoundManager.instance.PlaySound("costume_capsule_open", false);
      }
    }

    private void ShowResultItem() {

      _rewardItem.SetActive(true);
      TweenAlpha rewardScale = _rewardItem.GetComponent<TweenAlpha>();

      // The close button appears only when the item fade has finished, so the whole reveal has to
      // complete before the layer can be closed.
      rewardScale.SetOnFinished(() => {
        SoundManager.instance.PlaySound("costume_capsule_item_a", false);

        _closeButton.SetActive(true);
      });
      rewardScale.PlayForward();
    }

    /// <summary>
    /// In game, the hide callback resumes the board's GameManager; outside a game, no callback is
    /// passed.
    /// </summary>
    void Close() {

      Action closeComplete = null;

      if (Zenletia.Support.ZenleTiaUtils.IsIngame()) {
        closeComplete = () => {
          SingletonGameobject<BoardController>.instance.GameManager.Continue(true);
        };
      }

      SceneManager.instance.HideLayer(closeComplete);
    }

  }

}
