using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	/// <summary>
	/// A treasure piece just won (medal slot, pet exploration...): the piece, the treasure's name,
	/// the pieces gathered toward the next level, a level-up and, when the piece opened a treasure
	/// box, the goods in it. Opened with { TreasurePieceResult, onClose, the caller's name }; OK closes
	/// it and runs onClose.
	/// </summary>
	public class TreasureResultLayer : LayerManager
	{
		private UITexture pieceTexture;
		private UILabel nameLabel;
		private UILabel pieceLabel;
		private UIProgressBar pieceBar;
		private GameObject levelUp;
		private UILabel levelLabel;
		private GameObject rewardObject;
		private ItemInfoUI rewardItem;

		private TreasurePieceResult result;
		private Action onClose;

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			result = (TreasurePieceResult)param[0];
			onClose = param.Length > 1 ? param[1] as Action : null;

			string id = result.treasureId;
			pieceTexture.mainTexture = TreasureInspector.instance.GetTextureFragment(id);
			nameLabel.text = TreasureInspector.instance.GetTreasureFragmentName(id);

			int need = result.piece + result.nextRemainPiece;
			pieceLabel.text = result.nextRemainPiece > 0 ? result.piece + "/" + need : "MAX";
			pieceBar.value = need > 0 ? (float)result.piece / need : 1f;

			levelUp.SetActive(result.levelUpgrade);
			levelLabel.text = "Lv." + result.level;

			bool hasReward = result.openTreasureBox && result.rewardGood != null;
			rewardObject.SetActive(hasReward);
			if (hasReward)
				rewardItem.Refresh(result.rewardGood);

			SharedData.instance.lastObtainedTreasureID = id;
			SoundManager.instance.PlaySound(result.levelUpgrade ? "treasure_unlock" : "treasure_get", false);
			Show(null, null);
		}

		protected override void GetRefObject()
		{
			pieceTexture = transform.Find("Body/Piece").GetComponent<UITexture>();
			nameLabel = transform.Find("Body/Name").GetComponent<UILabel>();
			pieceLabel = transform.Find("Body/Gauge/Count").GetComponent<UILabel>();
			pieceBar = transform.Find("Body/Gauge").GetComponent<UIProgressBar>();
			levelUp = transform.Find("Body/LevelUp").gameObject;
			levelLabel = transform.Find("Body/Level").GetComponent<UILabel>();
			rewardObject = transform.Find("Body/Reward").gameObject;
			rewardItem = rewardObject.GetComponent<ItemInfoUI>();
		}

		void OnClickOk()
		{
			SceneManager.instance.HideLayer(onClose);
		}
	}
}
