/*
 * Plays a stage-start heart effect as a coroutine: Awake caches child particle systems and hides
 * everything, then PlayEffect shows the center heart, waits, plays a start sound chosen by grand
 * prix mode, hides the heart and fires each cached particle system once.
 */
using System.Collections;
using Zenletia.Extensions;
using Zenletia.Support;
using UnityEngine;

public class StageReadyUseHeart : MonoBehaviour
{
    public BaramCustomizedParticle baramParticle;
    public GameObject centerHeartObject;
    private ParticleSystem[] particleSystems;

    private void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        centerHeartObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public IEnumerator PlayEffect()
    {
        gameObject.SetActive(true);
        centerHeartObject.SetActive(true);

        centerHeartObject.ResetPlayTweeners(true);
        yield return new WaitForSeconds(0.4f);

        if (ZenleTiaUtils.IsGrandPrix() || ZenleTiaUtils.IsGrandPrixIngame())
        {
            SoundManager.instance.PlaySound("grandprix_startgame", false);
        }
        else
        {
            SoundManager.instance.PlaySound("game_start", false);
        }

        centerHeartObject.SetActive(false);

        baramParticle.Fire(1, .3f);

        foreach (ParticleSystem ps in particleSystems)
        {
            ps.loop = false;
            ps.gameObject.SetActive(true);
            ps.Play();
        }

        // Holds the coroutine open so a caller yielding on PlayEffect resumes only after the
        // particles have had time to play.
        yield return new WaitForSeconds(1.5f);
    }

    public void OnArriveHeart()
    {
    }
}
