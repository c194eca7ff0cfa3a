/*
 * Loops a walking sprite animation on the attached UISprite, using the atlas of the player's
 * active costume. Start loads that atlas once. Update moves to the next frame each time more than
 * 0.05 seconds have built up, and makes the sprite pixel-perfect on the first frame change only.
 */
using UnityEngine;

namespace Zenletia.World
{
    public class BearMove : MonoBehaviour
    {
        UISprite m_uiSprite;
        int m_iFrame;
        float m_fCurTime;
        string spriteName = "zenletia_move_0";
        int spriteCount = 8;
        bool isFirstTime = true;
        string costumeId;

        void Start()
        {
            m_iFrame = 0;
            m_uiSprite = gameObject.GetComponent<UISprite>();
            costumeId = CostumeInspector.instance.GetMyActiveCostumeId();
            m_uiSprite.atlas = CostumeInspector.instance.GetCostumeAtlas(costumeId);
        }

        void Update()
        {
            if (m_uiSprite == null)
            {
                return;
            }
            m_fCurTime += Time.deltaTime;

            if (m_fCurTime > 0.05f)
            {
                m_iFrame++;
                m_fCurTime = 0.0f;
                // Counting restarts at 1, so frame 0 is never shown: with spriteCount 8 the names
                // cycle from zenletia_move_01 to zenletia_move_07.
                if (m_iFrame >= spriteCount)
                {
                    m_iFrame = 1;
                }
                m_uiSprite.spriteName = costumeId + "/" + (spriteName + m_iFrame);

                if (isFirstTime)
                {
                    m_uiSprite.MakePixelPerfect();
                    isFirstTime = false;

                }
            }
        }
    }
}
