/*
 * Draws one treasure cell in a grid. Init caches the child widgets by path and hides the level,
 * lock, in-use and empty markers, SetData stores the Treasure, and UpdateData draws it, so Init
 * and SetData must both come before UpdateData. A treasure the user owns above level 0 shows its
 * level at full opacity, plus an in-use mark when its id is among the user's active treasures. An
 * unowned or level-0 treasure shows a lock at quarter opacity. The COMING_SOON id shows only the
 * empty slot.
 */
using UnityEngine;

using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Extensions;
using Zenletia.Model;

namespace Zenletia
{
    namespace World
    {
        public class TreasureScrollItem : GridItemBase
        {
            private Treasure treasure;
            private GameObject treasureInfo;
            private UILabel treasureName;
            private UILabel treasureLevel;
            private UITexture treasureGrade;
            private UITexture treasureIcon;
            private GameObject treasureLock;
            private GameObject treasureInUse;
            private GameObject treasureEmpty;

            /// <summary>
            /// The base Init runs first, then the children are cached, since SetActiveStatus uses
            /// them.
            /// </summary>
            public override void Init(int index)
            {
                base.Init(index);
                GetRefObject();
                SetActiveStatus();
            }

            void GetRefObject()
            {
                Transform trans = this.transform;
                treasureInfo = trans.Find("TreasureInfo").gameObject;
                treasureName = trans.Find("TreasureInfo/Name").GetComponent<UILabel>();
                treasureLevel = trans.Find("TreasureInfo/Level").GetComponent<UILabel>();
                treasureGrade = trans.Find("TreasureInfo/Grade").GetComponent<UITexture>();
                treasureIcon = trans.Find("TreasureInfo/Icon").GetComponent<UITexture>();
                treasureLock = trans.Find("TreasureInfo/Lock").gameObject;
                treasureInUse = trans.Find("TreasureInfo/InUse").gameObject;
                treasureEmpty = trans.Find("Empty").gameObject;
            }

            void SetActiveStatus()
            {
                treasureLevel.gameObject.SetActive(false);
                treasureLock.SetActive(false);
                treasureInUse.SetActive(false);
                treasureEmpty.SetActive(false);
            }

            /// <summary>
            /// Only stores the treasure; nothing is redrawn until UpdateData. A non-Treasure object
            /// makes the cast throw.
            /// </summary>
            public override void SetData(object m)
            {
                base.SetData(m);
                treasure = (Treasure)m;
            }

            public override void UpdateData()
            {
                SetInfo();
            }

            void SetInfo()
            {
                // COMING_SOON marks a placeholder cell. It hides the info block and shows Empty
                // instead.
                if (!string.Equals(treasure.id, "COMING_SOON"))
                {
                    treasureInfo.SetActive(true);
                    treasureEmpty.SetActive(false);
                    // In-use is cleared first and set again only on a match below, so a reused
                    // cell does not keep an old mark.
                    treasureInUse.SetActive(false);

                    UserTreasure myTreasure = TreasureInspector.instance.GetMyTreasure(treasure.id);
                    if (myTreasure != null && myTreasure.level > 0)
                    {
                        treasureLevel.gameObject.SetActive(true);
                        treasureLock.gameObject.SetActive(false);

                        treasureLevel.gameObject.SetActive(true);
                        treasureLevel.text = string.Format("Lv.{0}", myTreasure.level);

                        treasureIcon.alpha = 1f;
                        // Scans the active treasures by id and stops at the first match; a null
                        // array means nothing is marked in use.
                        if (SingletonGameobject<LocalInfo>.instance.User.activeTreasures != null)
                        {
                            for (int i = 0; i < SingletonGameobject<LocalInfo>.instance.User.activeTreasures.Length; ++i)
                            {
                                if (string.Equals(myTreasure.treasureId, SingletonGameobject<LocalInfo>.instance.User.activeTreasures[i].treasureId))
                                {
                                    treasureInUse.SetActive(true);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        treasureLevel.gameObject.SetActive(false);
                        treasureLock.gameObject.SetActive(true);

                        // Unowned treasures keep their icon but dimmed to a quarter of full
                        // opacity.
                        treasureIcon.alpha = 0.25f;
                    }

                    // Name, grade and icon are set for locked and owned treasures alike.
                    treasureName.text = TreasureInspector.instance.GetTreasureNameString(treasure.id);
                    treasureGrade.mainTexture = TreasureInspector.instance.GetTextureGrade(treasure.grade);
                    treasureIcon.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);
                }
                else
                {
                    treasureInfo.SetActive(false);
                    treasureEmpty.SetActive(true);
                }

            }
        }
    }
}
