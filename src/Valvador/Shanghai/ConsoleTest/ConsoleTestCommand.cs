/*
 * Scene component carrying a command string, its parameter, a hideWindow flag and an onHookCommand
 * event that takes the command and the parameter.
 */
using UnityEngine;

namespace Valvador.Shanghai.ConsoleTest
{
    public class ConsoleTestCommand : MonoBehaviour
    {
        public delegate void HookCommand(string command, string param);

        public string command;
        public string param;
        public bool hideWindow;
        public event HookCommand onHookCommand;

        UIButton buttonUi;
        ConsoleTest consoleTest;
    }
}
