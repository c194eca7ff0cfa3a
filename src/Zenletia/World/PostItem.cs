/*
 * Shows one entry of a recycled post list and lets the player claim it. Init, Reposition and
 * UpdatePost each store a Post and then call UpdateInfo, which lays out the widgets for the post's
 * PostType and restarts the countdown coroutine. Receive checks the heart cap, blocks repeat taps
 * with isReceiveClicked, and asks for confirmation for some piece attachments before calling
 * ReceivePost. ReceivePost sends social post types through the CFaceBook_Manager re-send request
 * and all other types through ApiRequest.RecvPost, opening a detail layer on success. Helper
 * methods map a post's reason to Growthy log codes, and Order sorts items by index.
 */
namespace Zenletia.World
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Zenletia.Model;
	public class PostItem : ListReuseItem
	{
		// --------------------------------------------------------------------------------
		// 親Prefab(PostLayer)の保存
		private PostLayer postLayer;
		// フレンド情報の見た目
		public GameObject friendInfo;
		// プレゼント情報の見た目
		public GameObject giftInfo;
		// ユーザープロフィールスクリプト
		public UserProfileUI profileUi;
		// 1行Text
		public UILabel message;
		// ボタンgameObject
		public GameObject friendButton;
		// ボタンgameObject
		public GameObject giftButton;
		// ボタンの見た目
		public UILabel accept;
		// ボタンの見た目
		public UILabel send;
		// プレゼントsprite
		public UISprite present;
		// 警告sprite
		public UISprite key;
		// 警告sprite
		public UISprite heart;
		// アイテムアイコン
		public UISprite itemIcon;
		//--------------------------------------------------------------------------------
		// 本体Postの情報
		private Post post;
		/// <summary>
		/// Set once a claim has started, so repeat taps are ignored. It is cleared by UpdateInfo,
		/// by a cancelled confirmation, and by the cancel and error callbacks, but not by a
		/// successful RecvPost.
		/// </summary>
		private bool isReceiveClicked;
		//--------------------------------------------------------------------------------
		// 残留時間表示関連
		private UILabel remainSeconds;
		/// <summary>
		/// Handle of the running MessageTimer, kept so that UpdateInfo can stop it before starting
		/// a new one and only one countdown writes the label.
		/// </summary>
		private Coroutine coTimer;
		/// <summary>
		/// Row position passed to the detail layers and to postLayer.ReceivePost. It is also the
		/// sort key used by Order. It stays -1 until Init or Reposition sets it.
		/// </summary>
		private int index = -1;
		/// <summary>
		/// Counts remainTime down by one each second and stops after showing 0. A negative start
		/// value leaves the label at "--".
		/// </summary>
		private IEnumerator MessageTimer(int remainTime)
		{
			if( null == remainSeconds )
			{
				// The lookup result is cached, so the child named "Time" is searched for only
				// once. If it is missing, the coroutine ends without changing any text.
				remainSeconds = transform.Find("Time").GetComponent< UILabel >();
			}
			if( null == remainSeconds )
			{
				yield break;
			}
			remainSeconds.text = "--";
			while( -1 < remainTime )
			{
				System.TimeSpan timeSpan = new System.TimeSpan(0,0,remainTime);
				// Uses the hour format up to 23 total hours and the day format above that. For
				// example, 3600 gives TotalHours 1, so the hour format is filled with 1 and 0.
				// 90000 gives 25 hours, so the day format is filled with 1 and 1. 84600 gives 23.5
				// hours, so the day format is filled with 0 and 23.
				if( 23 >= timeSpan.TotalHours )
				{
					remainSeconds.text = string.Format( Zenletia.Support.ScriptLocalization.Get("Text.DateTime.Hour"), timeSpan.Hours, timeSpan.Minutes);
				}
				else
				{
					remainSeconds.text = string.Format( Zenletia.Support.ScriptLocalization.Get("Text.DateTime.Day"),timeSpan.Days, timeSpan.Hours);
				}
				yield return new WaitForSeconds( 1 );
				--remainTime;
			}
		}
		// ================================================================================
		public void Init(int index, Post post, PostLayer postLayer)
		{
			this.index   = index;
			this.post    = post;
			this.postLayer  = postLayer;
			UpdateInfo();
		}
		// ================================================================================
		public void Receive()
		{
			// Posts that add hearts are refused when the heart total is already at the cap. The
			// flag is not set here, so a later tap can try again.
			if (post.postType == PostType.HEART
			|| post.postType == PostType.HEART_REQUEST_REPLY_REWARD
			|| post.postType == PostType.HEART_REQUEST_REPLY
			|| post.postType == PostType.INVITE_REWARD
			|| post.postType == PostType.GIFT_REPLY)
			{
				// The cap is the extended value when the user has heartExtended set, and the basic
				// value otherwise.
				int maxHeart = Zenletia.Support.LocalInfo.instance.User.heartExtended ? Zenletia.Support.SharedData.instance.extendedHeart : Zenletia.Support.SharedData.instance.basicHeart;
				if (maxHeart <= Zenletia.Support.LocalInfo.instance.User.totalHeart)
				{
					SceneManager.instance.ShowLayer("MaxHeartPopupLayer", SceneManager.HidePrevLayerType.NONE);
					return;
				}
			}
			// 二度タップ・時間を置いてタップした時に挙動がおかしくなることへの対応
			if(isReceiveClicked == false)
			{
				isReceiveClicked = true;

				// アイテムの取得確認
				if (post.postAttachments != null && post.postAttachments.Count > 0)
				{
					// Only the first attachment whose type is one of these three piece types
					// triggers the confirmation. Confirming calls ReceivePost, and cancelling
					// clears the flag so the item can be tapped again.
					for (int i = 0; i < post.postAttachments.Count; i++)
					{
						if (post.postAttachments[i].attachmentType == (int)GoodsType.ADVENT_PIECE
						|| post.postAttachments[i].attachmentType == (int)GoodsType.BEGINNING_PIECE
						|| post.postAttachments[i].attachmentType == (int)GoodsType.SIXTY_PLUS_ISLAND_PIECE)
						{
							// The localization key is built from the enum name of the GoodsType,
							// so each piece type needs a matching Text.Post.System.Question entry.
							string messageForConfirm = Zenletia.Support.ScriptLocalization.Get(string.Format("Text.Post.System.Question.{0}", (GoodsType)post.postAttachments[i].attachmentType));
							SceneManager.instance.ShowPopup(Zenletia.Common.PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, messageForConfirm,UIWidget.Pivot.Center , () =>
							{
								ReceivePost();
							}, () =>
							{
									isReceiveClicked = false;
							});
							return;
						}
					}
				}

	            // Reached when there are no attachments or none of them needs confirmation.
	            ReceivePost();
			}
		}

		// ================================================================================
		private void ReceivePost()
		{
			// Called before either request path starts.
			Zenletia.Support.ClientEvents.SaveMoneyDataBeforeAction();

			// The postId table is only sent in the RecvPost branch. The social branch passes the
			// whole Post through m_Re_SendPost instead.
			Hashtable hashTable = new Hashtable();
			hashTable.Add("postId", post.postId);
			if (post.postType == PostType.HEART_REQUEST
			|| post.postType == PostType.HEART
			|| post.postType == PostType.KEY_REQUEST
			|| post.postType == PostType.HEART_REQUEST_REPLY
			|| post.postType == PostType.HEART_REQUEST_REPLY_REWARD)
			{
				// システムpostの場合、プレゼント受け取り時にFBRequestの外部と内部起動で二重requestがでてしまんため対策
				Zenletia.Support.CFaceBook_Manager.instance.m_Re_SendPost = post;
				Zenletia.Support.CFaceBook_Manager.instance.FBAppRequest(Zenletia.Support.CFaceBook_Manager.REQUEST_TYPE.HEART_RE_SEND);
				// Copies the current flag value into the manager after the request has been
				// started.
				Zenletia.Support.CFaceBook_Manager.instance.m_isReceiveClicked = isReceiveClicked;

				Zenletia.Support.CFaceBook_Manager.instance.Re_Send_Request_Cancelled = () =>
				{
					isReceiveClicked = false;
				};
				Zenletia.Support.CFaceBook_Manager.instance.Re_Send_Request_Success = (result) =>
				{
					// The cases match the types in the enclosing if, so every success on this path
					// opens SocialPostInfo_Layer with the post, the parent layer and the row
					// index.
					switch (post.postType)
					{
						case PostType.HEART_REQUEST:
						case PostType.HEART:
						case PostType.KEY_REQUEST:
						case PostType.HEART_REQUEST_REPLY:
						case PostType.HEART_REQUEST_REPLY_REWARD:

						// 詳細情報のレイヤー表示
						SceneManager.instance.ShowLayer("SocialPostInfo_Layer", SceneManager.HidePrevLayerType.NONE, new object[] { post, postLayer, index });
							break;
					}
				};
			}
			else
			{
				Zenletia.Support.ApiRequest.RecvPost(hashTable).Call(
					(_result) =>
					{
						// Only these four types open SystemPostInfoLayer. It receives the post
						// returned by the server and its newPets, not the local copy. Any other
						// type that reaches this path gets no layer, and the flag stays set.
						switch (post.postType)
						{
							case PostType.GIFT:
							case PostType.INVITE_REWARD:
							case PostType.ADMIN_SEND:
							case PostType.GIFT_REPLY:
                            // 詳細情報のレイヤー表示
                            SceneManager.instance.ShowLayer("SystemPostInfoLayer", SceneManager.HidePrevLayerType.NONE, new object[] { _result.post, postLayer, index, _result.newPets });
                            break;
						}
					}
					,
					(Zenletia.Support.ApiErrorType _ApiErrorType) =>
					{
						// Every error clears the flag first, so the item can be tapped again
						// whatever the error type.
						this.isReceiveClicked = false;
						Zenletia.Support.Logger.Debug($"Post Receive Error : {_ApiErrorType}");
						if( Zenletia.Support.ApiErrorType.NO_SUCH_POST == _ApiErrorType )
						{
							// NO_SUCH_POST hands the row index back to postLayer.ReceivePost.
							postLayer.ReceivePost(index);
						}
						else if( Zenletia.Support.ApiErrorType.EXCEED_HEART_LIMIT == _ApiErrorType )
						{
							SceneManager.instance.ShowLayer("MaxHeartPopupLayer", SceneManager.HidePrevLayerType.NONE);
						}
						// 餌が満腹のときは、満腹ポップアップを表示する
						else if ( Zenletia.Support.ApiErrorType.SPIRIT_FEED_ALREADY_MAX == _ApiErrorType)
						{
							SceneManager.instance.ShowPopup(Zenletia.Common.PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, Zenletia.Support.ScriptLocalization.Get("Text.Spirit.FullFeed"));
						}
					},
					null
				);
			}

			// Assigned after either branch, so the failure handler is replaced on every claim,
			// including the RecvPost path. It handles errors the same way as the RecvPost error
			// callback.
			Zenletia.Support.CFaceBook_Manager.instance.Re_Send_Request_Failed = (apiErrorType) =>
			{
				this.isReceiveClicked = false;
				Zenletia.Support.Logger.Debug($"Post Receive Error : {apiErrorType}");
				if( Zenletia.Support.ApiErrorType.NO_SUCH_POST == apiErrorType )
				{
					postLayer.ReceivePost(index);
				}
				else if( Zenletia.Support.ApiErrorType.EXCEED_HEART_LIMIT == apiErrorType )
				{
					SceneManager.instance.ShowLayer("MaxHeartPopupLayer", SceneManager.HidePrevLayerType.NONE);
				}
				// 餌が満腹のときは、満腹ポップアップを表示する
				else if ( Zenletia.Support.ApiErrorType.SPIRIT_FEED_ALREADY_MAX == apiErrorType)
				{
					SceneManager.instance.ShowPopup(Zenletia.Common.PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, Zenletia.Support.ScriptLocalization.Get("Text.Spirit.FullFeed"));
				}
            };
		}
		// ログ送信
		// プレゼントPostを取得した場合にログを送信する
		private void SendGrowthyData(Post post)
		{
			// Count is read directly, so post.postAttachments must not be null here.
			List<PostAttachment> postAttachments = post.postAttachments;
			if (postAttachments.Count > 0)
			{
				GrowthyCode.ITEM_CATEGORY itemcategory = GrowthyCode.ITEM_CATEGORY.NONE;

				for (int i = 0; i < postAttachments.Count; i++)
				{
					// attachmentType is an int. It is turned into its decimal string and parsed
					// back, which gives the GoodsType with that numeric value.
					GoodsType attachment = (GoodsType)System.Enum.Parse(typeof(GoodsType), postAttachments[i].attachmentType.ToString());

					// データテーブルへの送信
					Zenletia.Support.ClientEvents.SendGrowthyGetMoneyData(attachment, GetGrowthyMoneyCode(post), string.Empty);

					string itemId = "";
					// A pet value above -1 marks a pet or costume, logged by its pet id. Otherwise
					// the item id is derived from the goods type.
					if (postAttachments[i].pet > -1)
					{
						// ペット・コステューム
						itemcategory = GrowthyCode.ITEM_CATEGORY.PET;
						itemId = Zenletia.Support.ClientEvents.GetPetId(postAttachments[i].pet);
					}
					else
					{
						// 消費アイテム
						itemcategory = GrowthyCode.ITEM_CATEGORY.CONSUMPTION;
						itemId = Zenletia.Support.ClientEvents.GetItemId(attachment);
					}

					// 二次データテーブルへの送信
					Zenletia.Support.ClientEvents.ItemLog(GetGrowthyItemCode(post), itemcategory, itemId, postAttachments[i].amount, string.Empty);
				}
			}
		}

		/// <summary>
		/// 現在の資産変動理由
		/// </summary>
		private GrowthyCode.MONEY_CODE GetGrowthyMoneyCode(Post post)
		{
			// Maps post.reason to the money-change code. The three login reasons share one code,
			// and the three match reasons share another. Any reason not listed, such as
			// INVITE_REWARD or KEY_REQUEST, falls to G_OPERATOR_REWARD.
			GrowthyCode.MONEY_CODE code = GrowthyCode.MONEY_CODE.NONE;

			switch(post.reason)
			{
				case Reason.CONTINUOUS_LOGIN_EVENT:		// 連続ログイン
				case Reason.CUMULATIVE_LOGIN_EVENT:		// 毎月ログイン
				case Reason.NEW_USER_CUMULATIVE_LOGIN:	// Day1
					code = GrowthyCode.MONEY_CODE.G_ATTENDANCE_REWARD;
					break;
				case Reason.COSTUME_SKILL:
					code = GrowthyCode.MONEY_CODE.G_PRESENT_COSTUME;
					break;
				case Reason.MATCH_WIN_COUNT_REWARD:		//大会(獲得勝数)
				case Reason.MATCH_PLAY_COUNT_REWARD:	//大会(対戦数)
				case Reason.MATCH_RANKING_REWARD:		//大会(週間ランキング)
					code = GrowthyCode.MONEY_CODE.G_BATTLE_RANKING_REWARD;
					break;
				case Reason.RANKING_CHECK_REWARD:		//先週のランキング(毎週月曜日にチェックするランキングの結果)報酬
					code = GrowthyCode.MONEY_CODE.G_LASTWEEK_RANKING_REWARD;
					break;
				default:
					code = GrowthyCode.MONEY_CODE.G_OPERATOR_REWARD;
					break;
			}

			return code;
		}

		/// <summary>
		/// 現在のアイテム変動理由
		/// </summary>
		private GrowthyCode.ITEM_CODE GetGrowthyItemCode(Post post)
		{
			// Item-change version of the mapping above. Unlike the money mapping, both
			// INVITE_REWARD and KEY_REQUEST map to SOCIAL_REWARD here. Unlisted reasons become
			// EVENT_ADMIN.
			GrowthyCode.ITEM_CODE code = GrowthyCode.ITEM_CODE.NONE;
			switch (post.reason)
			{
				case Reason.CONTINUOUS_LOGIN_EVENT:		// 連続ログイン
				case Reason.CUMULATIVE_LOGIN_EVENT:		// 毎月ログイン
				case Reason.NEW_USER_CUMULATIVE_LOGIN:	// Day1
					code = GrowthyCode.ITEM_CODE.DAILY_ATTENDANCE_REWARD;
					break;
				case Reason.INVITE_REWARD:				// ソーシャル機能報酬
					code = GrowthyCode.ITEM_CODE.SOCIAL_REWARD;
					break;
				case Reason.COSTUME_SKILL:
					code = GrowthyCode.ITEM_CODE.COSTUME_REWARD;
					break;
				case Reason.MATCH_WIN_COUNT_REWARD:		//大会(獲得勝数)
				case Reason.MATCH_PLAY_COUNT_REWARD:	//大会(対戦数)
				case Reason.MATCH_RANKING_REWARD:		//大会(週間ランキング)
					code = GrowthyCode.ITEM_CODE.BATTLE_RANKING_REWARD;
					break;
				case Reason.RANKING_CHECK_REWARD:		//先週のランキング(毎週月曜日にチェックするランキングの結果)報酬
					code = GrowthyCode.ITEM_CODE.LASTWEEK_RANKING_REWARD;
					break;
				case Reason.KEY_REQUEST:
					code = GrowthyCode.ITEM_CODE.SOCIAL_REWARD;
					break;
                default:
					code = GrowthyCode.ITEM_CODE.EVENT_ADMIN;
					break;
			}

			return code;
		}


		// ================================================================================
		public void UpdatePost(Post post)
		{
			// Unlike Init and Reposition, this also reloads the profile picture straight away.
			this.post = post;
			UpdateInfo();
			ShowPicture();
		}
		// ================================================================================
		public override void UpdateInfo()
		{
			// Redrawing for a new post always re-enables claiming.
			isReceiveClicked = false;

			if (post.sender != null)
			{
				// profileUrl keeps its previous value when the post has no sender. ShowPicture
				// only loads it for the sender-based types.
				profileUrl = post.sender.pictureUrl;
			}

			switch (post.postType)
			{
				// Each social type reads post.sender.displayName, so these posts must carry a
				// sender. HEART and both reply types show accept, while the two request types show
				// send.
				case PostType.HEART:
					ShowFriendInfo();
					heart.gameObject.SetActive(true);
					key.gameObject.SetActive(false);
					present.gameObject.SetActive(false);
					accept.gameObject.SetActive(true);
					send.gameObject.SetActive(false);
					DisplayName(post.sender.displayName);

					message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.SentHeart");
					break;
				case PostType.HEART_REQUEST:
					ShowFriendInfo();
					heart.gameObject.SetActive(true);
					key.gameObject.SetActive(false);
					present.gameObject.SetActive(false);
					accept.gameObject.SetActive(false);
					send.gameObject.SetActive(true);
					DisplayName(post.sender.displayName);

					message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.AskedHeart");
					break;
				case PostType.HEART_REQUEST_REPLY:
					ShowFriendInfo();
					heart.gameObject.SetActive(true);
					key.gameObject.SetActive(false);
					present.gameObject.SetActive(false);
					accept.gameObject.SetActive(true);
					send.gameObject.SetActive(false);
					DisplayName(post.sender.displayName);

					message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.SentHeart");
					break;
				case PostType.HEART_REQUEST_REPLY_REWARD:
					ShowFriendInfo();
					heart.gameObject.SetActive(true);
					key.gameObject.SetActive(false);
					present.gameObject.SetActive(false);
					accept.gameObject.SetActive(true);
					send.gameObject.SetActive(false);
					DisplayName(post.sender.displayName);

					message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.SentHeart");
					break;
				case PostType.KEY_REQUEST:
					ShowFriendInfo();
					heart.gameObject.SetActive(false);
					key.gameObject.SetActive(true);
					present.gameObject.SetActive(false);
					accept.gameObject.SetActive(false);
					send.gameObject.SetActive(true);
					DisplayName(post.sender.displayName);

					message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.AskedKey");
					break;
				// Gift posts show the gift panel and also the friend button.
				case PostType.GIFT:
				case PostType.GIFT_REPLY:
					friendInfo.SetActive(false);
					friendButton.SetActive(true);
					giftInfo.SetActive(true);
					giftButton.SetActive(false);
					heart.gameObject.SetActive(false);
					key.gameObject.SetActive(false);
					present.gameObject.SetActive(true);
					accept.gameObject.SetActive(true);
					send.gameObject.SetActive(false);
					DisplayName(Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.SentGift.Title"));
					// The title is a JSON object, and the value under "enPostTitle" is shown
					// regardless of the language setting. A title without that key makes the
					// indexer throw.
					if (!string.IsNullOrEmpty(post.title))
					{
						// 英語用のタイトル出し分け
						Dictionary<string, string> str = new Dictionary<string, string>();

						str = Zenletia.Support.JsonAliasMapper.ToObject<Dictionary<string,string >>(post.title);

						message.text = str["enPostTitle"];
					}
					else
					{
						message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.Social.SentGift");
					}

					// Only GIFT with an icon type uses GiftShop01Atlas, with the sprite named by
					// postIconType. GIFT_REPLY and icon-less gifts use ItemAtlas with "present".
					if ( post.postType == PostType.GIFT && !string.IsNullOrEmpty(post.postIconType ))
					{
						itemIcon.atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "GiftShop01Atlas", true);
						itemIcon.spriteName = post.postIconType;
					}
					else
					{
						itemIcon.atlas = AssetBundleManager.instance.LoadFrom<UIAtlas>("world", "ItemAtlas", true);
						itemIcon.spriteName = "present";
					}
					
					itemIcon.MakePixelPerfect();
					break;
				case PostType.INVITE_REWARD:
					// INVITE_REWARD and ADMIN_SEND set neither the atlas nor the heart, key,
					// present, accept and send widgets. Those keep whatever state an earlier post
					// left on this reused item.
					ShowGiftInfo();
					DisplayName(Zenletia.Support.ScriptLocalization.Get("Text.Title"));
					message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.System.InviteReward");
					itemIcon.spriteName = "heart_s";
					itemIcon.MakePixelPerfect();
					// 招待ボタンと大きさを合わせる
					itemIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0);
					break;
				case PostType.ADMIN_SEND:
					ShowGiftInfo();
					DisplayName(Zenletia.Support.ScriptLocalization.Get("Text.Title"));
					if (!string.IsNullOrEmpty(post.title))
					{
						// 英語用のタイトル出し分け
						Dictionary<string, string> str = new Dictionary<string, string>();

						str = Zenletia.Support.JsonAliasMapper.ToObject<Dictionary<string,string >>(post.title);

						// The English title is used only when the "LANGUAGE" player preference is
						// non-empty. Otherwise the localized admin text is shown.
						if (!(System.String.IsNullOrEmpty(PlayerPrefs.GetString("LANGUAGE"))))
                        {
                            message.text = str["enPostTitle"];
                        }
                        else
                        {
                            message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.System.AdminSend");
                        }
					}
					else
					{
						message.text = Zenletia.Support.ScriptLocalization.Get("Text.Post.System.AdminSend");
					}
					// "MATCH_GIFT" selects a different list sprite. Any other icon type shows
					// "present".
					if (post.postIconType == "MATCH_GIFT")
					{
						itemIcon.spriteName = "list_present_btn_2";
					}
					else
					{
						itemIcon.spriteName = "present";
					}
					itemIcon.MakePixelPerfect();
					break;
			}

			// A post type not listed above changes no widgets but still gets a fresh countdown.
			if( null != coTimer )
			{
				StopCoroutine( coTimer );
				coTimer = null;
			}
			// The remaining time is truncated to whole seconds before counting starts.
			coTimer = StartCoroutine( MessageTimer( (int)post.remainSeconds ) );
		}
		// ================================================================================
		public override void Reposition(int index, object post)
		{
			// The list calls this when a recycled row is bound to another entry. The object must
			// be a Post, or the cast throws.
			this.post = (Post)post;
			this.index   = index;

			this.UpdateInfo();
		}
		// ================================================================================
		public override void ShowPicture()
		{
			// Inactive rows skip the load. Only the sender-based types load a photo, so
			// INVITE_REWARD and ADMIN_SEND keep the texture already on picture.
			if (this.gameObject.activeSelf)
			{
				switch (post.postType)
				{
					case PostType.HEART_REQUEST:
					case PostType.HEART:
					case PostType.KEY_REQUEST:
					case PostType.GIFT:
					case PostType.HEART_REQUEST_REPLY:
					case PostType.HEART_REQUEST_REPLY_REWARD:
					case PostType.GIFT_REPLY:
						Zenletia.Support.ProfilePhotoManager.instance.LoadPhoto(profileUrl, this.picture.GetComponent<UITexture>());
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Sets the friend layout and refreshes the profile panel from post.lineFriend, so post
		/// must already be assigned.
		/// </summary>
		public void ShowFriendInfo()
		{
			friendInfo.SetActive(true);
			friendButton.SetActive(true);
			giftInfo.SetActive(false);
			giftButton.SetActive(false);
			profileUi.Refresh(post.lineFriend);
		}

		/// <summary>
		/// Sets the gift layout used by the system reward types.
		/// </summary>
		public void ShowGiftInfo()
		{
			friendInfo.SetActive(false);
			friendButton.SetActive(false);
			giftInfo.SetActive(true);
			giftButton.SetActive(true);
		}
		// ================================================================================
		public int GetIndex()
		{
			return index;
		}
		// ================================================================================
		static public int Order(PostItem item1, PostItem item2)
		{
			if (item1.index < item2.index)
				return -1;
			else if (item1.index == item2.index)
				return 0;
			return 1;
		}
		// ================================================================================
	}
}
