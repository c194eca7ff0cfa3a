/*
 * The hint item highlights one matchable pair of blocks. Initialize resolves the board managers
 * and creates two border objects under the special-blocks grid. UseHint asks GameLogic for a pair,
 * charges a hint item unless isFreeHint is set, and shows an animated border on each block.
 * UseLastHint is a coroutine that shows the same borders after rolling the pair and revealing any
 * question or blink shapes. ReleaseHint hides the borders, clears the isHint flags and resets both
 * mode flags. UseHint does nothing while isHintMode is set, so ReleaseHint must run before the
 * next hint.
 */
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.Game {
  public class ManualHint : SingletonGameobject<ManualHint> {
    private GameManager    gameManager;
    private GameLogic      logicManager;
    private GridItem       gridManager;
  
    private GameObject     blockGrid;
    /// <summary>
    /// There is one border per hinted block. blockBorderIndex picks which border ShowHint places
    /// next.
    /// </summary>
    private GameObject[]   blockBorder = new GameObject[2];
    private int            blockBorderIndex;
  
    // NOTE : 힌트를 렌더링할 쌍 블록
    public GameObject[]    hintBlocks = new GameObject[2];
    // NOTE : 힌트 사용 중 on/off
    public bool            isHintMode;
    public bool            isFreeHint;
  
    ///////////////////////////////////////////////////////////////////////////////
    // Public Functions
  
    public void Initialize() {
      gameManager  = SingletonGameobject<BoardController>.instance.GameManager;
      logicManager = SingletonGameobject<BoardController>.instance.LogicManager;
      gridManager  = SingletonGameobject<BoardController>.instance.GridManager;
      blockGrid    = SceneManager.instance.FindGameObject("BlockGrid/SpecialBlocks");
    
      SetRefObject();
    }
  
    private void SetRefObject() {
      for (int i = 0; i < blockBorder.Length; i++) {
        blockBorder[i] = NGUITools.AddChild(blockGrid, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockBorderManualHint", true));
        blockBorder[i].SetActive(false);
      }
    }
  
    public void UseHint() {
      if (!isHintMode) {
        int[,] hintPos = new int[2, 3];
        // GetHint returns one row per block, holding the x, y and z passed to GetGameObjectByPos.
        // A null result means no pair exists, and then nothing is charged or shown.
        hintPos = logicManager.GetHint();
        if (hintPos != null) {
          if (!isFreeHint) {
            gameManager.UseItem(GoodsType.HINT_ITEM);
          }
          
          gameManager.ClearSelectedBlockStack();
          // ReleaseHint also resets isFreeHint, after the charge check above has already read it.
          ReleaseHint();
          
          for (int i = 0; i < hintBlocks.Length; i++) {
            hintBlocks[i] = gridManager.GetGameObjectByPos(hintPos[i, 0], hintPos[i, 1], hintPos[i, 2]);
            hintBlocks[i].GetComponent<Block>().isHint = true;
            ShowHint(hintBlocks[i]);
          }
          SoundManager.instance.PlaySound("item_hint_use");
          isHintMode = true;
        }
      }
    }
  
    private void ShowHint(GameObject go) {
      // The border is placed at the block's local position, shifted by the floor offset for the
      // block's z layer.
      int[] floor = gridManager.GetFloorPosition(go.GetComponent<Block>().z);
    
      blockBorder[blockBorderIndex].transform.localPosition = new Vector3(
        go.transform.localPosition.x + floor[0],
        go.transform.localPosition.y + floor[1],
        0.0f);
    
      blockBorder[blockBorderIndex].SetActive(true);
      blockBorder[blockBorderIndex].GetComponent<TweenScale>().ResetToBeginning();
      blockBorder[blockBorderIndex].GetComponent<TweenScale>().PlayForward();
    
      StartCoroutine(BorderAnim(blockBorder[blockBorderIndex]));
    
      Transform anim = blockBorder[blockBorderIndex].transform.Find("Hint");
    
      anim.gameObject.SetActive(true);
      anim.GetComponent<TweenPosition>().ResetToBeginning();
      anim.GetComponent<TweenPosition>().PlayForward();
      anim.GetComponent<TweenScale>().ResetToBeginning();
      anim.GetComponent<TweenScale>().PlayForward();
    
      // The index goes 0, 1, 0, so two consecutive calls use both borders.
      blockBorderIndex = (blockBorderIndex + 1) % blockBorder.Length;
    }
  
    private System.Collections.IEnumerator BorderAnim(GameObject go) {
      int index = 1;
      GameObject border3 = go.transform.Find("Border3").gameObject;
      border3.SetActive(true);
      // The zero wait moves the blinking loop to a later frame.
      yield return new WaitForSeconds(0.0f);
    
      while (go.activeSelf) {
        // index starts at 1, so the sprite alternates 2, 1, 2 every 0.2 s. The loop ends once
        // ReleaseHint deactivates the border.
        index = index % 2 + 1;
        border3.GetComponent<UISprite>().spriteName = "ef_chs_light0" + index;
        yield return new WaitForSeconds(0.2f);
      }
    }
  
    public System.Collections.IEnumerator UseLastHint() {
      int[,] blocks = new int[2, 3];
      blocks = logicManager.GetHint();
    
      if (blocks != null) {
        GameObject block1 = gridManager.GetGameObjectByPos(blocks[0, 0], blocks[0, 1], blocks[0, 2]);
        GameObject block2 = gridManager.GetGameObjectByPos(blocks[1, 0], blocks[1, 1], blocks[1, 2]);
      
        // Only the first block's shape is checked. Each block rolls with its z value plus one.
        if (logicManager.IsAvailableBlockByShuffle(block1.GetComponent<Block>().shape)) {
          block1.GetComponent<Block>().Rolling(blocks[0, 2] + 1);
          block2.GetComponent<Block>().Rolling(blocks[1, 2] + 1);
        }
      
        yield return new WaitForSeconds(0.35f);
        gameManager.ClearSelectedBlockStack();
        // This path never sets isHintMode or isHint, so a later ReleaseHint hides the borders
        // without touching hintBlocks.
        ReleaseHint();
      
        if (blockBorder != null) {
          for (int i = 0; i < blockBorder.Length; i++) {
            // The shortened 0.25 s scale tween stays in place for later hints as well.
            blockBorder[i].GetComponent<TweenScale>().duration = 0.25f;
          }
        }
      
        ShowHint(block1);
        ShowHint(block2);
      
        ShowShapeInSpecialBlock(block1);
        ShowShapeInSpecialBlock(block2);
      
        SoundManager.instance.PlaySound("item_hint_use");
      }
    }
  
    private void ShowShapeInSpecialBlock(GameObject go) {
      Block block = go.GetComponent<Block>();
      
      if (block) {
        int shape          = block.shape;

        // Question and blink blocks lose their special image and frame, so their real shape shows.
        if (logicManager.IsQuestionBlock(shape) || logicManager.IsBlinkBlock(shape)) {
          go.GetComponent<Block>().ReleaseSpecialImage();
          gridManager.ReleaseSpecialFrame(go);
        }

        if (block.moleBlock != null) {
          block.moleBlock.PressBlock(false);
        }
      }
    }
  
    public void ReleaseHint() {
      for (int i = 0; i < blockBorder.Length; i++) {
        blockBorder[i].SetActive(false);
      }
    
      // hintBlocks are filled only by UseHint, so the flags are reset only when that mode is
      // active.
      if (isHintMode) {
        for (int i = 0; i < hintBlocks.Length; i++) {
          hintBlocks[i].GetComponent<Block>().isHint = false;
        }
      }
      
      isFreeHint = false;
      isHintMode = false;
    }
  }
}
