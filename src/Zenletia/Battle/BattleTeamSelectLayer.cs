/*
 * Plays a slot machine animation that ends by revealing the team the player was placed in, flanked
 * by the neighbouring team marks. Two seconds after the reveal it closes itself and passes the
 * caller's callback to HideLayer. Initialize takes the team and the callback, finds the widgets
 * and builds the four team mark names. It then starts two coroutines in parallel, a blinking frame
 * and a spinning slot, each lasting about three seconds.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
    public class BattleTeamSelectLayer : LayerManager
    {
        private UISprite frameEffect;
        private UISprite slotEffect;
        private GameObject slotItems;
        private GameObject selectEffect;
        private GameObject result;
        private UISprite[] items = new UISprite[3];

        /// <summary>
        /// Sprite names for team ids 1 to 4 of this team's type, stored at index id - 1.
        /// </summary>
        private string[] itemName = new string[4];

        private BattleTeam battleTeam;
        private System.Action callback;

        public override void Initialize(object[] param)
        {
            base.Initialize(param);

            battleTeam = (BattleTeam)param[0];
            callback = (System.Action)param[1];

            SetRefObject();
            SetItem();
            Show();
        }

        private void SetRefObject()
        {
            frameEffect = transform.Find("Frame/Effect").GetComponent<UISprite>();
            slotEffect = transform.Find("Slot/Effect").GetComponent<UISprite>();
            slotItems = transform.Find("Slot/Items").gameObject;
            selectEffect = transform.Find("Slot/SelectEffect").gameObject;
            result = transform.Find("Result").gameObject;
            items[0] = transform.Find("Result/Item").GetComponent<UISprite>();
            items[1] = transform.Find("Slot/Items/Item1").GetComponent<UISprite>();
            items[2] = transform.Find("Slot/Items/Item2").GetComponent<UISprite>();
        }

        private void Show()
        {
            StartCoroutine(StartFrameEffect());
            StartCoroutine(StartSlotEffect());

            Show(null, null);
        }

        private void SetItem ()
        {
            for (int i = 0; i < 4; i++)
            {
                itemName[i] = ImagePath.GetTeamMarkImage(battleTeam.battleTeamType, i+1);
            }
        }

        IEnumerator StartFrameEffect()
        {
            for (int i = 1; i <= 30; i++)
            {
                yield return new WaitForSeconds(0.1f);
                // Alternates between suffixes 1 and 0 every 0.1 seconds for 30 steps, about three
                // seconds in all.
                frameEffect.spriteName = "myteam_slot_light" + i % 2;
            }
        }

        IEnumerator StartSlotEffect()
        {
            SoundManager.instance.PlaySound("medal_slot_turn");
            for (int i = 1; i <= 30; i++)
            {
                yield return new WaitForSeconds(0.1f);
                // Alternates between frames 2 and 1. After the 30 steps the select effect appears,
                // the spinning slot is hidden 0.2 seconds later, and the result follows another
                // 0.2 seconds on.
                slotEffect.spriteName = "battle_teamicon_ani"+(i % 2 + 1);
            }
            selectEffect.SetActive(true);

            yield return new WaitForSeconds(0.2f);
            slotEffect.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.2f);
            ShowResult();
        }

        private void ShowResult()
        {
            // The team id must be 1 to 4 for these indexes to stay in range. The side items wrap
            // around, so id 1 shows marks 4 and 2 beside it, and id 4 shows marks 3 and 1.
            items[0].spriteName = itemName[battleTeam.id - 1];
            items[1].spriteName = itemName[(battleTeam.id - 2 + itemName.Length) % itemName.Length];
            items[2].spriteName = itemName[(battleTeam.id) % itemName.Length];
            slotItems.SetActive(true);
            result.SetActive(true);
            SoundManager.instance.PlaySound("se_battle_start");

            // Invoke finds Close by its name string, so renaming Close stops the layer from
            // closing.
            Invoke("Close", 2);
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(callback);
        }
    }
}
