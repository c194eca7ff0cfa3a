using System;
using System.Collections;
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Game
{
    /// <summary>
    /// The treasure chest a stage is played for: its sprite follows the box type, and its states
    /// (idle, unlock, open, disappear) are the Animator states of the chest prefab.
    /// </summary>
    public class IngameTreasureChest : MonoBehaviour
    {
        Animator animator;

        public void InitializeChest(TreasureBoxType type)
        {
            animator = GetComponent<Animator>();
            UISprite sprite = transform.Find("Chest").GetComponent<UISprite>();
            sprite.spriteName = "treasure_chest_" + type.ToString().ToLower();
        }

        public void PlayIdleAnimation()
        {
            animator.Play("Idle");
        }

        /// <summary>Shown over the board when the stage starts: the chest drops in and rests.</summary>
        public IEnumerator PlayIngameTreasureAnimation()
        {
            gameObject.SetActive(true);
            yield return StartCoroutine(PlayState("Appear"));
            PlayIdleAnimation();
        }

        public IEnumerator PlayDisappearAnimation()
        {
            yield return StartCoroutine(PlayState("Disappear"));
            gameObject.SetActive(false);
        }

        public void UnlockChest(Action onComplete)
        {
            StartCoroutine(Unlock(onComplete));
        }

        IEnumerator Unlock(Action onComplete)
        {
            yield return StartCoroutine(PlayState("Unlock"));
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void OpenChest()
        {
            animator.Play("Open");
        }

        IEnumerator PlayState(string state)
        {
            animator.Play(state);
            yield return null;
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
        }
    }
}
