/*
 * Returns the I2 Localization translation for a term key through LocalizationManager.
 */
using UnityEngine;
using I2.Loc;

namespace Zenletia.Support
{
    // Unityのローカライズ管理クラス
    public static class ScriptLocalization
    {
        // keyからI2.Locを使用し、各国語のテキストを返す
        public static string Get(string key)
        {
            return LocalizationManager.GetTermTranslation(key);
        }
    }
}
