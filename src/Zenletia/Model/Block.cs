/*
 * Runs one board block on the UI: it shows the block's sprites and the sub-block objects attached
 * to it, and it handles press input and flip animations. Awake caches the game, logic and grid
 * managers from the BoardController singleton. Presses and releases go to GameManager unless
 * IsDead is true. Hide and Destroy retire the attached sub-blocks; Destroy then removes the block
 * from the grid at x, y, z. Flip and Rolling start a coroutine that steps the frame sprite and
 * shows the block again at the end. The last coroutine to finish asks GridItem to reposition the
 * block, and the flipStacked counter tracks how many are still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Game;
using Zenletia.Extensions;
using UnityEngine;

namespace Zenletia.Model
{
    public class Block : MonoBehaviour
    {
        /// <summary>
        /// Frame sprite suffixes for the flip animation. A full roll runs from 1 to 9, and a half
        /// flip runs between 1 and 5. PlayFlip maps indices 6 to 9 back onto 4 to 1.
        /// </summary>
        private int ROLLING_START = 1;
        private int ROLLING_MID = 5;
        private int ROLLING_END = 9;

        public UISprite frame;
        public UISprite image;
        public UISprite spImage;
        public GameObject bonusBlock;
        public GameObject itemBlock;
        public GameObject bombBlock;
        public GameObject destinyBlock;
        public GameObject treasureBlock;
        public BlockMole moleBlock;
        public GameObject spiritFeedBlock;
        public bool isRotate;

        private GameManager gameManager;        //게임 진행 관련
        private GridItem gridItem;              //블럭 생성 관련
        private GameLogic gameLogic;            //게임 로직

        /// <summary>
        /// Set by _makeBlinkBlocksBlinded. Hide clears it after destroying the eye objects, and
        /// MakeBlinkBlocksBlinded plays its effect only while it is set.
        /// </summary>
        private bool isBlindedBlock;
        /// <summary>
        /// Holds the eye objects. PlayFlip deactivates them for the length of a flip, and Hide
        /// destroys them when the block is blinded.
        /// </summary>
        private List<GameObject> hiddenObjectWhenFlipped = new List<GameObject>();

        /// <summary>
        /// An absolute Time.time deadline until which IsDead reports true. The value 0 means no
        /// temporary disable has been set.
        /// </summary>
        private float temporaryDisabledTime = 0f;
        /// <summary>
        /// Counts the PlayFlip coroutines still running, so that only the last one to finish asks
        /// GridItem to reposition the block.
        /// </summary>
        private int flipStacked = 0;

        /// <summary>
        /// Passed to the GameLogic Is...Block checks to decide which sprites and effects this block
        /// gets.
        /// </summary>
        public int shape { get; set; }
        /// <summary>
        /// Grid coordinates that are passed to GridItem.RemoveBlock and RepositionBlock.
        /// </summary>
        public int x { get; set; }
        public int y { get; set; }
        public int z { get; set; }
        public Vector3 screenPosition { get; set; }
        public bool isHint { get; set; }

        /// <summary>
        /// Other methods use these three managers without null checks, so BoardController must
        /// already expose them before any block awakes.
        /// </summary>
        void Awake()
        {
            gameManager = SingletonGameobject<BoardController>.instance.GameManager;
            gameLogic = SingletonGameobject<BoardController>.instance.LogicManager;
            gridItem = SingletonGameobject<BoardController>.instance.GridManager;
        }

        /// <summary>
        /// Dead or temporarily disabled blocks ignore both press and release. A press plays the
        /// input sound before GameManager is notified.
        /// </summary>
        public void OnPress(bool isDown)
        {
            if (IsDead)
            {
                return;
            }

            if (isDown)
            {
                SoundManager.instance.PlaySound("block_input");
                gameManager.OnPressBlock(gameObject);
            }
            else
            {
                gameManager.OnReleaseBlock(gameObject);
            }
        }

        /// <summary>
        /// Returns true only for blink blocks. With the boost on, the block gets the blinded sprite
        /// and two spinning eye children. Otherwise it gets a plain special sprite.
        /// MakePixelPerfect resizes the sprite to its native size.
        /// </summary>
        public bool SetBlockSpecialImage()
        {
            if (gameLogic.IsBlinkBlock(shape))
            {
                if (gameManager.IsBlinkBlockBoostEnabled)
                {
                    spImage.spriteName = "sblock20_01";
                    _makeBlinkBlocksBlinded();
                }
                else
                {
                    spImage.spriteName = "sblock_05";
                }

                spImage.enabled = true;
                spImage.MakePixelPerfect();

                return true;
            }

            return false;
        }

        public void SetSpecialImage()
        {
            spImage.enabled = true;
        }

        public void ReleaseSpecialImage()
        {
            spImage.enabled = false;
        }

        /// <summary>
        /// Re-enables the frame, the image and any special sprite. It does not bring back
        /// sub-blocks, because Hide has already deactivated them and dropped the references.
        /// </summary>
        protected virtual void Show()
        {
            frame.enabled = true;
            image.enabled = true;

            if (spImage != null)
            {
                spImage.enabled = true;
            }
        }

        /// <summary>
        /// True when a destiny, treasure or mole sub-block is attached. Destroy gives each of these
        /// three its own teardown call.
        /// </summary>
        public bool HasSelfDestroyEffect
        {
            get { return destinyBlock != null || treasureBlock != null || moleBlock != null; }
        }

        public void HideBlock()
        {
            Hide();
        }

        public void ClearBlock()
        {
            Hide();
        }

        /// <summary>
        /// Leaves the frame enabled, so PlayFlip can animate it after Rolling or Flip hides the
        /// block. It resets the special sprite's alpha to 1. It deactivates each attached sub-block
        /// and nulls the reference, so the block stops owning it. The destiny sub-block is reset
        /// before it is deactivated.
        /// </summary>
        protected virtual void Hide()
        {
            image.enabled = false;

            if (spImage != null)
            {
                spImage.enabled = false;
                spImage.GetComponent<UIWidget>().alpha = 1f;
            }

            if (bonusBlock != null)
            {
                bonusBlock.SetActive(false);
                bonusBlock = null;
            }

            if (itemBlock != null)
            {
                itemBlock.SetActive(false);
                itemBlock = null;
            }

            if (bombBlock != null)
            {
                bombBlock.SetActive(false);
                bombBlock = null;
            }

            if (destinyBlock != null)
            {
                destinyBlock.GetComponent<BlockDestiny>().ResetBlock(gameObject);
                destinyBlock.SetActive(false);
                destinyBlock = null;
            }

            if (treasureBlock != null)
            {
                treasureBlock.SetActive(false);
                treasureBlock = null;
            }

            if (moleBlock != null)
            {
                moleBlock.gameObject.SetActive(false);
                moleBlock = null;
            }

            if (spiritFeedBlock != null)
            {
                spiritFeedBlock.SetActive(false);
                spiritFeedBlock = null;
            }

            if (isBlindedBlock)
            {
                // This call resolves to UnityEngine.Object.Destroy rather than this class's
                // Destroy(bool) overload, because its argument is a GameObject.
                hiddenObjectWhenFlipped.ForEach(go => { Destroy(go); });
                hiddenObjectWhenFlipped.Clear();
                isBlindedBlock = false;
            }
        }

        public void SetFrameDepth(int d)
        {
            frame.depth = d;
        }

        /// <summary>
        /// Layers the sprites upward from the frame. For example, d = 10 gives frame 10, image 14
        /// and special sprite 18. Eye sprites take their depth when they are created and are not
        /// updated here.
        /// </summary>
        public void SetDepth(int d)
        {
            frame.depth = d;
            image.depth = d + 4;
            spImage.depth = d + 8;
        }

        /// <summary>
        /// Only plays a BlockChangeObject effect under this block, with a destroy timer of 2. It
        /// needs the block to be blinded already and first to be true; it never blinds the block
        /// itself.
        /// </summary>
        public void MakeBlinkBlocksBlinded(bool first)
        {
            if (isBlindedBlock && first)
            {
                GameObject blockChangeObjectPrefabEffect = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockChangeObject");
                GameObject blockChangeObjectEffectParent = NGUITools.AddChild(gameObject, blockChangeObjectPrefabEffect);
                blockChangeObjectEffectParent.SetActive(true);
                blockChangeObjectEffectParent.SetDestroyTimer(2);
            }
        }

        /// <summary>
        /// Always adds a BlockChangeObject child. It also adds a BossBlockCreate effect with timer
        /// 1 unless the block is a medal, firecracker, firecracker spin or spirit feed block. It
        /// then picks the effect sprite by block kind, and the first matching branch wins.
        /// </summary>
        public void StartChangeAnim()
        {
            GameObject blockChangeObjectPrefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BlockChangeObject");
            GameObject blockChangeObject = NGUITools.AddChild(gameObject, blockChangeObjectPrefab);

            if (!gameLogic.IsMedalBlock(shape) && !gameLogic.IsFirecrackerBlock(shape) && !gameLogic.IsFirecrackerSpinBlock(shape) && !gameLogic.IsSpiritFeedBlock(shape))
            {
                GameObject effect = NGUITools.AddChild(gameObject, AssetBundleManager.instance.LoadFrom<GameObject>("ingame", "BossBlockCreate"));
                effect.SetDestroyTimer(1);
            }

            string spriteName = "vs_ingame_start_effect_petskill_my";

            if (gameLogic.IsPvpBombBlock(shape) ||
                gameLogic.IsDestinyBlock(shape) ||
                gameLogic.IsQuestionBlock(shape) ||
                gameLogic.IsBlinkBlock(shape))
            {
                spriteName = "boss_attack_effect_block";
            }
            else if (gameLogic.IsMedalBlock(shape))
            {
                spriteName = "medal_ingame_start_effect_skill";
            }
            else if (gameLogic.IsFirecrackerBlock(shape) || gameLogic.IsFirecrackerSpinBlock(shape))
            {
                spriteName = "vs_ingame_start_effect_firework";
            }

            // The prefab needs a child named Image that carries a UISprite.
            blockChangeObject.transform.Find("Image").GetComponent<UISprite>().spriteName = spriteName;

            // On an inactive block, the change object stays as an inactive child with no destroy
            // timer.
            if (gameObject.activeSelf)
            {
                blockChangeObject.SetActive(true);
                blockChangeObject.SetDestroyTimer(2);
            }
        }

        /// <summary>
        /// Normal creation reuses StartChangeAnim. Other creation types map to an effect prefab;
        /// for OtherUser, paramData is cast to LineUser with as, so any other type reaches Refresh
        /// as null. The spawned effect gets no destroy timer here.
        /// </summary>
        public void PlayBlockCreationEffect(GameLogic.BlockCreationInfo.CreationType blockCreationType, object paramData = null)
        {
            if (blockCreationType == GameLogic.BlockCreationInfo.CreationType.Normal)
            {
                StartChangeAnim();

                return;
            }

            string prefabName = string.Empty;

            switch (blockCreationType)
            {
                case GameLogic.BlockCreationInfo.CreationType.InfiniteBlocks:
                    prefabName = "BlockCreatedByInfinite";
                    break;
                case GameLogic.BlockCreationInfo.CreationType.PetSkill:
                    if (gameLogic.IsHintPetBlock(shape) || gameLogic.IsPvpHintBlock(shape))
                    {
                        prefabName = "BlockCreatedByPetSkillExp";
                    }
                    else if (gameLogic.IsPvpExpBlock(shape))
                    {
                        prefabName = "BlockCreatedByPetSkillHint";
                    }
                    break;
                case GameLogic.BlockCreationInfo.CreationType.OtherUser:
                    if (gameLogic.IsBlockPlusBlock(shape))
                    {
                        prefabName = "BlockPlusCreateEffect";
                    }
                    break;
            }

            // Covers creation types without a case, and PetSkill or OtherUser blocks whose shape
            // matched no check.
            if (string.IsNullOrEmpty(prefabName))
            {
                return;
            }

            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>("ingame", prefabName);
            GameObject effectObj = NGUITools.AddChild(gameObject, prefab);

            if (blockCreationType == GameLogic.BlockCreationInfo.CreationType.OtherUser)
            {
                BlockPlusCreateEffect blockPlusCreateEffect = effectObj.GetComponent<BlockPlusCreateEffect>();
                LineUser lineUser = paramData as LineUser;

                blockPlusCreateEffect.Refresh(lineUser);
            }

            effectObj.SetActive(true);
        }

        /// <summary>
        /// Adds two eye sprites one depth above the special sprite, at local offsets (-21, 15) and
        /// (6, 15). They are tracked so that flips hide them and Hide destroys them.
        /// </summary>
        private void _makeBlinkBlocksBlinded()
        {
            isBlindedBlock = true;
            spImage.spriteName = "sblock20_01";
            spImage.MakePixelPerfect();

            GameObject eye1 = GetEyeSpriteObject(spImage.gameObject, spImage.depth + 1);
            eye1.transform.localPosition = new Vector3(-21, 15, 0);
            hiddenObjectWhenFlipped.Add(eye1);

            GameObject eye2 = GetEyeSpriteObject(spImage.gameObject, spImage.depth + 1);
            eye2.transform.localPosition = new Vector3(6, 15, 0);
            hiddenObjectWhenFlipped.Add(eye2);
        }

        /// <summary>
        /// If the new UISprite has no atlas, it borrows the atlas from the parent's UISprite. The
        /// eye then spins in a loop around z through 360 degrees.
        /// </summary>
        private GameObject GetEyeSpriteObject(GameObject parent, int depth)
        {
            UISprite eye = NGUITools.AddChild<UISprite>(parent);

            if (null == eye.atlas)
            {
                UISprite parentSprite = parent.GetComponent<UISprite>();

                if (null != parentSprite)
                {
                    eye.atlas = parentSprite.atlas;
                }
            }

            eye.spriteName = "sblock20_02";
            eye.depth = depth;
            eye.MakePixelPerfect();
            TweenRotation360 tr = eye.gameObject.AddComponent<TweenRotation360>();
            tr.style = UITweener.Style.Loop;
            tr.to = new Vector3(0, 0, 360);

            return eye.gameObject;
        }

        /// <summary>
        /// Unlike Hide, this deactivates the attached sub-blocks but keeps the references. It gives
        /// treasure, destiny and mole sub-blocks their destroy calls, then removes the block from
        /// GridItem, which it finds on the GameObject named GameManager.
        /// </summary>
        public void Destroy(bool firstBlock)
        {
            if (bonusBlock != null)
            {
                bonusBlock.SetActive(false);
            }

            if (itemBlock != null)
            {
                itemBlock.SetActive(false);
            }

            if (bombBlock != null)
            {
                bombBlock.SetActive(false);
            }

            if (treasureBlock != null)
            {
                // Any exception from the lookup or from Destroyed is swallowed, so grid removal
                // still runs.
                try
                {
                    Transform petTransform = GameObject.Find("GameManager").GetComponent<GameManager>().GetPetTransform();

                    treasureBlock.GetComponent<BlockTreasure>().Destroyed(gameObject, petTransform, firstBlock);
                }
                catch
                {
                }
            }

            if (destinyBlock != null)
            {
                destinyBlock.GetComponent<BlockDestiny>().ResetBlock(gameObject).Destroyed(gameObject);
                destinyBlock.SetActive(false);
            }

            if (moleBlock != null)
            {
                moleBlock.DestroyHole(firstBlock);
            }

            if (spiritFeedBlock != null)
            {
                spiritFeedBlock.SetActive(false);
            }

            GameObject.Find("GameManager").GetComponent<GridItem>().RemoveBlock(x, y, z);
        }

        /// <summary>
        /// Coroutines cannot be started on an inactive object, so inactive blocks skip the roll. A
        /// roll runs frames 1 to 9 and shows the block again at the end.
        /// </summary>
        public void Rolling(int floor)
        {
            if (gameObject.activeSelf == false)
            {
                return;
            }

            Hide();
            StartCoroutine(PlayFlip(ROLLING_START, ROLLING_END, floor));
        }

        /// <summary>
        /// A forward flip hides the block and stops at frame 5, leaving it hidden. A reverse flip
        /// runs from 5 back to 1 without hiding, then shows the block.
        /// </summary>
        public void Flip(int floor, bool isReverse)
        {
            if (gameObject.activeSelf == false)
            {
                return;
            }

            if (isReverse)
            {
                StartCoroutine(PlayFlip(ROLLING_MID, ROLLING_START, floor));
            }
            else
            {
                Hide();
                StartCoroutine(PlayFlip(ROLLING_START, ROLLING_MID, floor));
            }
        }

        /// <summary>
        /// Deactivates the eyes and steps the frame sprite "ef_rt01_0" plus an index, waiting 0.02
        /// s per step. For example, 1 to 9 gives frames 1, 2, 3, 4 and 5 at yaw 0, then 4, 3 and 2
        /// at yaw 180, then frame 1 with no wait.
        /// </summary>
        private IEnumerator PlayFlip(int start, int end, int floor)
        {
            hiddenObjectWhenFlipped.ForEach(go => go.SetActive(false));
            flipStacked++;

            // 일반 던전에서 3번 던전이 선택되지 않도록 수정
            if (floor == 3) { floor = 1; }

            floor = 1; // 5종 프레임에서 한 종류만 사용

            string flipFileName = "ef_rt0" + floor + "_0";
            frame.spriteName = flipFileName + start;
            frame.enabled = true;

            // Negating both ends lets the ascending loop walk downward. For example, 5 to 1
            // becomes -5 to -1, and Math.Abs yields 5, 4, 3, 2 and 1.
            if (start > end)
            {
                start = -start;
                end = -end;
            }

            for (int i = start; i <= end; i++)
            {
                int index = Math.Abs(i);
                float rot;
                float delay;

                // The final frame of a full roll maps 9 back to sprite 1, facing forward with no
                // wait.
                if (index == ROLLING_END)
                {
                    index = 10 - index;
                    rot = 0f;
                    delay = 0f;
                }
                else if (index > ROLLING_MID)
                {
                    index = 10 - index;
                    rot = 180f;
                    delay = 0.02f;
                }
                else
                {
                    rot = 0f;
                    delay = 0.02f;
                }

                frame.spriteName = flipFileName + index;
                frame.transform.localRotation = Quaternion.Euler(0, rot, 0);

                yield return new WaitForSeconds(delay);
            }

            flipStacked--;

            // Only runs that end at 1 or 9 show the block again, which means reverse flips and
            // full rolls. A forward half flip ends at 5 and leaves the block and its eyes hidden.
            if (Math.Abs(end) == ROLLING_START || Math.Abs(end) == ROLLING_END)
            {
                Show();
                hiddenObjectWhenFlipped.ForEach(go => go.SetActive(true));

                // Another flip is still running, so the reposition is left to whichever one
                // finishes last.
                if (flipStacked > 0)
                {
                    yield break;
                }

                GameObject.Find("GameManager").GetComponent<GridItem>().RepositionBlock(x, y, z);
            }
        }

        /// <summary>
        /// Applies GrayScale to each sprite that is present, and skips any that are null.
        /// </summary>
        public void SetGray(bool isGray)
        {
            if (frame != null)
            {
                frame.GetComponent<UISprite>().GrayScale(isGray);
            }

            if (image != null)
            {
                image.GetComponent<UISprite>().GrayScale(isGray);
            }

            if (spImage != null)
            {
                spImage.GetComponent<UISprite>().GrayScale(isGray);
            }
        }

        /// <summary>
        /// Toggles the attached sub-blocks without dropping their references, so they can be shown
        /// again later.
        /// </summary>
        public void SetActiveSubBlocks(bool b)
        {
            if (itemBlock != null)
            {
                itemBlock.SetActive(b);
            }

            if (bonusBlock != null)
            {
                bonusBlock.SetActive(b);
            }

            if (bombBlock != null)
            {
                bombBlock.SetActive(b);
            }

            if (destinyBlock != null)
            {
                destinyBlock.SetActive(b);
            }

            if (treasureBlock != null)
            {
                treasureBlock.SetActive(b);
            }

            if (moleBlock != null)
            {
                moleBlock.gameObject.SetActive(b);
            }

            if (spiritFeedBlock != null)
            {
                spiritFeedBlock.SetActive(b);
            }
        }

        /// <summary>
        /// Set only by Kill. The values keep whatever the latest successful Kill recorded.
        /// </summary>
        public bool TaggedBlockInPair { get; private set; }

        public Block TaggedBlock { get; private set; }

        /// <summary>
        /// Returns true when the block has been killed or when the temporary-disable deadline has
        /// not yet passed. The setter writes only _isDead, so clearing it does not end a temporary
        /// disable.
        /// </summary>
        public bool IsDead
        {
            get
            {
                return _isDead || (temporaryDisabledTime > 0f && temporaryDisabledTime > Time.time);
            }

            private set
            {
                _isDead = value;
            }
        }

        /// <summary>
        /// Stores a deadline rather than a duration. For example, s = 0.5 at Time.time 10 makes
        /// IsDead true until 10.5.
        /// </summary>
        public void SetTemporaryDisabledTime(float s)
        {
            temporaryDisabledTime = Time.time + s;
        }

        bool _isDead = false;

        //번개블록 상호작용 프로세싱
        public bool Kill(bool taggedBlockInPair, Block taggedBlock)
        {
            // Succeeds only once. A block that is already dead or temporarily disabled returns
            // false and keeps its earlier tag values.
            if (IsDead)
            {
                return false;
            }

            IsDead = true;
            TaggedBlockInPair = taggedBlockInPair;
            TaggedBlock = taggedBlock;
            return true;
        }

        //죽었던 블록이 살아나는 경우 처리(낙하로직 체크에서 사용)
        public void StillAlive()
        {
            // Clears both death flags so the block can be killed again. It leaves any
            // temporary-disable deadline in place.
            IsDead = false;
            IsReadyToDead = false;
        }

        /// <summary>
        /// A plain flag with public get and set. Within this class, only StillAlive clears it.
        /// </summary>
        bool _IsReadyToDead = false;
        public bool IsReadyToDead { get { return _IsReadyToDead; } set { _IsReadyToDead = value; } }
    }

}
