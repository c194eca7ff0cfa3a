/*
 * Scene component holding one UILabel reference assigned in the inspector.
 */
using UnityEngine;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleCommandTimeScale : MonoBehaviour
    {
        public UILabel textUi;
    }
}
