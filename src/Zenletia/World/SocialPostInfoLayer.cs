/*
 * Shows a single social post in a popup. Initialize takes the post, the owning PostLayer and the
 * post's index, then a coroutine picks the message text and icon by post type before showing the
 * layer. Closing hides the layer and then either reloads the PostLayer for heart requests or tells
 * it to receive the post at the stored index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Menu;
using Zenletia.Support;

namespace Zenletia.World
{
	public class SocialPostInfoLayer : LayerManager
	{
		public UISprite key;
		public UISprite gift;
		public UISprite heart;
		public UISprite heartMax;

		public UILabel content;

		Post post;
		PostLayer postLayer;
		int index;

		public SocialPostInfoLayer()
		{
		}
		
		void OnEnable()
		{
		}

		/// <summary>
		/// Hides every icon and clears the text so a reused instance starts blank, since Display
		/// only turns icons on.
		/// </summary>
		void OnDisable()
		{
			key.gameObject.SetActive(false);
			gift.gameObject.SetActive(false);
			heart.gameObject.SetActive(false);
			heartMax.gameObject.SetActive(false);
			content.text = string.Empty;
		}

		protected override Vector3 GetInitPosition() {
			return new Vector3(0, -150, 0);
		}

		/// <summary>
		/// param must hold a Post, a PostLayer and an int index, in that order.
		/// </summary>
		public override void Initialize(params object[] param) {
			base.Initialize(param);

			post = (Post)param[0];
			postLayer = (PostLayer)param[1];
			index = (int)param[2];

			Show();
		}

		private void Show() {
			StartCoroutine(Display());
		}
		
		private IEnumerator Display() {
			// post is set before Show runs, so on this Initialize path the wait passes at once.
			while(post == null)
				yield return new WaitForSeconds(0.01f);
			
			// Heart, heart-reply and reply-reward posts share the accept-heart text and the heart
			// icon; unlisted types get no icon and no new text.
			switch(post.postType) {
				case PostType.HEART :
					ZenleTiaUtils.DisplayName(content, string.Format(ScriptLocalization.Get("Text.Post.Social.AcceptHeart"), post.sender.displayName));
					heart.gameObject.SetActive(true);
					break;
				case PostType.HEART_REQUEST :
					ZenleTiaUtils.DisplayName(content, string.Format(ScriptLocalization.Get("Text.Post.Social.Accpet.RequestHeart"), post.sender.displayName));
					heart.gameObject.SetActive(true);
					break;
				case PostType.HEART_REQUEST_REPLY :
					ZenleTiaUtils.DisplayName(content, string.Format(ScriptLocalization.Get("Text.Post.Social.AcceptHeart"), post.sender.displayName));
					heart.gameObject.SetActive(true);
					break;
				case PostType.HEART_REQUEST_REPLY_REWARD :
					ZenleTiaUtils.DisplayName(content, string.Format(ScriptLocalization.Get("Text.Post.Social.AcceptHeart"), post.sender.displayName));
					heart.gameObject.SetActive(true);
					break;
				case PostType.KEY_REQUEST :
					ZenleTiaUtils.DisplayName(content, string.Format(ScriptLocalization.Get("Text.Post.Social.Accept.RequestKey"), post.sender.displayName));
					key.gameObject.SetActive(true);
					break;
				case PostType.GIFT :
					content.text = ScriptLocalization.Get("");
					gift.gameObject.SetActive(true);
					break;
			}
			
			Show(null, null);
        }

		private void Ok() {
			Close();
		}

		private void Close() {
			SceneManager.instance.HideLayer(() => {
				// Heart requests make the PostLayer reload; every other type receives only the
				// post at the stored index.
				if(post.postType == PostType.HEART_REQUEST) {
					postLayer.Reload();
				}
				else {
					postLayer.ReceivePost(index);
				}
			});
		}
	}
}
