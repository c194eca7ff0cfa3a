/*
 * Drives one entry of a world selection list: a caller binds a WorldNavigateInfo through
 * UpdateData, and the component redraws the entry to match it. Awake caches the tail object and
 * three sibling roots, one per state. SetInfo compares the entry's worldNum with the user's
 * activeWorld to pick one root, and looks up that root's widgets into shared fields. It then fills
 * in the number label, the star count and progress bar, a sprite theme, and up to three friend
 * photos. Awake must run before UpdateData, because SetInfo uses the cached roots. A click on the
 * entry passes the stored info back through OnClickItem.
 */
using System;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class WorldNavigateItem : MonoBehaviour
    {
        // index
        private int wrapIndex = -1;                         // 每个节点的 wrapIndex
        /// <summary>
        /// Stored by UpdateData together with wrapIndex; both stay at -1 until the first call.
        /// </summary>
        private int realIndex = -1;                         // 每个节点的 realIndex

        /// <summary>
        /// Set by UpdateData; SetInfo reads it without a null check, so UpdateData must receive a
        /// non-null info.
        /// </summary>
        private WorldNavigateInfo worldNavigateInfo = null; // 每个节点的 data

        /// <summary>
        /// Cached once in Awake; hidden at the start of every SetInfo and shown again at its end
        /// only for world 1.
        /// </summary>
        private GameObject backgroundTail = null;

        /// <summary>
        /// Exactly one of these three roots is active after each SetInfo call.
        /// </summary>
        private GameObject worldNoOpen = null;              // 未解锁节点的父节点
        private GameObject worldOpen = null;                // 已解锁可游玩节点的父节点
        private GameObject worldOpenMax = null;             // 已解锁当前所游玩节点的父节点

        /// <summary>
        /// The fields from here to gameFriend3 are not cached once. SetInfo reassigns them on every
        /// call from whichever root is active. The locked branch reassigns only worldNum and the
        /// four friend objects, so the other fields keep whatever an earlier call left, or null on
        /// a fresh item.
        /// </summary>
        private UISprite background = null;                 // 背景
        private UILabel worldNum = null;                    // 关数

        private UILabel gatheredStar = null;                // 收集星星文字
        private UISlider gatheredStarProgressbar = null;    // 收集星星进度条
        private GameObject perfect = null;                  // Perfect

        private GameObject gameFriendEmpty = null;          // 友达为空时候的父节点
        private GameObject gameFriend1 = null;              // 已购买友达为 1 的时候
        private GameObject gameFriend2 = null;              // 已购买友达为 2 的时候
        private GameObject gameFriend3 = null;              // 已购买友达为 3 的时候

        /// <summary>
        /// Invoked from OnClick with the bound info; may stay null.
        /// </summary>
        public Action<WorldNavigateInfo> OnClickItem;       // item 点击事件回调

        /// <summary>
        /// Set in SetInfo to 45, or to 60 for world 1. It is the divisor for the progress bar and
        /// the threshold for the perfect styling.
        /// </summary>
        private int gatheredStarMax = 0;                    // 每关获得最大星的数量

        private void Awake()
        {
            // Paths are relative to this object. Transform.Find returns null for a missing child,
            // so the .gameObject access throws if the prefab lacks any of these children.
            Transform trans = transform;

            backgroundTail = trans.Find("Background/Tail").gameObject;

            worldNoOpen = trans.Find("NoOpen").gameObject;
            worldOpen = trans.Find("Open").gameObject;
            worldOpenMax = trans.Find("OpenMax").gameObject;
        }

        /// <summary>
        /// 更新每个节点的数据
        /// </summary>
        /// <param name="wrapIndex"></param>
        /// <param name="realIndex"></param>
        /// <param name="worldNavigateInfo"></param>
        public void UpdateData(int wrapIndex, int realIndex, WorldNavigateInfo worldNavigateInfo)
        {
            // Overwrites the previous binding, so a pooled item can be rebound to another world;
            // SetInfo then redraws every part of it.
            this.wrapIndex = wrapIndex;
            this.realIndex = realIndex;
            this.worldNavigateInfo = worldNavigateInfo;

            SetInfo();
        }

        /// <summary>
        /// 设置节点各种效果
        /// </summary>
        private void SetInfo()
        {
            // Hidden first and decided again at the end, so a rebound item never keeps the tail
            // from world 1.
            backgroundTail.SetActive(false);

            // The state comes from comparing worldNum with activeWorld: below it uses Open, equal
            // uses OpenMax, above it uses NoOpen. For example, with activeWorld 5, world 3 is
            // Open, world 5 is OpenMax and world 7 is NoOpen.
            Transform trans = transform;

            // 已解锁可游玩的节点
            if (worldNavigateInfo.worldNum < SingletonGameobject<LocalInfo>.instance.User.activeWorld)
            {
                //显示与不显示的节点
                worldNoOpen.SetActive(false);
                worldOpen.SetActive(true);
                worldOpenMax.SetActive(false);

                // The same fields serve all three roots, so the widgets are looked up again under
                // Open/ on each call.
                background = trans.Find("Open/Background").GetComponent<UISprite>();
                worldNum = trans.Find("Open/WorldNum").GetComponent<UILabel>();
                gatheredStar = trans.Find("Open/GatheredStar").GetComponent<UILabel>();
                gatheredStarProgressbar = trans.Find("Open/Progressbar").GetComponent<UISlider>();
                perfect = trans.Find("Open/Perfect").gameObject;
                gameFriendEmpty = trans.Find("Open/GameFriendEmpty").gameObject;
                gameFriend1 = trans.Find("Open/GameFriend1").gameObject;
                gameFriend2 = trans.Find("Open/GameFriend2").gameObject;
                gameFriend3 = trans.Find("Open/GameFriend3").gameObject;

                // Open and NoOpen put the label here directly. The OpenMax branch leaves its label
                // position to the star block below.
                worldNum.transform.localPosition = new Vector3(-55.5f, 42f, 0f);
            }
            // 当前所游玩的节点
            else if (worldNavigateInfo.worldNum == SingletonGameobject<LocalInfo>.instance.User.activeWorld)
            {
                //显示与不显示的节点
                worldNoOpen.SetActive(false);
                worldOpen.SetActive(false);
                worldOpenMax.SetActive(true);

                // These are the same child names as in the Open branch, under the OpenMax root
                // instead.
                background = trans.Find("OpenMax/Background").GetComponent<UISprite>();
                worldNum = trans.Find("OpenMax/WorldNum").GetComponent<UILabel>();
                gatheredStar = trans.Find("OpenMax/GatheredStar").GetComponent<UILabel>();
                gatheredStarProgressbar = trans.Find("OpenMax/Progressbar").GetComponent<UISlider>();
                perfect = trans.Find("OpenMax/Perfect").gameObject;
                gameFriendEmpty = trans.Find("OpenMax/GameFriendEmpty").gameObject;
                gameFriend1 = trans.Find("OpenMax/GameFriend1").gameObject;
                gameFriend2 = trans.Find("OpenMax/GameFriend2").gameObject;
                gameFriend3 = trans.Find("OpenMax/GameFriend3").gameObject;
            }
            // 未解锁的节点
            else
            {
                //显示与不显示的节点
                worldNoOpen.SetActive(true);
                worldOpen.SetActive(false);
                worldOpenMax.SetActive(false);

                // Only the label and the friend objects are looked up here. The background, star
                // label, bar and Perfect badge are not reassigned.
                worldNum = trans.Find("NoOpen/WorldNum").GetComponent<UILabel>();
                gameFriendEmpty = trans.Find("NoOpen/GameFriendEmpty").gameObject;
                gameFriend1 = trans.Find("NoOpen/GameFriend1").gameObject;
                gameFriend2 = trans.Find("NoOpen/GameFriend2").gameObject;
                gameFriend3 = trans.Find("NoOpen/GameFriend3").gameObject;

                worldNum.transform.localPosition = new Vector3(-55.5f, 42f, 0f);
            }

            // 隐藏所有友达相关的
            gameFriend1.SetActive(false);
            // All three slots start hidden, and the friend block below re-enables only as many
            // slots as the list holds.
            gameFriend2.SetActive(false);
            gameFriend3.SetActive(false);

            // 设置节点的数据
            worldNum.text = worldNavigateInfo.worldNum.ToString();

            // Needs both star widgets. On a fresh item in the locked state they are still null, so
            // this whole block, including the sprite theme, is skipped.
            if (gatheredStar != null && gatheredStarProgressbar != null)
            {
                // Example: 30 stars in world 2 gives 30 / 45 ≈ 0.667, while the same 30 stars in
                // world 1 gives 30 / 60 = 0.5.
                gatheredStarMax = 45;
                if (worldNavigateInfo.worldNum == 1)
                {
                    gatheredStarMax = 60;
                }

                // [FFF900]…[-] is NGUI color markup that tints only the collected count, e.g. "12
                // / 45".
                gatheredStar.text = string.Format("[FFF900]{0}[-] / {1}", worldNavigateInfo.gatheredStars, gatheredStarMax);
                // The cast to float comes first; plain integer division would give 0 for any count
                // below the maximum.
                float progress = (float)worldNavigateInfo.gatheredStars / gatheredStarMax;

                // Exactly zero hides the bar. A nonzero value below 0.078 is raised to 0.078: for
                // example, 3 of 45 ≈ 0.067 becomes 0.078, while 4 of 45 ≈ 0.089 is kept.
                if (progress == 0f)
                {
                    gatheredStarProgressbar.gameObject.SetActive(false);
                }
                else if (progress > 0f && progress < 0.078f)
                {
                    progress = 0.078f;
                }

                // Re-shows a bar that an earlier call on this same item may have hidden.
                if (progress > 0f)
                {
                    gatheredStarProgressbar.gameObject.SetActive(true);
                }

                // Assigned even when the bar is hidden, so a zero-star item holds the value 0.
                gatheredStarProgressbar.value = progress;

                // 设置背景效果的不同表现
                if (worldNavigateInfo.worldNum < SingletonGameobject<LocalInfo>.instance.User.activeWorld)
                {
                    // Reaching gatheredStarMax picks the perfect theme and shows the Perfect
                    // badge. Any lower count uses the basic sprites, and a count above the maximum
                    // also counts as perfect.
                    if (worldNavigateInfo.gatheredStars < gatheredStarMax)
                    {
                        if (background != null)
                        {
                            background.spriteName = "world_navi_basic_bg";
                        }

                        if (perfect != null)
                        {
                            perfect.SetActive(false);
                        }

                        if (gameFriendEmpty != null)
                        {
                            // The empty icon and every friend frame take the theme now, whether
                            // shown or not. The friend block below then only has to toggle
                            // visibility.
                            gameFriendEmpty.GetComponent<UISprite>().spriteName = "world_navi_basic_ico";
                        }

                        if (gameFriend1 != null)
                        {
                            gameFriend1.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_basic_line";
                        }

                        if (gameFriend2 != null)
                        {
                            gameFriend2.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_basic_line";
                        }

                        if (gameFriend3 != null)
                        {
                            gameFriend3.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_basic_line";
                        }
                    }
                    else
                    {
                        if (background != null)
                        {
                            background.spriteName = "world_navi_perfect_bg";
                        }

                        if (perfect != null)
                        {
                            perfect.SetActive(true);
                        }

                        if (gameFriendEmpty != null)
                        {
                            gameFriendEmpty.GetComponent<UISprite>().spriteName = "world_navi_perfect_ico";
                        }

                        if (gameFriend1 != null)
                        {
                            gameFriend1.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_perfect_line";
                        }

                        if (gameFriend2 != null)
                        {
                            gameFriend2.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_perfect_line";
                        }

                        if (gameFriend3 != null)
                        {
                            gameFriend3.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_perfect_line";
                        }
                    }
                }
                else if (worldNavigateInfo.worldNum == SingletonGameobject<LocalInfo>.instance.User.activeWorld)
                {
                    // The current world uses the on theme until it is perfect, and then the same
                    // perfect theme as a cleared world.
                    if (worldNavigateInfo.gatheredStars < gatheredStarMax)
                    {
                        if (background != null)
                        {
                            background.spriteName = "world_navi_on_bg";
                        }

                        if (perfect != null)
                        {
                            perfect.SetActive(false);
                        }

                        if (gameFriendEmpty != null)
                        {
                            gameFriendEmpty.GetComponent<UISprite>().spriteName = "world_navi_on_ico";
                        }

                        if (gameFriend1 != null)
                        {
                            gameFriend1.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_on_line";
                        }

                        if (gameFriend2 != null)
                        {
                            gameFriend2.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_on_line";
                        }

                        if (gameFriend3 != null)
                        {
                            gameFriend3.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_on_line";
                        }

                        // Only the current, non-perfect entry moves the number label to (-64, 41);
                        // every other path puts it at (-55.5, 42).
                        worldNum.transform.localPosition = new Vector3(-64f, 41f, 0f);
                    }
                    else
                    {
                        if (background != null)
                        {
                            background.spriteName = "world_navi_perfect_bg";
                        }

                        if (perfect != null)
                        {
                            perfect.SetActive(true);
                        }

                        if (gameFriendEmpty != null)
                        {
                            gameFriendEmpty.GetComponent<UISprite>().spriteName = "world_navi_perfect_ico";
                        }

                        if (gameFriend1 != null)
                        {
                            gameFriend1.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_perfect_line";
                        }

                        if (gameFriend2 != null)
                        {
                            gameFriend2.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_perfect_line";
                        }

                        if (gameFriend3 != null)
                        {
                            gameFriend3.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_perfect_line";
                        }

                        worldNum.transform.localPosition = new Vector3(-55.5f, 42f, 0f);
                    }
                }
                else
                {
                    // Locked worlds get the off theme whatever their star count, and the Perfect
                    // badge is turned off if a reference to it is held.
                    if (background != null)
                    {
                        background.spriteName = "world_navi_off_bg";
                    }

                    if (perfect != null)
                    {
                        perfect.SetActive(false);
                    }

                    if (gameFriendEmpty != null)
                    {
                        gameFriendEmpty.GetComponent<UISprite>().spriteName = "world_navi_off_ico";
                    }

                    if (gameFriend1 != null)
                    {
                        gameFriend1.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_off_line";
                    }

                    if (gameFriend2 != null)
                    {
                        gameFriend2.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_off_line";
                    }

                    if (gameFriend3 != null)
                    {
                        gameFriend3.transform.Find("Frame").GetComponent<UISprite>().spriteName = "world_navi_off_line";
                    }
                }
            }

            // A null or empty list shows the empty marker. Counts of one to three enable that many
            // slots and load their photos. A count above three matches no branch, so the marker is
            // hidden and all three slots stay hidden.
            if (worldNavigateInfo.gameFriends != null && worldNavigateInfo.gameFriends.Count > 0)
            {
                gameFriendEmpty.SetActive(false);
                if (worldNavigateInfo.gameFriends.Count == 1)
                {
                    gameFriend1.SetActive(true);
                    // LoadPhoto receives the friend's pictureUrl and the slot's Profile texture;
                    // gameFriends[i] always feeds slot i+1.
                    ProfilePhotoManager.instance.LoadPhoto(worldNavigateInfo.gameFriends[0].pictureUrl, gameFriend1.transform.Find("Profile").GetComponent<UITexture>());
                    // A single friend sits at x 16, the same spot as the middle slot when there
                    // are three friends.
                    gameFriend1.transform.localPosition = new Vector3(16f, 11f, 0f);
                }
                else if (worldNavigateInfo.gameFriends.Count == 2)
                {
                    gameFriend1.SetActive(true);
                    gameFriend2.SetActive(true);
                    ProfilePhotoManager.instance.LoadPhoto(worldNavigateInfo.gameFriends[0].pictureUrl, gameFriend1.transform.Find("Profile").GetComponent<UITexture>());
                    // Two friends are placed at x -8 and x 41.
                    gameFriend1.transform.localPosition = new Vector3(-8f, 11f, 0f);
                    ProfilePhotoManager.instance.LoadPhoto(worldNavigateInfo.gameFriends[1].pictureUrl, gameFriend2.transform.Find("Profile").GetComponent<UITexture>());
                    gameFriend2.transform.localPosition = new Vector3(41f, 11f, 0f);
                }
                else if (worldNavigateInfo.gameFriends.Count == 3)
                {
                    gameFriend1.SetActive(true);
                    gameFriend2.SetActive(true);
                    gameFriend3.SetActive(true);
                    ProfilePhotoManager.instance.LoadPhoto(worldNavigateInfo.gameFriends[0].pictureUrl, gameFriend1.transform.Find("Profile").GetComponent<UITexture>());
                    // Three friends are placed at x -28, 16 and 60, each in its own slot.
                    gameFriend1.transform.localPosition = new Vector3(-28f, 11f, 0f);
                    ProfilePhotoManager.instance.LoadPhoto(worldNavigateInfo.gameFriends[1].pictureUrl, gameFriend2.transform.Find("Profile").GetComponent<UITexture>());
                    gameFriend2.transform.localPosition = new Vector3(16f, 11f, 0f);
                    ProfilePhotoManager.instance.LoadPhoto(worldNavigateInfo.gameFriends[2].pictureUrl, gameFriend3.transform.Find("Profile").GetComponent<UITexture>());
                    gameFriend3.transform.localPosition = new Vector3(60f, 11f, 0f);
                }
            }
            else
            {
                gameFriendEmpty.SetActive(true);
            }

            // Only world 1 shows the tail; the else repeats the reset done at the top of the
            // method.
            if (worldNavigateInfo.worldNum == 1)
            {
                backgroundTail.SetActive(true);
            }
            else
            {
                backgroundTail.SetActive(false);
            }
        }

        /// <summary>
        /// 点击节点事件
        /// </summary>
        private void OnClick()
        {
            // Has no caller in this file, so it is reached by Unity messaging by name. The null
            // check lets an item with no listener ignore clicks. Before UpdateData runs, the
            // argument is null.
            if (OnClickItem != null)
            {
                OnClickItem(worldNavigateInfo);
            }
        }
    }
}
