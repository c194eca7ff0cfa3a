/*
 * Declares a MonoBehaviour with no members.
 */
using UnityEngine;

namespace Zenletia.Support
{
    public class LanguageSourceInitializer : MonoBehaviour
    {
    }
}
