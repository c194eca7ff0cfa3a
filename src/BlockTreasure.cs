/*
 * Turns a treasure block into a chest that flies off the board when destroyed, and swaps its
 * depths while it is scaled up or restored. SetBlock runs Initialize, which finds the child
 * sprites and effects and, for a set box type, picks box sprites and loads a hidden destroy-effect
 * prefab, so SetBlock must come before the other methods. Destroyed spawns that prefab as a burst,
 * then springs the chest to a fixed spot, where the first block stays as a smaller chest with
 * effects and sound and any other is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

public class BlockTreasure : MonoBehaviour
{
	UISprite blockSprite;
	UISprite spinSprite;
	GameObject effect1;
	GameObject effect2;
	GameObject change;

	public const string CHEST_BOX_NAME = "Chest";

	/// <summary>
	/// Maps each box type to its sprite stem; NONE has no entry, which is why every lookup is
	/// guarded by a NONE check. For GOLD the block sprite becomes sblock_treasure_goldbox and the
	/// spin frames use the prefix sblock_treasure_goldbox_.
	/// </summary>
	Dictionary<TreasureBoxType, string> spriteNameDictionary = new Dictionary<TreasureBoxType, string>
		{
			{ TreasureBoxType.BRONZE, "bronzebox" },
			{ TreasureBoxType.SILVER, "silverbox" },
			{ TreasureBoxType.GOLD, "goldbox" },
		};

	GameObject destroyedEffect;

	void Initialize()
	{
		blockSprite = transform.Find("Block").GetComponent<UISprite>();
		spinSprite = transform.Find("Spin").GetComponent<UISprite>();
		effect1 = transform.Find("effect1").gameObject;
		effect2 = transform.Find("effect2").gameObject;
		change = transform.Find("Change").gameObject;
		if (SharedData.instance.ingameTreasureBoxType != TreasureBoxType.NONE)
		{
			blockSprite.spriteName = string.Format("sblock_treasure_{0}", spriteNameDictionary[SharedData.instance.ingameTreasureBoxType]);
			UISpriteAnimation spriteAnimation = spinSprite.GetComponent<UISpriteAnimation>();
			if (spriteAnimation)
			{
				spriteAnimation.namePrefix = string.Format("sblock_treasure_{0}_", this.spriteNameDictionary[SharedData.instance.ingameTreasureBoxType] );
			}

			// destroyedEffect is set only when a box type exists; Destroyed shows it only then.
			destroyedEffect = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockTreasureDestroyEffect");
			destroyedEffect.SetActive(false);
		}
	}

	public void Destroyed(GameObject parent, Transform pet, bool firstBlock)
	{
		if (SharedData.instance.ingameTreasureBoxType != TreasureBoxType.NONE)
		{
			GameObject obj = NGUITools.AddChild(parent.transform.parent.gameObject, this.destroyedEffect);
			obj.transform.localPosition = parent.transform.localPosition;
			BlockTreasureDestroyEffect destroyEffect = obj.GetComponent<BlockTreasureDestroyEffect>();
			destroyEffect.ShowAnimation(SharedData.instance.ingameTreasureBoxType);
		}
		
		name = CHEST_BOX_NAME;
		transform.parent = pet.parent;
		// Toggling the object off and on makes Unity run OnDisable and OnEnable again after the
		// rename and reparent.
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		blockSprite.depth = 100;
		spinSprite.depth = 101;
		// Springs toward (-270, -15, 0) in the new parent's space with strength 6; the callback
		// below runs when the spring finishes.
		SpringPosition springPosition = SpringPosition.Begin(gameObject, new Vector3(-270, -15, 0), 6);
		springPosition.onFinished = delegate() {
			if (firstBlock == false)
			{
				Destroy(gameObject);
				return;
			}

			if (this.destroyedEffect != null)
			{
				GameObject obj2 = NGUITools.AddChild(pet.parent.gameObject, this.destroyedEffect);
				obj2.transform.localPosition = gameObject.transform.localPosition;
				BlockTreasureDestroyEffect destroyEffect2 = obj2.GetComponent<BlockTreasureDestroyEffect>();
				destroyEffect2.ShowAnimation(SharedData.instance.ingameTreasureBoxType, false);
			}

			effect1.SetActive(true);
			effect2.SetActive(true);
			gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			SoundManager.instance.PlaySound("treasure_box");
		};
	}

	public void SetBlock(Vector3 pos, GameObject go)
	{
		Initialize();
		transform.localPosition = pos;
		gameObject.SetActive(true);
	}

	public void Scale(GameObject go)
	{
		transform.localPosition = go.transform.localPosition;
		transform.localScale = go.GetComponent<Zenletia.Model.Block>().image.transform.localScale;

		// These depths keep the spin sprite one above the block sprite and lift both far above
		// normal board depth; RestoreScale puts them back at 4015 and 4016.
		blockSprite.depth = 10025;
		spinSprite.depth = 10026;
	}

	public void RestoreScale(GameObject go, Vector3 pos)
	{
		transform.localPosition = pos;
		transform.localScale = go.transform.localScale;

		blockSprite.depth = 4015;
		spinSprite.depth = 4016;
	}

	public void StartChangeEffect()
	{
		if (gameObject.activeSelf == false)
			return;
		change.SetActive(true);
	}
}
