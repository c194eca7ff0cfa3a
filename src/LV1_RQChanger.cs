using UnityEngine;

public class LV1_RQChanger : MonoBehaviour
{
    public int RenderQueue;

	/// <summary>
	/// Sets renderQueue on shared materials, so every other object using those materials is
	/// affected too.
	/// </summary>
	void Start ()
    {
        //taget 이하에 모든 컴포넌트를 돌면서 Renderer가 있고 머터리얼이 있는 경우 renderQueue 값 설정
        Transform[] mTransList = GetComponentsInChildren<Transform>();
        foreach (Transform mTrans in mTransList)
        {
            MeshRenderer rderer = mTrans.gameObject.GetComponent<MeshRenderer>();
            ParticleSystemRenderer rderer2 = mTrans.gameObject.GetComponent<ParticleSystemRenderer>();

            if (rderer != null && rderer.sharedMaterial != null)
            {
                rderer.sharedMaterial.renderQueue = RenderQueue;
            }

            if (rderer2 != null && rderer2.sharedMaterial != null)
            {
                rderer2.sharedMaterial.renderQueue = RenderQueue;
            }
        }
    }
}
