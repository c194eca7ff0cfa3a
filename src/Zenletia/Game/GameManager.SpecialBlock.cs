/*
 * Builds, hands out and tears down pools of overlay GameObjects for special blocks (bonus, item,
 * bomb, destiny, mole, treasure, pet, NPC and effects). SetBlockObject sizes most pools from
 * logicManager counts and creates inactive children of specialBlocks. The Set*Block methods each
 * take the entry at a per-pool index, place it at the board block's local position plus a floor
 * offset from gridItem, and link it into that block's Block component. AddBlockObject and
 * AddBlockObjectsByPair enlarge pools mid-game, and RemoveBlockObject destroys them and resets the
 * indices. SetBlockObject must run before any Set*Block call, and InitializeNpcBlock before
 * SetNpcBlock or MoveNpcBlock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.Game
{
	public partial class GameManager : MonoBehaviour, InfiniteBlocks.IGameManagerHelper
	{
		/// <summary>
		/// Grows the item or bonus pool by exactly four and returns only the four new objects. Any
		/// other block type, PVP_HINT included, returns an empty array. For example, blockItemMax 6
		/// becomes 10, old entries keep slots 0..5, and the new objects fill slots 6..9.
		/// </summary>
		public GameObject[] AddBlockObject(GameLogic.Blocks blockType)
		{
			var result = new List<GameObject>();
			switch (blockType)
			{
				case GameLogic.Blocks.HINT_DESTINY:
				case GameLogic.Blocks.HINT:
					{
    					// blockItemMax is treated as the current array length, so CopyTo below
    					// fits. The old slots stay at the same positions, which lets
    					// blockItemIndex keep pointing at the same entry.
    					blockItemMax += 4;
    					GameObject[] tempBlockItem = new GameObject[blockItemMax];
    					blockItem.CopyTo(tempBlockItem, 0);
    					tempBlockItem[blockItemMax-4] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockItem"));
    					tempBlockItem[blockItemMax-3] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockItem"));
    					tempBlockItem[blockItemMax-2] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockItem"));
    					tempBlockItem[blockItemMax-1] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockItem"));
						result.Add(tempBlockItem[blockItemMax-4]);
						result.Add(tempBlockItem[blockItemMax-3]);
						result.Add(tempBlockItem[blockItemMax-2]);
						result.Add(tempBlockItem[blockItemMax-1]);
    					blockItem = tempBlockItem;
					}
					break;
				case GameLogic.Blocks.TIME_DESTINY:
				case GameLogic.Blocks.SCORE_TREASURE:
				case GameLogic.Blocks.TIME_TREASURE:
				case GameLogic.Blocks.SCORE:
				case GameLogic.Blocks.TIME:
					{
						// Same growth as the item branch, applied to the bonus pool. SetBonusBlock
						// wraps with the new Length, so its ring widens to include the four slots.
						blockBonusMax += 4;
						GameObject[] tempBlockBonus = new GameObject[blockBonusMax];
						blockBonus.CopyTo(tempBlockBonus, 0);
						tempBlockBonus[blockBonusMax-4] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBonus"));
						tempBlockBonus[blockBonusMax-3] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBonus"));
						tempBlockBonus[blockBonusMax-2] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBonus"));
						tempBlockBonus[blockBonusMax-1] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBonus"));
						result.Add(tempBlockBonus[blockBonusMax-4]);
						result.Add(tempBlockBonus[blockBonusMax-3]);
						result.Add(tempBlockBonus[blockBonusMax-2]);
						result.Add(tempBlockBonus[blockBonusMax-1]);
    					blockBonus = tempBlockBonus;
					}
					break;
			}
			return result.ToArray();
		}

    	/// <summary>
    	/// Maps a block type to its pool and lets the inner method replace that pool's array and
    	/// max through ref. The pool's current index is passed by value, only to test capacity.
    	/// Returns null both for unmapped types and when no growth was needed, so callers must
    	/// treat null as "nothing added".
    	/// </summary>
    	public GameObject[] AddBlockObjectsByPair(GameLogic.Blocks blockType, int blockCount)
    	{
    		List<GameObject> result = null;
    		switch (blockType)
    		{
			case GameLogic.Blocks.HINT_DESTINY:
			case GameLogic.Blocks.HINT:
			case GameLogic.Blocks.PVP_HINT:
    			result = AddBlockObjectsByPairInner(ref blockItem, blockItemIndex, ref blockItemMax, blockCount, "BlockItem", specialBlocks);
    			break;
    		case GameLogic.Blocks.TIME_DESTINY:
    		case GameLogic.Blocks.SCORE_TREASURE:
    		case GameLogic.Blocks.TIME_TREASURE:
    		case GameLogic.Blocks.SCORE:
    		case GameLogic.Blocks.TIME:
    		case GameLogic.Blocks.PVP_EXP:
    			result = AddBlockObjectsByPairInner(ref blockBonus, blockBonusIndex, ref blockBonusMax, blockCount, "BlockBonus", specialBlocks);
    			break;
    		case GameLogic.Blocks.PVP_BOMB:
    			result = AddBlockObjectsByPairInner(ref blockBomb, blockBombIndex, ref blockBombMax, blockCount, "BlockBomb", specialBlocks);
    			break;
    		case GameLogic.Blocks.DESTINY:
    		case GameLogic.Blocks.PLUS_BLOCK:
    			result = AddBlockObjectsByPairInner(ref blockDestiny, blockDestinyIndex, ref blockDestinyMax, blockCount, "BlockDestiny", specialBlocks);
    			break;
    		}
    		return result != null ? result.ToArray() : null;
    	}

    	/// <summary>
    	/// Example: arrayIndex 5, blockCount 3, arrayMax 10 gives 5+6=11 &gt; 10, so the pool grows
    	/// to 16. With arrayMax 12, 11 &lt;= 12 and the method returns null.
    	/// </summary>
    	private List<GameObject> AddBlockObjectsByPairInner(ref GameObject[] blockList, int arrayIndex, ref int arrayMax, int blockCount,
    		string assetName, GameObject parentObj)
    	{
    		// Growth only happens when the pool cannot hold blockCount more pairs from
    		// arrayIndex; returns null otherwise. Both the test and the growth count
    		// blockCount*2 slots.
    		if ((arrayIndex + blockCount * 2) <= arrayMax)
    		{
	    		return null;
    		}

    		// block count is "pair count". so blockCount should be doubled.
    		int blockRealCount = blockCount * 2;
    		var result = new List<GameObject>();
    		
    		// arrayMax is updated before the new array is sized, so the caller's max and the array
    		// length end up equal.
    		arrayMax += blockRealCount;
    		GameObject[] tempBlockList = new GameObject[arrayMax];
    		blockList.CopyTo(tempBlockList, 0);

    		// The asset is loaded once and instantiated blockRealCount times.
    		var nguiObj = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", assetName);
    		for (int i = 0; i < blockRealCount; i++)
    		{
    			var go = NGUITools.AddChild(parentObj, nguiObj);
    			// Slots fill from the end backwards, so result[0] sits at arrayMax-1 and the list
    			// is the reverse of array order. In the example, the new slots are 15 down to 10.
    			tempBlockList[arrayMax-1-i] = go;
    			result.Add(go);
    		}
    		// Replaces the caller's array through ref. The caller's pool then holds the copied
    		// entries plus the new ones.
    		blockList = tempBlockList;

    		return result;
    	}

		/// <summary>
		/// Every object is created synchronously before the single yield, so the pools exist as
		/// soon as StartCoroutine returns; completion is only reported a frame later. Each pooled
		/// object starts inactive until a Set*Block call uses it.
		/// </summary>
		IEnumerator SetBlockObject()
		{
			// Scale and border pools have a fixed size of four and are never enlarged here.
			blockScale = new GameObject[4];
			for (int i = 0; i < blockScale.Length; i++)
			{
				blockScale[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockScale"));
				blockScale[i].SetActive(false);
			}

			blockBorder = new GameObject[4];
			for(int i=0;i<blockBorder.Length;i++){
				blockBorder[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBorder"));
				blockBorder[i].SetActive(false);
			}
			
			// The destroy pool is the logic's count plus a fixed extra, blockDestroyDefault.
			blockDestroyMax = logicManager.GetDestroyBlockCount() + blockDestroyDefault;
			blockDestroy = new GameObject[blockDestroyMax];
			for(int i=0;i<blockDestroyMax;i++){
				blockDestroy[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockDestroy"));
				blockDestroy[i].SetActive(false);
			}
			
			// The remaining pools are sized exactly to logicManager's counts. A count of zero
			// gives an empty array, which the later modulo-based Set*Block methods and the growth
			// methods both build on.
			blockBonusMax = logicManager.GetBonusBlockCount();
			blockBonus = new GameObject[blockBonusMax];
			for(int i=0;i<blockBonusMax;i++){
				blockBonus[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBonus"));
				blockBonus[i].SetActive(false);
			}
			
			blockItemMax = logicManager.GetItemBlockCount();
			blockItem = new GameObject[blockItemMax];
			for(int i=0;i<blockItemMax;i++){
				blockItem[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockItem"));
				blockItem[i].SetActive(false);
			}
			
			blockBombMax = logicManager.GetBombBlockCount();
			blockBomb = new GameObject[blockBombMax];
			for(int i=0;i<blockBombMax;i++){
				blockBomb[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBomb"));
				blockBomb[i].SetActive(false);
			}
			
			blockDestinyMax = logicManager.GetDestinyBlockCount();
			blockDestiny = new GameObject[blockDestinyMax];
			for(int i=0;i<blockDestinyMax;i++){
				blockDestiny[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockDestiny"));
				blockDestiny[i].SetActive(false);
			}
			
			blockMoleMax = logicManager.GetMoleBlockCount();
			// The mole pool stores BlockMole components rather than GameObjects, so callers reach
			// the object through .gameObject.
			blockMole = new BlockMole[blockMoleMax];
			for(int i=0;i<blockMoleMax;i++){
				blockMole[i] = NGUITools.AddChild(
					specialBlocks,
					AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockMole")).GetComponent<BlockMole>();
				blockMole[i].gameObject.SetActive(false);
			}
			// The mole controller is created on the BoardController only once and only when moles
			// exist. It then receives this pool to drive it.
			if (blockMoleMax > 0)
			{
				if (!SingletonGameobject<BoardController>.instance.HasChildController<BlockMoleController>())
				{
					SingletonGameobject<BoardController>.instance.CreateChildController<BlockMoleController>();
				}
				SingletonGameobject<BlockMoleController>.instance.Initialize(timeManager, this, logicManager, blockMole);
			}

			// The treasure pool exists only when a treasure box type is set. Otherwise it stays
			// null, which RemoveBlockObject checks and SetTreasureBlock relies on never being
			// called.
			if (SharedData.instance.ingameTreasureBoxType == TreasureBoxType.NONE)
			{
				blockTreasure = null;
			}
			else
			{
				blockTreasureMax = 4;
				blockTreasure = new GameObject[blockTreasureMax];
				for (int i=0; i<blockTreasureMax; i++)
				{
					blockTreasure[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockTreasure"));
					blockTreasure[i].SetActive(false);
				}
			}

			// Pet overlays are skipped in infinite block mode. Their texture is set only when an
			// equipped pet yields a non-empty petString.
			if (!ZenleTiaUtils.IsInfiniteBlockMode())
			{
				blockPet = new GameObject[2];
				
				string petString = string.Empty;
				var equippedPet = PetInspector.instance.GetEquipPet();
				if(equippedPet != null){
					petString = PetInspector.instance.GetPetInfo(equippedPet.pet).petString;
				}
				
				for(int i=0;i<blockPet.Length;i++){
					blockPet[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockPet"));
					blockPet[i].SetActive(false);
					
					if(!string.IsNullOrEmpty(petString)){
						blockPet[i].GetComponent<UITexture>().mainTexture = PetInspector.instance.GetTextureSkill(petString);
					}	
				}
			}

			// The medal and firecracker arrays are left empty. SetMedalBlock and
			// SetFirecrackerBlock fill them with board blocks as two-slot rings.
			blockMedal = new GameObject[2];

			blockFirecracker = new GameObject[2];

			// Both NPC map kinds start with ninja false. InitializeNpcBlock still picks the
			// RunAway assets itself when the map requires them.
			if(MapData.instance.GetIsNpc() || MapData.instance.GetIsNpcRunAway()) {
				InitializeNpcBlock(false);
			}

			// Ten coin effects, created only in bonus games. RemoveBlockObject repeats the same
			// check before destroying them.
			if(ZenleTiaUtils.IsBonusIngame()) {
				bonusEffect = new GameObject[10];
				for (int i = 0; i < bonusEffect.Length; i++)
				{
					bonusEffect[i] = NGUITools.AddChild(specialBlocks, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BonusCoin"));
					bonusEffect[i].SetActive(false);
				}
			}

			yield return null;
		}

		/// <summary>
		/// The asset suffix is "RunAway" on run-away maps, which overrides ninja. Otherwise it is
		/// "Ninja" when ninja is set, or empty for the base assets.
		/// </summary>
		public void InitializeNpcBlock(bool ninja)
		{
			string npc = string.Empty;

			if(MapData.instance.GetIsNpcRunAway()) {
				npc = "RunAway";
			}
			else if(ninja) {
				npc = "Ninja";
			}

			// Objects are built only while blockNpc is null, so a later call with a different
			// ninja flag changes nothing until RemoveNpcBlocks clears them. These objects are
			// parented to floors rather than specialBlocks and are left active.
			if(blockNpc == null) {
				blockNpc = new GameObject[2];
				for (int i = 0; i < blockNpc.Length; i++)
				{
					blockNpc[i] = NGUITools.AddChild(floors, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockNpc" + npc));
				}

				blockNpcMover1 = new GameObject[5];
				for (int i = 0; i < blockNpcMover1.Length; i++)
				{
					blockNpcMover1[i] = NGUITools.AddChild(floors, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockNpcMover" + npc));
				}
				
				blockNpcMover2 = new GameObject[5];
				for (int i = 0; i < blockNpcMover2.Length; i++)
				{
					blockNpcMover2[i] = NGUITools.AddChild(floors, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockNpcMover" + npc));
				}
				
				// The dust assets take no suffix, so every NPC variant shares them.
				blockNpcDust1 = new GameObject[6];
				for (int i = 0; i < blockNpcDust1.Length; i++)
				{
					blockNpcDust1[i] = NGUITools.AddChild(floors, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockNpcDust"));
				}
				
				blockNpcDust2 = new GameObject[6];
				for (int i = 0; i < blockNpcDust2.Length; i++)
				{
					blockNpcDust2[i] = NGUITools.AddChild(floors, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockNpcDust"));
				}
				
				blockNpcDestroy = new GameObject[2];
				for (int i = 0; i < blockNpcDestroy.Length; i++)
				{
					blockNpcDestroy[i] = NGUITools.AddChild(floors, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockNpcDestroy" + npc));
				}
			}
		}

		/// <summary>
		/// Destroys the pools built by SetBlockObject and sets each index back to 0, so a new
		/// SetBlockObject run starts handing out slot 0. Most arrays are dereferenced without null
		/// checks, so SetBlockObject must have run first.
		/// </summary>
		IEnumerator RemoveBlockObject()
		{
			for(int i=0;i<blockScale.Length;i++){
				Destroy(blockScale[i]);
			}
			blockScale = null;
			blockScaleIndex = 0;
			
			for(int i=0;i<blockBorder.Length;i++){
				Destroy(blockBorder[i]);
			}
			blockBorder = null;
			blockBorderIndex = 0;
			
			for(int i=0;i<blockDestroy.Length;i++){
				Destroy(blockDestroy[i]);
			}
			blockDestroy = null;
			blockDestroyIndex = 0;
			
			for(int i=0;i<blockBonus.Length;i++){
				Destroy(blockBonus[i]);
			}
			blockBonus = null;
			blockBonusIndex = 0;

			if (blockTreasure != null)
			{
				for(int i=0; i<blockTreasure.Length; i++){
					// Treasure entries renamed "Chest" are not destroyed. Those objects outlive
					// the pool even though the array is cleared.
					if (blockTreasure[i] != null && blockTreasure[i].name != "Chest")
					{
						Destroy(blockTreasure[i]);
					}
				}
				blockTreasure = null;
			}
			blockTreasureIndex = 0;
			
			for(int i=0;i<blockItem.Length;i++){
				Destroy(blockItem[i]);
			}
			blockItem = null;
			blockItemIndex = 0;
			
			for(int i=0;i<blockBomb.Length;i++){
				Destroy(blockBomb[i]);
			}
			blockBomb = null;
			blockBombIndex = 0;

			for(int i=0;i<blockDestiny.Length;i++){
				Destroy(blockDestiny[i]);
			}
			blockDestiny = null;
			blockDestinyIndex = 0;

			if (blockPet != null)
			{
				// The fixed bound of 2 matches the size SetBlockObject gives blockPet.
				for(int i=0;i<2;i++){
					Destroy(blockPet[i]);
				}
			}
			blockPet = null;

			RemoveNpcBlocks();

			// bonusEffect is destroyed only if IsBonusIngame() still holds at teardown. The same
			// condition gated its creation.
			if(ZenleTiaUtils.IsBonusIngame()) {
				for(int i=0;i<bonusEffect.Length;i++){
					Destroy(bonusEffect[i]);
				}
				bonusEffect = null;
			}

			yield return null;
		}

		void RemoveNpcBlocks()
		{
			if(blockNpc != null) {
				for(int i = 0; i < blockNpc.Length; i++) {
					Destroy(blockNpc[i]);
				}
				blockNpc = null;
			}

			if(blockNpcMover1 != null) {
				for(int i = 0; i < blockNpcMover1.Length; i++) {
					Destroy(blockNpcMover1[i]);
				}
				blockNpcMover1 = null;
			}

			if(blockNpcMover2 != null) {
				for(int i = 0; i < blockNpcMover2.Length; i++) {
					Destroy(blockNpcMover2[i]);
				}
				blockNpcMover2 = null;
			}

			if(blockNpcDust1 != null) {
				for(int i = 0; i < blockNpcDust1.Length; i++) {
					Destroy(blockNpcDust1[i]);
				}
				blockNpcDust1 = null;
			}

			if(blockNpcDust2 != null) {
				for(int i = 0; i < blockNpcDust2.Length; i++) {
					Destroy(blockNpcDust2[i]);
				}
				blockNpcDust2 = null;
			}

			if(blockNpcDestroy != null) {
				for(int i = 0; i < blockNpcDestroy.Length; i++) {
					Destroy(blockNpcDestroy[i]);
				}
				blockNpcDestroy = null;
			}
		}

		/// <summary>
		/// The bonus pool is used as a ring: with 4 entries, index 3 wraps to 0, and the oldest
		/// overlay is taken over again. The overlay sits at the block's local x/y plus the floor
		/// offset for its z.
		/// </summary>
		public void SetBonusBlock(BlockBonus.BonusType type, GameObject go){
			// potentially performance issue: GetFloorPosition call on runtime...
			int[] imgPos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
			blockBonus[blockBonusIndex].GetComponent<BlockBonus>().SetBlock(type, new Vector3(go.transform.localPosition.x+imgPos[0], go.transform.localPosition.y+imgPos[1], 0f));
			go.GetComponent<Block>().bonusBlock = blockBonus[blockBonusIndex];
			blockBonusIndex = (blockBonusIndex+1) % blockBonus.Length;
		}
		
		/// <summary>
		/// Unlike the bonus ring, this index only grows. When it reaches Length, the next call logs
		/// and restarts at 0; with Length 8, index 8 uses slot 0 and leaves the index at 1.
		/// </summary>
		public void SetItemBlock(BlockItem.ItemType type, GameObject go){
			if(blockItemIndex >= blockItem.Length){	// fixed out of index problem temporarily
				TLog.LogWarningFormat("GameManager.SetItemBlock> invalid index.. index: {0}, count: {1}", blockItemIndex.ToString(), blockItem.Length.ToString());
				blockItemIndex = 0;
			}

			var blockComp = go.GetComponent<Block>();
			// potentially performance issue: GetFloorPosition call on runtime...
			int[] imgPos = gridItem.GetFloorPosition(blockComp.z);
			// The item overlay also receives the Block component itself, while the bomb and
			// destiny overlays below receive the GameObject.
			blockItem[blockItemIndex].GetComponent<BlockItem>().SetBlock(type, 
				new Vector3(go.transform.localPosition.x+imgPos[0], go.transform.localPosition.y+imgPos[1], 0f),
				blockComp);
			go.GetComponent<Block>().itemBlock = blockItem[blockItemIndex];
			blockItemIndex ++;
		}
		
		/// <summary>
		/// Same index handling as SetItemBlock: it counts up and falls back to slot 0 with a
		/// warning once it passes the end.
		/// </summary>
		public void SetBombBlock(BlockBomb.BombType type, GameObject go){
			if(blockBombIndex >= blockBomb.Length){	// fixed out of index problem temporarily
				TLog.LogWarningFormat("GameManager.SetBombBlock> invalid index.. index: {0}, count: {1}", blockBombIndex.ToString(), blockBomb.Length.ToString());
				blockBombIndex = 0;
			}

			// potentially performance issue: GetFloorPosition call on runtime...
			int[] imgPos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
			blockBomb[blockBombIndex].GetComponent<BlockBomb>().SetBlock(type, new Vector3(go.transform.localPosition.x+imgPos[0], go.transform.localPosition.y+imgPos[1], 0f), go);
			go.GetComponent<Block>().bombBlock = blockBomb[blockBombIndex];
			blockBombIndex ++;
		}

		/// <summary>
		/// type 3 marks a plus block. Other values are destiny groups whose overlay type is
		/// remembered in destinyBlockType.
		/// </summary>
		public void SetDestinyBlock(int type, GameObject go){
			if(blockDestinyIndex >= blockDestiny.Length){	// fixed out of index problem temporarily
				TLog.LogWarningFormat("GameManager.SetDestinyBlock> invalid index.. index: {0}, count: {1}", blockDestinyIndex.ToString(), blockDestiny.Length.ToString());
				blockDestinyIndex = 0;
			}

			// potentially performance issue: GetFloorPosition call on runtime...
			var imgPos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
			var destinyBlock = blockDestiny[blockDestinyIndex].GetComponent<BlockDestiny>();
			destinyBlock.SetBlock(type, new Vector3(go.transform.localPosition.x+imgPos[0], go.transform.localPosition.y+imgPos[1], 0f), go);

			var plusType = type == 3;
			// Plus blocks and infinite block mode get a fresh random type every time and are not
			// recorded. Repeated calls for the same type may therefore differ.
			if (plusType || ZenleTiaUtils.IsInfiniteBlockMode())
			{
				// plus blocks have types explicitly
				// or using InfiniteBlock, we don't need considering the same type. simply spawning.
				var blockType = destinyBlock.GetRandomBlockType(null, true);
				destinyBlock.SetBlockType(blockType);
			}
			else if (destinyBlockType.ContainsKey(type))
			{
				// A known group reuses its stored type, so every block of one destiny group shows
				// the same type while the dictionary keeps it.
				destinyBlock.SetBlockType(destinyBlockType[type]);
			}
			else
			{
				// For a new group, the types already assigned are passed to the random pick before
				// the result is stored under this group's key.
				var prevTypes = new BlockDestiny.BlockType[destinyBlockType.Values.Count];
				destinyBlockType.Values.CopyTo(prevTypes, 0);
				var blockType = destinyBlock.GetRandomBlockType(prevTypes, false);
				destinyBlock.SetBlockType(blockType);
				destinyBlockType.Add(type, blockType);
			}

			go.GetComponent<Block>().destinyBlock = blockDestiny[blockDestinyIndex];
			blockDestinyIndex ++;
		}

		public void SetMoleBlock(GameObject go)
		{
			// potentially performance issue: GetFloorPosition call on runtime...
			int[] imgPos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
			
			// The mole pool wraps like the bonus ring. A zero-length pool would make this index
			// and the modulo invalid, so calls depend on a non-zero mole count.
			var mole = blockMole[blockMoleIndex];
			mole.SetBlock(new Vector3(go.transform.localPosition.x+imgPos[0], go.transform.localPosition.y+imgPos[1], 0f), go);
			go.GetComponent<Block>().moleBlock = mole;
			blockMoleIndex = (blockMoleIndex + 1) % blockMole.Length;
		}

		/// <summary>
		/// The treasure pool wraps over its four entries.
		/// </summary>
		public void SetTreasureBlock(GameObject go){
			// potentially performance issue: GetFloorPosition call on runtime...
			int[] imgPos = gridItem.GetFloorPosition(go.GetComponent<Block>().z);
			blockTreasure[blockTreasureIndex].GetComponent<BlockTreasure>().SetBlock(new Vector3(go.transform.localPosition.x+imgPos[0], go.transform.localPosition.y+imgPos[1], 0f), go);
			go.GetComponent<Block>().treasureBlock = blockTreasure[blockTreasureIndex];
			blockTreasureIndex = (blockTreasureIndex + 1) % blockTreasure.Length;
		}

		/// <summary>
		/// Stores the board block itself, not a pooled overlay. With two slots, a third call
		/// overwrites the first.
		/// </summary>
		public void SetMedalBlock(GameObject go){
			blockMedal[blockMedalIndex] = go;
			blockMedalIndex = (blockMedalIndex + 1) % blockMedal.Length;
		}

		public void SetFirecrackerBlock(GameObject go){
			blockFirecracker[blockFirecrackerIndex] = go;
			blockFirecrackerIndex = (blockFirecrackerIndex + 1) % blockFirecracker.Length;
		}

		/// <summary>
		/// Walks every pool entry, used or not. Unity's overloaded == makes destroyed objects
		/// compare equal to null, so entries destroyed by DestroyBombBlock are skipped.
		/// </summary>
		public void StartBombBlockTimer()
		{
			for(int i=0;i<blockBomb.Length;i++){
				if(blockBomb[i] != null){
					blockBomb[i].GetComponent<BlockBomb>().StartBombBlock();
				}
			}
		}

		/// <summary>
		/// Bombs arrive one call per half of a pair, with the counter shared with ShowPvpBomb. An
		/// odd count stores go; an even count removes go together with the stored block. Example:
		/// count 1 stores A, and count 2 removes B with A.
		/// </summary>
		public void ShowBomb(GameObject go)
		{
			showBombCount ++;

			if(showBombCount % 2 == 0) {
				// The selection is cleared if the player holds or has selected either bomb of the
				// pair, so no stale reference to a removed block survives.
				if(selectedBombBlock == go ||
				   selectedBlockList.FindIndex(delegate(GameObject r) {return r == go;}) > -1 ||
				   pressedBlock == go ||
				   pressedBlock == showBombBlock)
				{
					ClearSelectedBlockStack();	// selected stack should be cleared, because this bomb block is activated when its time limits comes to zero (so is different from normal situation)
				}
				RemoveBlocks(go, showBombBlock);
				showBombBlock = null;

				// The explosion effect plays only while a timer runs or the boss timer is frozen.
				// Pause touches stay disabled and the pools stay grayed until the tween finishes.
				if(timeManager.IsPlay() || bossTimeManager.IsPlay() || bossTimeManager.IsFreezed()) {
					DisableTouchPause();
					gridItem.SetGrayBlocks(true, blockScale, blockBonus, blockItem, blockBomb);
					StartCoroutine(ShakeScreen());
					SoundManager.instance.PlaySound("ingame_bomb_block_explosion", false);
					bombEffect.SetActive(true);
					// EventDelegate.Set replaces earlier handlers, so repeated explosions do not
					// stack ResetBombBlock callbacks.
					EventDelegate.Set(bombEffect.GetComponent<TweenPosition>().onFinished, () => {
						ResetBombBlock();
						EnableTouchPause();
					});
					bombEffect.GetComponent<TweenPosition>().PlayForward();
					bombEffect.GetComponent<TweenAlpha>().PlayForward();
				}
			}
			else {
				showBombBlock = go;
			}
		}

		/// <summary>
		/// Same pairing as ShowBomb, using the same counter and stored block, so mixing calls
		/// between the two shifts the pairing. This effect does not disable pause touches or gray
		/// the board.
		/// </summary>
		public void ShowPvpBomb(GameObject go)
		{
			showBombCount ++;
			
			if(showBombCount % 2 == 0) {
				if(selectedBombBlock == go ||
					selectedBlockList.FindIndex(delegate(GameObject r) {return r == go;}) > -1 ||
						pressedBlock == go ||
						pressedBlock == showBombBlock)
				{
					ClearSelectedBlockStack();	// selected stack should be cleared, because this bomb block is activated when its time limits comes to zero (so is different from normal situation)
				}
				RemoveBlocks(go, showBombBlock);
				showBombBlock = null;
				
				if(timeManager.IsPlay() || bossTimeManager.IsPlay() || bossTimeManager.IsFreezed()) {
					StartCoroutine(ShakeScreen());

					// alpha
					pvpBombEffect[0].transform.parent.gameObject.SetActive(true);
					pvpBombEffect[0].transform.parent.GetComponent<TweenAlpha>().ResetToBeginning();
					pvpBombEffect[0].transform.parent.GetComponent<TweenAlpha>().PlayForward();

					// position
					for(int i = 0; i < pvpBombEffect.Length; i++) {
						pvpBombEffect[i].GetComponent<TweenPosition>().ResetToBeginning();
						pvpBombEffect[i].GetComponent<TweenPosition>().PlayForward();
					}

					// Only element 0's finish hides the shared parent, so all children are taken
					// to end together.
					EventDelegate.Set(pvpBombEffect[0].GetComponent<TweenPosition>().onFinished, () => {
						ResetPvpBombBlock();
					});
				}
			}
			else {
				showBombBlock = go;
			}
		}

		/// <summary>
		/// Rewinds and disables both tweens so the next explosion starts from the beginning. It
		/// then undoes the graying over the same pool arrays.
		/// </summary>
		void ResetBombBlock()
		{
			bombEffect.GetComponent<TweenPosition>().ResetToBeginning();
			bombEffect.GetComponent<TweenPosition>().enabled = false;
			bombEffect.GetComponent<TweenAlpha>().ResetToBeginning();
			bombEffect.GetComponent<TweenAlpha>().enabled = false;
			bombEffect.SetActive(false);
			gridItem.SetGrayBlocks(false, blockScale, blockBonus, blockItem, blockBomb);
		}

		void ResetPvpBombBlock()
		{
			pvpBombEffect[0].transform.parent.gameObject.SetActive(false);
		}

		/// <summary>
		/// Iterates up to blockBombMax, relying on it matching the array length. The destroyed
		/// entries stay in the array and compare equal to null afterwards.
		/// </summary>
		void DestroyBombBlock()
		{
			for(int i=0;i<blockBombMax;i++){
				Destroy(blockBomb[i]);
			}
		}

		/// <summary>
		/// Disabling the pause button's collider blocks pause touches during the bomb effect.
		/// </summary>
		public void DisableTouchPause()
		{
			pause.GetComponent<BoxCollider>().enabled = false;
		}

		public void EnableTouchPause()
		{
			pause.GetComponent<BoxCollider>().enabled = true;
		}

		/// <summary>
		/// Each NPC position is a three-value coordinate from logicManager, and exactly two NPCs
		/// are placed. This requires blockNpc from InitializeNpcBlock.
		/// </summary>
		public void SetNpcBlock()
		{
			if(MapData.instance.GetIsNpc() || MapData.instance.GetIsNpcRunAway()) {
				logicManager.SetNpcBlock();

				npcBlockList = logicManager.GetNpcBlock();
				gridItem.SetNpcBlock(blockNpc[0], npcBlockList[0][0], npcBlockList[0][1], npcBlockList[0][2]);
				gridItem.SetNpcBlock(blockNpc[1], npcBlockList[1][0], npcBlockList[1][1], npcBlockList[1][2]);

				if(MapData.instance.GetIsNpcRunAway()) {
					blockNpc[0].GetComponent<BlockNpcRunAway>().PlayAnim();
					blockNpc[1].GetComponent<BlockNpcRunAway>().PlayAnim();
				}
				else {
					StartCoroutine(blockNpc[0].GetComponent<BlockNpc>().PlayAnim(BlockNpc.NpcType.NORMAL));
					StartCoroutine(blockNpc[1].GetComponent<BlockNpc>().PlayAnim(BlockNpc.NpcType.NORMAL));
				}

				// Two zero vectors are appended so MoveNpcBlock can index slots 0 and 1. If no
				// previous cell is known, the zero start position is kept.
				prevBlockPos.Add(Vector3.zero);
				prevBlockPos.Add(Vector3.zero);
				nextBlockPos.Add(Vector3.zero);
				nextBlockPos.Add(Vector3.zero);
			}
		}

		/// <summary>
		/// When the player is pressing an NPC, the selection is cleared before the NPC moves away.
		/// </summary>
		void MoveNpcBlock()
		{
			if(pressedBlock != null && pressedBlock.GetComponent<BlockNpc>() != null) {
				ClearSelectedBlockStack();
			}

			npcBlockList = logicManager.GetNpcBlock();

			if(MapData.instance.GetIsNpc() || MapData.instance.GetIsNpcRunAway()) {
				if(npcBlockList.Count > 0) {
					GameObject[] blockNpcDustArray1;
					GameObject[] blockNpcDustArray2;
					GameObject[] blockNpcMoverArray1;
					GameObject[] blockNpcMoverArray2;

					prevNpcBlock = logicManager.GetPrevNpcBlock();
					nextNpcBlock = logicManager.GetNextNpcBlock();

					blockNpcDustArray1 = blockNpcDust1;
					blockNpcDustArray2 = blockNpcDust2;

					blockNpcMoverArray1 = blockNpcMover1;
					blockNpcMoverArray2 = blockNpcMover2;

					GameObject[][] blockNpcDustArray = new GameObject[][] { blockNpcDustArray1, blockNpcDustArray2 };
					GameObject[][] blockNpcMoverArray = new GameObject[][] { blockNpcMoverArray1, blockNpcMoverArray2 };

					// For each NPC, the screen position of the old cell is taken before that cell
					// is cleared. The dust plays, the NPC is set on the new cell, and then it
					// animates from the old screen position to the new one.
					for(int i = 0; i < blockNpc.Length; i++) {
						// With no previous cell, prevBlockPos[i] keeps its last value as the
						// animation start.
						if(prevNpcBlock != null) {
							prevBlockPos[i] = gridItem.GetScreenPosByPos(prevNpcBlock[i][0], prevNpcBlock[i][1], prevNpcBlock[i][2]);
							gridItem.RemoveBlock(prevNpcBlock[i][0], prevNpcBlock[i][1], prevNpcBlock[i][2]);
						}

						blockNpc[i].GetComponent<BlockNpc>().PlayNpcBlockDustAnim(blockNpcDustArray[i]);

						gridItem.SetNpcBlock(blockNpc[i], nextNpcBlock[i][0], nextNpcBlock[i][1], nextNpcBlock[i][2]);

						nextBlockPos[i] = gridItem.GetScreenPosByPos(nextNpcBlock[i][0], nextNpcBlock[i][1], nextNpcBlock[i][2]);

						StartCoroutine(blockNpc[i].GetComponent<BlockNpc>().MoveAnim(blockNpcMoverArray[i], prevBlockPos[i], nextBlockPos[i]));
					}
				}
			}
		}
	}
}
