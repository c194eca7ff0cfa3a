/*
 * Sets renderQueue on the shared material of every MeshRenderer and ParticleSystemRenderer on this
 * object and its descendants, once at Start.
 */
using UnityEngine;

public class LV1_RQChanger : MonoBehaviour
{
    public int RenderQueue;

	void Start ()
    {
        //taget 이하에 모든 컴포넌트를 돌면서 Renderer가 있고 머터리얼이 있는 경우 renderQueue 값 설정
        Transform[] transforms = GetComponentsInChildren<Transform>();
        foreach (Transform t in transforms)
        {
            MeshRenderer meshRenderer = t.gameObject.GetComponent<MeshRenderer>();
            ParticleSystemRenderer particleRenderer = t.gameObject.GetComponent<ParticleSystemRenderer>();

            if (meshRenderer != null && meshRenderer.sharedMaterial != null)
            {
                // Writes to sharedMaterial, so every renderer using that material asset gets the
                // same queue value, not just this hierarchy.
                meshRenderer.sharedMaterial.renderQueue = RenderQueue;
            }

            if (particleRenderer != null && particleRenderer.sharedMaterial != null)
            {
                particleRenderer.sharedMaterial.renderQueue = RenderQueue;
            }
        }
    }
}
