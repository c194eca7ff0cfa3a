/*
 * Scene component holding one public Reporter reference for the inspector.
 */
using UnityEngine;



namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTest : MonoBehaviour
    {
        public Reporter reporter;
    }
}
