/*
 * Shows the detail popup for one system or gift post. Initialize reads the post, the owning
 * PostLayer, the post's index and an optional pet list from the parameter array, then starts Show,
 * which fills the title, icon, description and up to four reward slots according to the post type
 * before displaying the layer. Closing reports the index back to the PostLayer as received, hides
 * the layer, and for MATCH_GIFT posts follows with a pet spin result or a premium pet spin coupon
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using UnityEngine.UI;

namespace Zenletia.World {
    public class SystemPostInfoLayer : LayerManager {
        private UISprite _itemIcon;
        private UILabel _title;
        private UILabel _contentDesc;
        private Post _post;
        private PostLayer _postLayer;
        private int _index;

        /// <summary>
        /// Reward slots named Item1 to Item4, found and hidden in GetRefObject; Show activates one
        /// per attachment. REWARD_ITEM_COUNT is a const, so the initializer can use it even though
        /// it is declared below.
        /// </summary>
        private GameObject[] _rewardItems = new GameObject[REWARD_ITEM_COUNT];
        private const int REWARD_ITEM_COUNT = 4;

        /// <summary>
        /// Pets from param[3]; when it holds any, Close shows them as a pet spin result instead of
        /// coupons.
        /// </summary>
        private List<UserPet> pets;

        protected override Vector3 GetInitPosition() {
            return new Vector3(0f, -80f, 0f);
        }

        /// <summary>
        /// The parameter order is fixed: [0] Post, [1] PostLayer, [2] int index, [3]
        /// List&lt;UserPet&gt;. An array shorter than four or a wrong type throws here; a null in
        /// [3] is allowed.
        /// </summary>
        public override void Initialize(object[] param) {
            base.Initialize(param);
            _post = (Post)param[0];
            _postLayer = (PostLayer)param[1];
            _index = (int)param[2];
            pets = (List<UserPet>)param[3];
            StartCoroutine(Show());
        }

        protected override void GetRefObject() {
            var tr = transform;
            _itemIcon = tr.Find("Body/Top/ItemIcon").GetComponent<UISprite>();
            _title = tr.Find("Body/Top/Title").GetComponent<UILabel>();
            _contentDesc = tr.Find("Body/Content/Desc").GetComponent<UILabel>();

            for (int i = 0; i < REWARD_ITEM_COUNT; i++) {
                _rewardItems[i] = tr.Find("Body/Content/RewardItems/Item" + (i + 1)).gameObject;
                _rewardItems[i].SetActive(false);
            }
        }

        protected override void SetActiveStatus() {

        }

        /// <summary>
        /// Polls every 0.01 seconds until _post is set, then fills the content for the post type.
        /// </summary>
        private IEnumerator Show() {
            // Post情報取得まで待つ
            while (_post == null) {
                yield return new WaitForSeconds(.01f);
            }

            // A post type not listed here keeps the prefab's default texts and is still shown.
            switch (_post.postType) {
                // 招待報酬
                case PostType.INVITE_REWARD:
                    _title.text = ScriptLocalization.Get("Text.Post.System.InviteReward");
                    _itemIcon.spriteName = "heart_s";
                    _itemIcon.MakePixelPerfect();
                    _itemIcon.transform.localScale = new Vector3(.8f, .8f, 0f);
                    // Only the first attachment is shown for invite rewards; when it is the only
                    // one, it is centred and scaled to 1.2.
                    if (_post.postAttachments[0] != null) {
                        _contentDesc.text = string.Format(ScriptLocalization.Get("Text.Post.System.InviteReward.Detail"), _post.postAttachments[0].amount);
                        var item0 = _rewardItems[0];
                        item0.SetActive(true);
                        item0.transform.Find("Pet").gameObject.SetActive(false);
                        ItemManager.SetItemIcon(item0.transform.Find("Icon").GetComponent<UISprite>(), _post.postAttachments[0]);
                        var amountText = item0.transform.Find("Amount").GetComponent<UILabel>();
                        amountText.text = string.Format("x{0}", _post.postAttachments[0].amount);
                        if (_post.postAttachments.Count == 1) {
                            item0.transform.localPosition = new Vector3(0f, 0f, 0f);
                            item0.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
                        }
                    }
                    break;
                // アドミンから送られる
                case PostType.ADMIN_SEND:
                    if (!string.IsNullOrEmpty(_post.title)) {
                        Dictionary<string, string> reward = new Dictionary<string, string>();
                        // The title holds a JSON object of string pairs, and only its
                        // "enPostTitle" value is shown; a missing key throws KeyNotFoundException.
                        reward = JsonAliasMapper.ToObject<Dictionary<string, string>>(_post.title);
                        _title.text = reward["enPostTitle"];
                    } else {
                        _title.text = ScriptLocalization.Get("Text.Post.System.AdminSend");
                    }

                    if (!string.IsNullOrEmpty(_post.content)) {
                        Dictionary<string, string> reward = new Dictionary<string, string>();
                        reward = JsonAliasMapper.ToObject<Dictionary<string, string>>(_post.content);
                        // The description is replaced only when a LANGUAGE preference is saved,
                        // and it always comes from the "enPostContent" value.
                        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("LANGUAGE"))) {
                            string language = PlayerPrefs.GetString("LANGUAGE");
                            _contentDesc.text = reward["enPostContent"];
                        }
                    }

                    // When the raw content equals the localized default admin text, the label is
                    // centred and moved to y -83.
                    if (_post.content == ScriptLocalization.Get("Text.Post.System.AdminSend.Content")) {
                        _contentDesc.pivot = UIWidget.Pivot.Center;
                        _contentDesc.transform.localPosition = new Vector3(0, -83, 0);
                    }

                    if (_post.postIconType == "MATCH_GIFT") {
                        _itemIcon.spriteName = "list_present_btn_2";
                    } else {
                        _itemIcon.spriteName = "present";
                    }
                    _itemIcon.MakePixelPerfect();

                    // Layout by attachment count: one is centred at scale 1.2, two sit at x -60
                    // and 60, three at -120, 0 and 120, and four keep their prefab positions.
                    if (_post.postAttachments != null) {
                        for (int i = 0; i < _post.postAttachments.Count; i++) {
                            var item = _rewardItems[i];
                            item.SetActive(true);
                            var icon = item.transform.Find("Icon").GetComponent<UISprite>();
                            var amountText = item.transform.Find("Amount").GetComponent<UILabel>();
                            var petTex = item.transform.Find("Pet").GetComponent<UITexture>();

                            // A pet value of -1 marks a plain item shown with its item icon; any
                            // other value is a pet id whose medium texture replaces the icon.
                            if (_post.postAttachments[i].pet == -1) {
                                ItemManager.SetItemIcon(icon, _post.postAttachments[i]);
                                icon.gameObject.SetActive(true);
                                petTex.gameObject.SetActive(false);
                            } else {
                                petTex.mainTexture = PetInspector.instance.GetTextureMedium(PetInspector.instance.GetPetInfo(_post.postAttachments[i].pet, true).petString);
                                icon.gameObject.SetActive(false);
                                petTex.gameObject.SetActive(true);
                            }
                            amountText.text = string.Format("x{0}", _post.postAttachments[i].amount);

                            if (_post.postAttachments.Count == 1) {
                                item.transform.localPosition = new Vector3(0f, 0f, 0f);
                                item.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
                            } else if (_post.postAttachments.Count == 2) {
                                if (i == 0) {
                                    item.transform.localPosition = new Vector3(-60f, 0f, 0f);
                                } else {
                                    item.transform.localPosition = new Vector3(60f, 0f, 0f);
                                }
                            } else if (_post.postAttachments.Count == 3) {
                                if (i == 0) {
                                    item.transform.localPosition = new Vector3(-120f, 0f, 0f);
                                } else if (i == 1) {
                                    item.transform.localPosition = new Vector3(0f, 0f, 0f);
                                } else {
                                    item.transform.localPosition = new Vector3(120f, 0f, 0f);
                                }
                            }
                        }
                    }
                    break;
                case PostType.GIFT:
                case PostType.GIFT_REPLY:
                    // Gift posts and gift replies share everything below except the title text.
                    if (_post.postType == PostType.GIFT) {
                        _title.text = ScriptLocalization.Get("Text.Post.Social.SentGift.Title");
                    } else {
                        _title.text = ScriptLocalization.Get("Text.Post.Social.GiftReply.Title");
                    }

                    if (!string.IsNullOrEmpty(_post.content)) {
                        Dictionary<string, string> reward = new Dictionary<string, string>();
                        reward = JsonAliasMapper.ToObject<Dictionary<string, string>>(_post.content);
                        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("LANGUAGE"))) {
                            string language = PlayerPrefs.GetString("LANGUAGE");
                            _contentDesc.text = reward["enPostContent"];
                        }
                    }

                    if (_post.content == ScriptLocalization.Get("Text.Post.System.AdminSend.Content")) {
                        _contentDesc.pivot = UIWidget.Pivot.Center;
                        _contentDesc.transform.localPosition = new Vector3(0, -83, 0);
                    }

                    // A set postIconType names a sprite in the GiftShop01Atlas; without it the
                    // "present" sprite from the ItemAtlas is used, and both atlases are loaded
                    // from the "world" bundle.
                    if (!string.IsNullOrEmpty(_post.postIconType)) {
                        _itemIcon.atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "GiftShop01Atlas", true);
                        _itemIcon.spriteName = _post.postIconType;
                    } else {
                        _itemIcon.atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "ItemAtlas", true);
                        _itemIcon.spriteName = "present";
                    }
                    _itemIcon.MakePixelPerfect();

                    if (_post.postAttachments != null) {
                        for (int i = 0; i < _post.postAttachments.Count; i++) {
                            var item = _rewardItems[i];
                            item.SetActive(true);
                            var icon = item.transform.Find("Icon").GetComponent<UISprite>();
                            var amountText = item.transform.Find("Amount").GetComponent<UILabel>();
                            var petTex = item.transform.Find("Pet").GetComponent<UITexture>();

                            if (_post.postAttachments[i].pet == -1) {
                                ItemManager.SetItemIcon(icon, _post.postAttachments[i]);
                                icon.gameObject.SetActive(true);
                                petTex.gameObject.SetActive(false);
                            } else {
                                petTex.mainTexture = PetInspector.instance.GetTextureMedium(PetInspector.instance.GetPetInfo(_post.postAttachments[i].pet, true).petString);
                                icon.gameObject.SetActive(false);
                                petTex.gameObject.SetActive(true);
                            }
                            amountText.text = string.Format("x{0}", _post.postAttachments[i].amount);

                            if (_post.postAttachments.Count == 1) {
                                item.transform.localPosition = new Vector3(0f, 0f, 0f);
                                item.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
                            } else if (_post.postAttachments.Count == 2) {
                                if (i == 0) {
                                    item.transform.localPosition = new Vector3(-60f, 0f, 0f);
                                } else {
                                    item.transform.localPosition = new Vector3(60f, 0f, 0f);
                                }
                            } else if (_post.postAttachments.Count == 3) {
                                if (i == 0) {
                                    item.transform.localPosition = new Vector3(-120f, 0f, 0f);
                                } else if (i == 1) {
                                    item.transform.localPosition = new Vector3(0f, 0f, 0f);
                                } else {
                                    item.transform.localPosition = new Vector3(120f, 0f, 0f);
                                }
                            }
                        }
                    }
                    break;
            }
            // The two-argument Show overload, not this coroutine, displays the layer once the
            // content is filled.
            Show(null, null);
        }

        /// <summary>
        /// Ok does the same as closing, so the post is also marked as received.
        /// </summary>
        private void Ok() {
            Close();
        }

        /// <summary>
        /// The post is reported as received before the layer hides, and the follow-up runs in the
        /// hide callback. For MATCH_GIFT, a non-empty pet list shows the spin result and stops
        /// there. Otherwise, received attachments of type 9 are summed as premium pet spin coupons:
        /// two such attachments of 1 and 2 give one popup with amount 3, parented under the
        /// PostLayer.
        /// </summary>
        private void Close() {
            _postLayer.ReceivePost(_index);
            SceneManager.instance.HideLayer(() => {
                //マッチギフト
                if (_post.postIconType == "MATCH_GIFT") {
                    if (pets != null && pets.Count > 0) {
                        //ペット
                        ZenleTiaUtils.ShowPetSpinResult(pets);
                        return;
                    }
                    //ペットスピンのチケット
                    if (_post.receivedAttachments != null && _post.receivedAttachments.Count > 0) {
                        GoodsType couponType = GoodsType.NONE;
                        int count = 0;
                        for (int i = 0; i < _post.receivedAttachments.Count; i++) {
                            if (_post.receivedAttachments[i].attachmentType == 9) {
                                couponType = GoodsType.PREMIUM_PET_SPIN_COUPON;
                                count += _post.receivedAttachments[i].amount;
                            }
                        }

                        if (couponType == GoodsType.PREMIUM_PET_SPIN_COUPON) {
                            Goods coupons = new Goods(){goodsType = couponType,amount = count};
                            GameObject getItem = NGUITools.AddChild(_postLayer.gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("world", "GetItemPopup", true));
                            getItem.GetComponent<GetItemPopup>().ShowPopup(coupons);
                        }
                    }
                }
            });
        }
    }
}
