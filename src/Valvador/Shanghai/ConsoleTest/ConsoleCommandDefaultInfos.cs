/*
 * Scene component holding one UILabel reference assigned in the inspector.
 */
using UnityEngine;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Support.ABTest;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleCommandDefaultInfos : MonoBehaviour
    {
        public UILabel textUi;
    }
}
