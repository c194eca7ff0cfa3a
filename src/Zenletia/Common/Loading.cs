/*
 * Persistent loading indicator: the object survives scene loads, and each time it is enabled it
 * rewinds the leaf tweeners, resets MGRRadioButtons and starts two endless coroutines that swap
 * the panda sprite and cycle the dots every 0.1 s.
 */
using Zenletia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenletia.Common
{
    public class Loading : MonoBehaviour
    {
        public GameObject bamboo;
        public GameObject leaf;
        public GameObject[] dot;

        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        void OnEnable()
        {
            //페이드효과를 위해 리소스로 가지고 있는 대나무 잎 넘김
            UITweener[] children = leaf.GetComponentsInChildren<UITweener>();
            foreach (UITweener t in children)
            {
                t.ResetToBeginning();
            }

            //dot도 초기화 해줌.
            MGRRadioButtons.Reset();

            StartCoroutine(StartBambooAnim());
            StartCoroutine(StartDotAnim());
        }


        IEnumerator StartBambooAnim()
        {
            int i = 0;
            while (true)
            {
                // Alternates 1, 2, 1, 2, switching between two sprite names.
                i = (i % 2) + 1;
                bamboo.GetComponent<UISprite>().spriteName = "ld_panda_0" + i;
                yield return new WaitForSeconds(0.1f);
            }
        }

        IEnumerator StartDotAnim()
        {
            int i = 0;
            while (true)
            {
                // Cycles 1 to 4: steps 1 to 3 show dots 0 to 2 one at a time and step 4 hides
                // every dot, so dot needs at least three entries.
                i = (i % 4) + 1;
                if (i == 4)
                {
                    for (int ib = 0; ib < dot.Length; ib++)
                    {
                        dot[ib].SetActive(false);
                    }
                }
                else
                {
                    dot[i - 1].SetActive(true);
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
