/*
 * Plays a chain of animations on this object: an optional leave animation, a required move
 * animation, an optional arrive animation, then the completion callback and an optional
 * self-destroy. Each stage starts the next one by passing it to AnimGroup.Play as that animation's
 * completion callback. Move sets the tween endpoints and stores its flags before the chain starts.
 * PlayDestroy is separate from that chain and does not use those stored values.
 */
using System;

using UnityEngine;

namespace Zenletia.Support
{
    public class ObjectMoveAnim : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("from, to transform 설정용.")]
        TweenTransform moveTween;

        [SerializeField]
        [Tooltip("can be null")]
        AnimGroup leaveAnimGroup;

        [SerializeField]
        [Tooltip("moveTween Play 처리해야함")]
        AnimGroup moveAnimGroup;

        [SerializeField]
        [Tooltip("can be null")]
        AnimGroup arriveAnimGroup;

        [SerializeField]
        [Tooltip("파괴될때의 이펙트. 수동 호출")]
        AnimGroup manualDestroyAnimGroup;

        [SerializeField]
        [Tooltip("도착 이펙트 실행시, 차일드로 연결할지 여부")]
        bool attachToChildOnArrive;

        public bool hasDestroyAnim { get { return manualDestroyAnimGroup != null; } }

        /// <summary>
        /// Set by Move and read only in Done at the end of the chain, so a second Move before the
        /// chain finishes replaces the earlier values.
        /// </summary>
        bool destroyOnEnd;

        Action onPlayDone;
        public void Move(Transform from, Transform to, bool destroyOnEnd = false, Action onPlayDone = null)
        {
            this.destroyOnEnd = destroyOnEnd;
            this.onPlayDone = onPlayDone;

            moveTween.from = from;
            moveTween.to = to;

            StartLeaveAnim();
        }

        public void PlayDestroy(Action onPlayDone = null)
        {
            // Unity's implicit bool conversion also treats a destroyed AnimGroup as absent, so the
            // callback is then invoked directly.
            if (manualDestroyAnimGroup)
            {
                manualDestroyAnimGroup.Play(onPlayDone);
            }
            else
            {
                if (onPlayDone != null)
                {
                    onPlayDone();
                }
            }
        }

        void StartLeaveAnim()
        {
            if (leaveAnimGroup != null)
            {
                leaveAnimGroup.Play(StartMoveAnim);
            }
            else
            {
                StartMoveAnim();
            }
        }

        void StartMoveAnim()
        {
            // Unlike the other stages this one has no null check, so moveAnimGroup must always be
            // assigned.
            moveAnimGroup.Play(StartArriveAnim);
        }

        void StartArriveAnim()
        {
            if (arriveAnimGroup != null)
            {
                if (attachToChildOnArrive)
                {
                    // Reparents under the destination only when an arrive animation exists; if
                    // there is none, the object keeps its current parent.
                    transform.SetParent(moveTween.to);
                }

                arriveAnimGroup.Play(Done);
            }
            else
            {
                Done();
            }
        }

        void Done()
        {
            // The callback runs before Destroy is requested, so it can still use this object and
            // its GameObject.
            if (onPlayDone != null)
            {
                onPlayDone();
            }

            if (destroyOnEnd)
            {
                Destroy(gameObject);
            }
        }
    }
}
