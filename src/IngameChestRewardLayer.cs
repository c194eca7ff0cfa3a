using System.Collections;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Game;
using Zenletia.Model;

/// <summary>
/// The reward of an opened treasure chest (goods or a pet), shown after its piece; closing it
/// moves the result sequence on.
/// </summary>
public class IngameChestRewardLayer : LayerManager
{
	private GameManager gameManager;
	private TreasurePieceResult treasurePieceResult;
	private GameObject itemObject;
	private GameObject petObject;
	private UISprite resultItemSprite;
	private UILabel resultItemName;
	private bool initialized = false;

	protected override void GetRefObject()
	{
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		itemObject = transform.Find("ResultItem").gameObject;
		petObject = transform.Find("ResultPet").gameObject;
		resultItemSprite = transform.Find("ResultItem/Item").GetComponent<UISprite>();
		resultItemName = transform.Find("ResultItem/Description").GetComponent<UILabel>();
		itemObject.SetActive(false);
		petObject.SetActive(false);
	}

	public override void Initialize(object[] param)
	{
		base.Initialize(param);

		if (param.Length > 0 && param[0] is TreasurePieceResult)
		{
			treasurePieceResult = param[0] as TreasurePieceResult;
			initialized = true;
		}
		else
		{
			Close();
		}
	}

	IEnumerator Start()
	{
		// Initialize may run after Start begins, so this waits frame by frame for the result.
		while (!initialized)
		{
			yield return null;
		}

		Hashtable ht = new Hashtable();
		ht.Add("direction", Direction.NONE);
		ht.Add("duration", 0f);
		Show(() => {
			if (treasurePieceResult.rewardGood != null && treasurePieceResult.rewardGood.goodsType != GoodsType.NONE)
			{
				ItemManager.SetItemIcon(resultItemSprite, treasurePieceResult.rewardGood.goodsType);
				resultItemSprite.MakePixelPerfect();
				resultItemName.text = string.Format(ScriptLocalization.Get("Text.RandomBox.Result.Description"),
					ScriptLocalization.Get("Text.RandomBox.Got"),
					ScriptLocalization.Get("Text.Item." + (int)treasurePieceResult.rewardGood.goodsType + ".Name"),
					treasurePieceResult.rewardGood.amount);
				itemObject.SetActive(true);
			}
			else
			{
				petObject.SetActive(true);
			}
			SoundManager.instance.PlaySound("box_getitem", false);
		}, ht);
	}

	void OnClickClose()
	{
		Close();
	}

	private void Close()
	{
		// The result sequence moves to its next step only after the layer is hidden.
		SceneManager.instance.HideLayer(() => {
			gameManager.GetComponent<ResultManager>().NextStep();
		});
	}
}
