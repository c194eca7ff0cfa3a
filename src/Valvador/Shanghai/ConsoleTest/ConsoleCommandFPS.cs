/*
 * Scene component holding one UILabel reference, fpsTextUi, for the inspector.
 */
using UnityEngine;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleCommandFPS : MonoBehaviour
    {
        public UILabel fpsTextUi;
    }
}
