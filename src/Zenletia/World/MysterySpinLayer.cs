/*
 * Plays the mystery-box capsule draw as a chain of Spine animations, then hands off to the result
 * screen. Initialize takes a Product and a PurchaseResult. Show then creates the body, tongs, ball
 * and button skeletons once the layer is actually displayed. Each skeleton's Complete handler
 * moves it from intro to a looping idle; the button's intro enables the tap collider, and a tap
 * sends tongs and button into their touch animations. A "finishlight" event from the tongs spawns
 * the light skeleton. When that finishes, a white panel fades in, every skeleton is swapped for
 * the reward one, and its completion opens MysterySpinResultLayer with the same product and
 * result.
 */
using System;
using System.Collections;
using Spine;
using Spine.Unity;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World {
    public class MysterySpinLayer : LayerManager {

        //-------------------------------------------------------
        // インスタンス

        private enum SPINE_DEPTH {
            /// <summary>
            /// Offsets added to the sorting order derived from the root panel, so draw order
            /// follows these values and not creation order: the ball at +1 sits behind the body at
            /// +3, the button at +4 is above the body, the finish light is at +5 and the reward at
            /// +6 is on top. Example: if GetCostumeSortingOrder returns 100, the ball renders at
            /// 101 and the reward at 106.
            /// </summary>
            GACHA_NONE = 0,
            GACHA_BALL = 1,
            GACHA_TONGS = 2,
            GACHA_BODY = 3,
            GACHA_BUTTON = 4,
            GACHA_FINISH_LIGHT = 5,
            GACHA_REWARD = 6,
        }

        //---- レイヤー概観

        private UIPanel _rootPanel;
        private GameObject _spinRoot;
        /// <summary>
        /// Parent of every skeleton created here; CreateGachaRewardSpine destroys all of its
        /// children before adding the reward skeleton.
        /// </summary>
        private GameObject _spinSpineArea;

        //--- ガチャ演出

        private SkeletonAnimation _gachaBody;
        private SkeletonAnimation _gachaTongs;
        private SkeletonAnimation _gachaButton;
        private SkeletonAnimation _gachaBall;
        private SkeletonAnimation _gachaFinishLight;
        private SkeletonAnimation _gachaReward;

        /// <summary>
        /// Tap target of the spin button: kept inactive by SetActiveStatus until the button intro
        /// completes, and turned off again on the first tap so the touch sequence starts once.
        /// </summary>
        private GameObject _gachaButtonCollider;
        /// <summary>
        /// White panel whose TweenAlpha fade covers the swap from the machine skeletons to the
        /// reward skeleton.
        /// </summary>
        private GameObject _whiteDim;

        //-------------------------------------------------------
        // 引数

        private Product _product;
        /// <summary>
        /// Both come from Initialize's parameters and are passed on unchanged to the result layer.
        /// </summary>
        private PurchaseResult _purchaseResult;

        //-------------------------------------------------------
        // スパインアニメーションリソース

        //--- ガチャ演出

        private const string SPINE_ANIM_NAME_GACHA_BODY_INTRO = "01_body_intro";
        /// <summary>
        /// These names are compared with TrackEntry.animation.name in the Complete handlers, so
        /// they must match the animation names in the skeleton data exactly.
        /// </summary>
        private const string SPINE_ANIM_NAME_GACHA_BODY_IDLE = "02_body_idle";

        private const string SPINE_ANIM_NAME_GACHA_TONGS_INTRO = "01_tongs_intro";
        private const string SPINE_ANIM_NAME_GACHA_TONGS_IDLE = "02_tongs_idle";
        private const string SPINE_ANIM_NAME_GACHA_TONGS_TOUCH = "03_tongs_touch";

        private const string SPINE_ANIM_NAME_GACHA_BALL_INTRO = "01_ball_intro";
        private const string SPINE_ANIM_NAME_GACHA_BALL_IDLE = "02_ball_idle";

        private const string SPINE_ANIM_NAME_GACHA_BUTTON_INTRO = "01_button_intro";
        private const string SPINE_ANIM_NAME_GACHA_BUTTON_IDLE = "02_button_idle";
        private const string SPINE_ANIM_NAME_GACHA_BUTTON_TOUCH = "03_button_touch";
        private const string SPINE_ANIM_NAME_GACHA_BUTTON_TOUCH_IDLE = "04_button_touch_idle";

        /// <summary>
        /// Although it carries a tongs prefix, this name is checked on the finish-light skeleton;
        /// its completion starts the reward sequence.
        /// </summary>
        private const string SPINE_ANIM_NAME_GACHA_FINISH_LIGHT = "03_tongs_finishlight";
        /// <summary>
        /// Completion of this animation on the reward skeleton opens the result layer.
        /// </summary>
        private const string SPINE_ANIM_NAME_GACHA_REWARD = "zenletia_gacha_reward";

        //-------------------------------------------------------
        // 初期化処理

        public override void Initialize(object[] param) {

            base.Initialize(param);

            // Expects param[0] as the Product and param[1] as the PurchaseResult; a null or empty
            // array sends the player back to SpecialShopLayer.
            if (param != null && param.Length > 0) {
                _product = param[0] as Product;
                _purchaseResult = param[1] as PurchaseResult;
            } else {
                Close();
            }

            Show();
        }

        //-------------------------------------------------------
        // 疑似コンストラクタ

        protected override void GetRefObject() {

            Transform rootTrans = transform;

            // ルートパネル
            _rootPanel = gameObject.GetComponent<UIPanel>();

            //--- レイヤー概観

            // ＜@1＞抽選画面
            _spinRoot = rootTrans.Find("Spin").gameObject;

            // 演出用スパインエリア
            _spinSpineArea = rootTrans.Find("Spin/SpineArea").gameObject;

            // スピンボタンコリジョン
            _gachaButtonCollider = rootTrans.Find("Spin/SpinButton").gameObject;

            // 白塗りパネル
            _whiteDim = _spinRoot.transform.Find("WhiteDim").gameObject;
        }

        //-------------------------------------------------------
        // 初期状態の設定

        protected override void SetActiveStatus() {

            // ＜@1＞抽選画面を表示
            _spinRoot.SetActive(true);

            // スピンボタン
            _gachaButtonCollider.SetActive(false);

            // 白塗りパネル
            _whiteDim.SetActive(false);
        }

        //-------------------------------------------------------
        // 表示

        private void Show() {

            // 遷移パラメータ
            Hashtable transitParam = new Hashtable();

            // トランジション無し
            transitParam.Add("direction", LayerManager.Direction.NONE);

            // 遷移時間０秒
            transitParam.Add("duration", 0.0f);

            Show((System.Action)(() => {

                // ※スパインアニメ生成については、BGMを同期させたいため、
                // ※実際に表示されるタイミングに合わせて生成させる

                CreateGachaBodySpine();
                // Creation order only sets hierarchy order under the spine area; which part draws
                // on top is decided by the SPINE_DEPTH offsets.
                CreateGachaTongsSpine();
                CreateGachaBallSpine();
                CreateGachaButtonSpine();
            }), transitParam);
        }

        //-------------------------------------------------------
        // ガチャボディスパイン生成

        private void CreateGachaBodySpine() {

            // スパインを生成
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "mysterybox_gacha_body", true);
            // Every part follows the same recipe: load the prefab from the "world" bundle, parent
            // it under the spine area, set sorting, place it at (0, -640) with scale 100, and hook
            // its Complete handler, so all parts overlay in the same frame.
            _gachaBody = NGUITools.AddChild(_spinSpineArea, prefab).GetComponent<SkeletonAnimation>();

            // レイヤーの設定
            MeshRenderer meshRenderer = _gachaBody.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);
            // Sorting layer and base order are CostumeInspector's mapping of the root panel's
            // values, plus this part's SPINE_DEPTH offset.
            meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder) + (int)SPINE_DEPTH.GACHA_BODY;

            // 位置と大きさを調整
            _gachaBody.transform.localPosition = new Vector3(0f, -640f, 0f);
            _gachaBody.transform.localScale = new Vector3(100f, 100f, 1f);

            // アニメーションの完了通知時のコールバック関数を登録
            _gachaBody.state.Complete += new Spine.AnimationState.TrackEntryDelegate(GachaBodyAnimationFinished);

            // 言語によるスキン変更
            string language = PlayerPrefs.GetString("LANGUAGE");

            // Skin choice compares the stored LANGUAGE with enum names: "Japanese" gives "jp",
            // "ChineseTraditional" gives "tw", and any other value, or nothing stored, gives "en".
            if (!string.IsNullOrEmpty(language)) {
                if (language == SystemLanguage.Japanese.ToString()) {
                    _gachaBody.GetComponent<SkeletonAnimation>().skeleton.SetSkin("jp");
                } else if (language == SystemLanguage.ChineseTraditional.ToString()) {
                    _gachaBody.GetComponent<SkeletonAnimation>().skeleton.SetSkin("tw");
                } else {
                    _gachaBody.GetComponent<SkeletonAnimation>().skeleton.SetSkin("en");
                }
            } else {
                _gachaBody.GetComponent<SkeletonAnimation>().skeleton.SetSkin("en");
            }

            // 効果音再生
            SoundManager.instance.PlaySound("costume_gacha", false);
        }

        // アニメーションの完了通知時のコールバック関数
        private void GachaBodyAnimationFinished(TrackEntry trackEntry) {

            // Completions without an entry or animation are ignored, since the checks below read
            // animation.name.
            if (trackEntry == null) {
                return;
            }

            if (trackEntry.animation == null) {
                return;
            }

            // Complete fires every time an animation ends, including each cycle of a looping one,
            // so only the intro triggers a change; the idle branch does nothing.
            if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BODY_INTRO) {

                // インストロアニメーションの終了をチェック

                // ガチャボディイントロアニメ終了
                // アイドルアニメーション設定
                _gachaBody.state.SetAnimation(1, SPINE_ANIM_NAME_GACHA_BODY_IDLE, true);

            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BODY_IDLE) {
            }
        }


        //-------------------------------------------------------
        // ガチャトングススパイン生成

        private void CreateGachaTongsSpine() {

            // スパインを生成
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "mysterybox_gacha_tongs", true);
            _gachaTongs = NGUITools.AddChild(_spinSpineArea, prefab).GetComponent<SkeletonAnimation>();

            // レイヤーの設定
            MeshRenderer meshRenderer = _gachaTongs.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);
            meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder) + (int)SPINE_DEPTH.GACHA_TONGS;

            // 位置と大きさを調整
            _gachaTongs.transform.localPosition = new Vector3(0f, -640f, 0f);
            _gachaTongs.transform.localScale = new Vector3(100f, 100f, 1f);

            // アニメーションの完了通知時のコールバック関数を登録
            _gachaTongs.state.Complete += new Spine.AnimationState.TrackEntryDelegate(GachaTongsAnimationFinished);

            // アニメーションイベント時のコールバック関数を登録
            _gachaTongs.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(GachaTongsAnimationEvent);
        }

        // アニメーションの完了通知時のコールバック関数
        private void GachaTongsAnimationFinished(TrackEntry trackEntry) {

            if (trackEntry == null) {
                return;
            }

            if (trackEntry.animation == null) {
                return;
            }

            // The end of the tongs intro starts both the idle loop on track 1 and the sideways
            // sweep.
            if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_TONGS_INTRO) {

                // インストロアニメーションの終了をチェック
                _gachaTongs.state.SetAnimation(1, SPINE_ANIM_NAME_GACHA_TONGS_IDLE, true);

                // トングスTween起動
                TweenPosition tweenPosition = _gachaTongs.gameObject.GetComponent<TweenPosition>();
                // The TweenPosition must already be on the tongs prefab. It moves x from 0 to -100
                // over 3 seconds at the current y, which is -640 from creation.
                // OnGachaButtonClicked disables it, which freezes the tongs wherever the sweep has
                // reached, and stops the "costume_hook" sound started below.
                tweenPosition.from = new Vector3(0f, _gachaTongs.transform.localPosition.y, 0f);
                tweenPosition.to = new Vector3(-100f, _gachaTongs.transform.localPosition.y, 0f);
                tweenPosition.duration = 3f;
                tweenPosition.PlayForward();

                // 効果音再生
                SoundManager.instance.PlaySound("costume_hook", true);

            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_TONGS_IDLE) {

            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_TONGS_TOUCH) {
            }
        }

        // アニメーションイベント時のコールバック関数
        private void GachaTongsAnimationEvent(TrackEntry trackEntry, Spine.Event spineEvent) {

            // The "finishlight" event is keyed inside a tongs animation and is the only path that
            // creates the finish-light skeleton, so the sequence continues toward the reward only
            // through it.
            if (spineEvent.Data.Name == "finishlight") {

                // トングス光輪演出を表示
                CreateGachaFinishLightSpine();
            }
        }

        //-------------------------------------------------------
        // ガチャボールスパイン生成

        private void CreateGachaBallSpine() {

            // スパインを生成
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "mysterybox_gacha_ball", true);
            _gachaBall = NGUITools.AddChild(_spinSpineArea, prefab).GetComponent<SkeletonAnimation>();

            // レイヤーの設定
            MeshRenderer meshRenderer = _gachaBall.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);
            meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder) + (int)SPINE_DEPTH.GACHA_BALL;

            // 位置と大きさを調整
            _gachaBall.transform.localPosition = new Vector3(0f, -640f, 0f);
            _gachaBall.transform.localScale = new Vector3(100f, 100f, 1f);

            // アニメーションの完了通知時のコールバック関数を登録
            _gachaBall.state.Complete += new Spine.AnimationState.TrackEntryDelegate(GachaBallAnimationFinished);
        }

        // アニメーションの完了通知時のコールバック関数
        private void GachaBallAnimationFinished(TrackEntry trackEntry) {

            if (trackEntry == null) {
                return;
            }

            if (trackEntry.animation == null) {
                return;
            }

            if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BALL_INTRO) {

                // ガチャボールイントロアニメ終了
                // アイドルアニメーション設定
                _gachaBall.state.SetAnimation(1, SPINE_ANIM_NAME_GACHA_BALL_IDLE, true);

            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BALL_IDLE) {
            }

        }

        //-------------------------------------------------------
        // ガチャボタンスパイン生成

        private void CreateGachaButtonSpine() {

            // スパインを生成
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "mysterybox_gacha_button", true);
            _gachaButton = NGUITools.AddChild(_spinSpineArea, prefab).GetComponent<SkeletonAnimation>();

            // レイヤーの設定
            MeshRenderer meshRenderer = _gachaButton.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);
            meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder) + (int)SPINE_DEPTH.GACHA_BUTTON;

            // 位置と大きさを調整
            _gachaButton.transform.localPosition = new Vector3(0f, -640f, 0f);
            _gachaButton.transform.localScale = new Vector3(100f, 100f, 1f);

            // アニメーションの完了通知時のコールバック関数を登録
            _gachaButton.state.Complete += new Spine.AnimationState.TrackEntryDelegate(GachaButtonAnimationFinished);
        }

        // アニメーションの完了通知時のコールバック関数
        private void GachaButtonAnimationFinished(TrackEntry trackEntry) {

            if (trackEntry == null) {
                return;
            }

            if (trackEntry.animation == null) {
                return;
            }

            // The collider becomes active only here, so taps before the button intro ends have
            // nothing to hit; the touch branch further down then moves the button into its
            // touch-idle loop on track 3.
            if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BUTTON_INTRO) {

                // ガチャボタンイントロアニメ終了
                // アイドルアニメーション設定
                _gachaButton.state.SetAnimation(1, SPINE_ANIM_NAME_GACHA_BUTTON_IDLE, true);

                // ボタンコリジョン有効化
                _gachaButtonCollider.SetActive(true);

            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BUTTON_IDLE) {
            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BUTTON_TOUCH) {

                // ボタンタッチアニメ終了
                // ボタンタッチ後アイドルアニメ設定
                _gachaButton.state.SetAnimation(3, SPINE_ANIM_NAME_GACHA_BUTTON_TOUCH_IDLE, true);

            } else if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_BUTTON_TOUCH_IDLE) {
            }
        }

        //-------------------------------------------------------
        // ガチャボタンタップ時の挙動

        void OnGachaButtonClicked() {

            // Disabling the tween stops the sweep, so the touch animation plays from the tongs'
            // current horizontal position.
            TweenPosition tweenPosition = _gachaTongs.gameObject.GetComponent<TweenPosition>();
            tweenPosition.enabled = false;

            // ボタンコリジョン無効化
            _gachaButtonCollider.SetActive(false);

            // アニメーション再生
            _gachaTongs.state.SetAnimation(2, SPINE_ANIM_NAME_GACHA_TONGS_TOUCH, false);
            // Both touch animations go on track 2, above the idle loops on track 1, and play once;
            // the tongs touch is expected to raise "finishlight", and the button's completion
            // switches it to touch-idle.
            _gachaButton.state.SetAnimation(2, SPINE_ANIM_NAME_GACHA_BUTTON_TOUCH, false);

            // 効果音再生
            SoundManager.instance.StopSound("costume_hook");
            // The hook sound from the end of the tongs intro is replaced by the one-shot tap
            // sound.
            SoundManager.instance.PlaySound("costume_hook_b", false);
        }

        //-------------------------------------------------------
        // 光回転スパイン生成

        private void CreateGachaFinishLightSpine() {

            // スパインを生成
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "mysterybox_gacha_finishlight", true);
            // Created on demand by the tongs event rather than in Show, at depth 5 above the
            // button; its creation also plays the capsule-get sound.
            _gachaFinishLight = NGUITools.AddChild(_spinSpineArea, prefab).GetComponent<SkeletonAnimation>();

            // レイヤーの設定
            MeshRenderer meshRenderer = _gachaFinishLight.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);
            meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder) + (int)SPINE_DEPTH.GACHA_FINISH_LIGHT;

            // 位置と大きさを調整
            _gachaFinishLight.transform.localPosition = new Vector3(0f, -640f, 0f);
            _gachaFinishLight.transform.localScale = new Vector3(100f, 100f, 1f);

            // アニメーションの完了通知時のコールバック関数を登録
            _gachaFinishLight.state.Complete += new Spine.AnimationState.TrackEntryDelegate(GachaFinishLightAnimationFinished);

            // 効果音再生
            SoundManager.instance.PlaySound("costume_capsule_get", false);
        }

        // アニメーションの完了通知時のコールバック関数
        private void GachaFinishLightAnimationFinished(TrackEntry trackEntry) {

            if (trackEntry == null) {
                return;
            }

            if (trackEntry.animation == null) {
                return;
            }

            if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_FINISH_LIGHT) {

                // 光回転終わり
                // ガチャ結果（アイテム）表示スパイン生成
                ShowGachaRewardSpine();
            }
        }

        //-------------------------------------------------------
        // ガチャ報酬演出スパイン表示

        private void ShowGachaRewardSpine() {

            // The finish callback is set before PlayForward so CreateGachaRewardSpine runs when
            // the fade ends; the panel is activated right after the fade starts.
            TweenAlpha tweenAlpha = _whiteDim.GetComponent<TweenAlpha>();
            tweenAlpha.SetOnFinished(() => {

                CreateGachaRewardSpine();
            });
            tweenAlpha.PlayForward();

            _whiteDim.SetActive(true);
        }

        //-------------------------------------------------------
        // ガチャ報酬演出スパイン生成

        private void CreateGachaRewardSpine() {

            // 子リセット
            NGUITools.DestroyChildren(_spinSpineArea.transform);

            // スパインを生成
            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("world", "mysterybox_gacha_reward", true);
            // DestroyChildren above removes body, tongs, ball, button and finish light, so the
            // reward skeleton is the only child left in the spine area.
            _gachaReward = NGUITools.AddChild(_spinSpineArea, prefab).GetComponent<SkeletonAnimation>();

            // レイヤーの設定
            MeshRenderer meshRenderer = _gachaReward.GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerName = CostumeInspector.instance.GetCostumeSortingLayerName(_rootPanel.sortingLayerName);
            // Depth 6 puts the reward above every other part.
            meshRenderer.sortingOrder = CostumeInspector.instance.GetCostumeSortingOrder(_rootPanel.sortingOrder) + (int)SPINE_DEPTH.GACHA_REWARD;

            // 位置と大きさを調整
            _gachaReward.transform.localPosition = new Vector3(0f, -640f, 0f);
            _gachaReward.transform.localScale = new Vector3(100f, 100f, 1f);

            // アニメーションの完了通知時のコールバック関数を登録
            _gachaReward.state.Complete += new Spine.AnimationState.TrackEntryDelegate(GachaRewardAnimationFinished);

            // アニメーションイベント時のコールバック関数を登録
            _gachaReward.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(GachaRewardAnimationEvent);
        }

        // アニメーションの完了通知時のコールバック関数
        private void GachaRewardAnimationFinished(TrackEntry trackEntry) {

            if (trackEntry == null) {
                return;
            }

            if (trackEntry.animation == null) {
                return;
            }

            // Only the reward animation's own completion opens the result screen.
            if (trackEntry.animation.name == SPINE_ANIM_NAME_GACHA_REWARD) {

                // ガチャ報酬表示
                ShowReward();
            }
        }

        // アニメーションイベント時のコールバック関数
        private void GachaRewardAnimationEvent(TrackEntry trackEntry, Spine.Event spineEvent) {

            // The "sfx_boom" event inside the reward animation sets when the capsule-open sound
            // plays.
            if (spineEvent.Data.Name == "sfx_boom") {

                // 効果音再生
                SoundManager.instance.PlaySound("costume_capsule_open", false);
            }
        }
         
        //-------------------------------------------------------
        // ガチャ結果表示画面を生成（ガチャ演出スパインの一番上に表示）

        private void ShowReward() {
            // Hides one previous layer and passes on the product and purchase result, followed by
            // false and null in the third and fourth slots.
            SceneManager.instance.ShowLayer("MysterySpinResultLayer", SceneManager.HidePrevLayerType.ONE,
                new object[] { _product, _purchaseResult, false, null});
        }

        //-------------------------------------------------------
        // このレイヤーを閉じる

        private void Close(){
            // Return path used when Initialize receives no parameters.
            SceneManager.instance.ShowLayer("SpecialShopLayer", SceneManager.HidePrevLayerType.ONE);
        }
    }
}
