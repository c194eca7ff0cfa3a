/*
 * Shows the treasure book as a three-column scrolling grid that can be sorted both ways and picked
 * from. Show copies the inspector's treasure list and pads it with "COMING_SOON" placeholders. It
 * then sorts the list with Order and hands it to the EndlessScrollView. After that it opens the
 * layer and plays the background drop-in tween. A pick, or a missing list, goes through OnBack,
 * which plays the tween in reverse and hides the layer when it finishes. While the scroll button
 * is held, LateUpdate moves the panel each frame. The sort direction is static, so it outlives
 * each instance until OnBack or OnClose resets it.
 */
using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Support;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.World
{
    public class TreasureScrollLayer : LayerManager
    {
        /// <summary>
        /// Holds the real treasures followed by placeholder entries; Order changes the order field
        /// of these entries while sorting.
        /// </summary>
        private List<Treasure> treasures = new List<Treasure>();
        private UISprite background = null;
        private EndlessScrollView scrollView = null;

        private bool bButtonScroll = false;

        private UIPanel uipanel;
        /// <summary>
        /// Panel's starting local y, read once in GetRefObject; LateUpdate caps button scrolling at
        /// this value plus the scrollable height.
        /// </summary>
        private float fOrgPos_UIPanel;

        private UISprite sortArrow = null;
        private int deviceHeight = 0;
        /// <summary>
        /// Static, so the sort direction carries over to the next instance unless OnBack or OnClose
        /// has reset it to false.
        /// </summary>
        private static bool isAscend = false;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            Show();
        }

        protected override void GetRefObject()
        {
            Transform root = this.transform;
            background = root.Find("Background").GetComponent<UISprite>();
            scrollView = root.Find("Background/List/Panel").GetComponent<EndlessScrollView>();
            sortArrow = root.Find("Background/Sort/Button/Arrow").GetComponent<UISprite>();
			
			uipanel = root.Find("Background/List/Panel").GetComponent<UIPanel>();
			fOrgPos_UIPanel = uipanel.transform.localPosition.y;
        }

        protected override void SetActiveStatus()
        {
        }

        private void Show()
        {
            // Starting spot for the background before the TweenPosition on it is played in
            // BackgroundScrollDown.
            background.transform.localPosition = new Vector3(0f, 1800f, 0f);
            ChangeOrderButton();

            if (TreasureInspector.instance.treasureBookList != null)
            {
                for (int i = 0; i < TreasureInspector.instance.treasureBookList.Length; i++)
                {
                    treasures.Add(TreasureInspector.instance.treasureBookList[i]);
                }

                // Always adds one to three placeholders. For example, 7 treasures give 7 % 3 = 1
                // and 2 placeholders, making 9. 9 treasures give 0 and a full row of 3, making 12.
                int comingSoonCnt = 3 - (treasures.Count % 3);

                for (int i = 0; i < comingSoonCnt; i++)
                {
                    Treasure comingsoonData = new Treasure();
                    comingsoonData.id = "COMING_SOON";
                    comingsoonData.name = "COMING_SOON" + i;
                    // -1 is the marker Order swaps for 100000 and back, which puts placeholders
                    // after ordinary treasures in either direction.
                    comingsoonData.order = -1;

                    treasures.Add(comingsoonData);
                }

                treasures.Sort(Order);

                scrollView.List = treasures;

                scrollView.OnClickItem = OnClickItem;
                scrollView.Refresh(50);

                scrollView.movement = UIScrollView.Movement.Vertical;
            }
            else
            {
                // With no list there is nothing to show, so the layer goes straight to its closing
                // tween.
                OnBack();
                return;
            }

            Hashtable ht = new Hashtable();
            ht.Add("direction", LayerManager.Direction.NONE);
            ht.Add("duration", 0f);
            // Opens with no direction and zero duration. The callback resets the scroll position
            // and then starts the background's own tween.
            Show(() =>
            {
                scrollView.ResetPosition();
                BackgroundScrollDown();
            },ht);
            


        }

        private void BackgroundScrollDown()
        {
            TweenPosition tp = background.gameObject.GetComponent<TweenPosition>();
            tp.PlayForward();
            
            // Invoke calls by method name, so renaming PlaySoundScrollDown silently drops the
            // sound. The delay matches the tween's start delay.
            Invoke("PlaySoundScrollDown", tp.delay);
        }

        private void BackgroundScrollUp()
        {

            SoundManager.instance.PlaySound("treasure_scroll_2", false);

            TweenPosition tp = background.gameObject.GetComponent<TweenPosition>();
            // These changes stay on the TweenPosition component: closing runs 0.3 s with no delay.
            tp.duration = 0.3f;
            tp.delay = 0f;
            // Set replaces any earlier onFinished handlers, so the layer is hidden exactly when
            // the reverse tween ends.
            EventDelegate.Set(tp.onFinished, () => {
                SceneManager.instance.HideLayer(null);
            });
            
            tp.PlayReverse();
        }

        private void PlaySoundScrollDown()
        {
            SoundManager.instance.PlaySound("treasure_scroll_2", false);
        }

        private void OnClickItem(GridItemBase gridItemBase)
        {
            if(gridItemBase.model != null)
            {
                // A model that is not a Treasure gives null here.
                Treasure model = (gridItemBase.model as Treasure);

                // Placeholder cells cannot be picked.
                if (string.Equals(model.id, "COMING_SOON"))
                {
                    return;
                }

                // The picked id is left in param before the layer closes.
                this.param = model.id;
                OnBack();
            }
            
        }

        private void ScrollUpDown()
        {
            // Sets scrollV to the item count, placeholders included.
            scrollView.scrollV = treasures.Count;
        }

        private void pressScrollButton()
        {
            // While this flag is set, LateUpdate scrolls the panel on every frame.
            bButtonScroll = true;

        }
        private void releaseScrollButton()
        {
            bButtonScroll = false;

        }



        public void LateUpdate()
        {

            if (bButtonScroll)
            {
                Vector2 viewSize = uipanel.GetViewSize();

                // Scrollable height is rows times cell height minus the view height, and never below
                // zero; e.g. 10 items are 4 rows, and with 100 cells in a 250 view that leaves 150.
                float fScrollHeight = Mathf.Max(0f, scrollView.grid.cellHeight * (treasures.Count / 3 + (treasures.Count % 3 > 0 ? 1 : 0)) - viewSize.y);

                // The step covers the full scrollable height in about a quarter second. For
                // example, with a height of 150 and deltaTime 0.02, val is 12.
                float val = fScrollHeight * Time.deltaTime * 4;
                // Keeps the panel from going past its furthest position. If it sits at origin +
                // 145 with height 150, the step of 12 is cut to 5.
                if (uipanel.transform.localPosition.y + val > fOrgPos_UIPanel + fScrollHeight)
                {
                    val = fOrgPos_UIPanel + fScrollHeight - uipanel.transform.localPosition.y;
                }

                scrollView.buttonScroll(val);
            }

        }

	    private void ChangeOrder()
        {
            isAscend = !isAscend;
            ChangeOrderButton();
            treasures.Sort(Order);
            // Refresh is needed so the visible cells show the new order.
            scrollView.Refresh();
        }

        private void ChangeOrderButton()
        {
            // Sets the arrow sprite and click sound to match the current direction. Show calls
            // this too, so the button matches a direction carried over by the static field.
            if(isAscend)
            {
                sortArrow.spriteName = "treasure_sort_up";
                
                this.transform.Find("Background/Sort/Button").GetComponent<Button>().soundOnClick = "treasure_grade1";
            }
            else
            {
                sortArrow.spriteName = "treasure_sort_down";
                this.transform.Find("Background/Sort/Button").GetComponent<Button>().soundOnClick = "treasure_grade2";
            }
        }

		/// <summary>
		/// Comparer for List.Sort. It first rewrites the -1 or 100000 sentinel on both items to
		/// suit the direction. When isAscend is false, lower order comes first and placeholders
		/// become 100000 and go last. When it is true, higher order comes first and placeholders
		/// become -1 and again go last. Any real treasure whose order is exactly -1 or 100000 is
		/// rewritten the same way.
		/// </summary>
		private static int Order(Treasure item1, Treasure item2)
        {
            if (isAscend)
            {
                if (item1.order == 100000)
                {
                    item1.order = -1;
                }
                if (item2.order == 100000)
                {
                    item2.order = -1;
                }
            }
            else
            {
                if (item1.order == -1)
                {
                    item1.order = 100000;
                }
                if (item2.order == -1)
                {
                    item2.order = 100000;
                }
            }

		    if (item1.order < item2.order)
            {
                if (isAscend)
                    return 1;
                else
                    return -1;
            }
            else if (item1.order == item2.order)
                return 0;
            else
            {
                if (isAscend)
                    return -1;
                else
                    return 1;
            }
        }

        private void OnBack()
        {
            // Resets the direction so the next opening starts in the default order.
            isAscend = false;
            BackgroundScrollUp();

        }

        private void OnClose()
        {
            isAscend = false;
            // Hides this layer, and on completion hides one more layer.
            SceneManager.instance.HideLayer(() => {
                SceneManager.instance.HideLayer(null);
             });
            
        }

    }
}
