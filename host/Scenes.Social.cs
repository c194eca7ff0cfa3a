// The Player's part for friends, profile, settings and language, notices, notifications: the prefabs' shapes
// the code relies on (their buttons, filled arrays) and the language source the game loads.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterSocial()
    {
        Placeholder.PrefabContents["LanguageSourceList"] = LanguageSources;
        Placeholder.PrefabContents["I2Languages"] = Languages;
        Placeholder.PrefabContents["SettingLayer"] = Settings;
        Placeholder.PrefabContents["LanguageSelectLayer"] = LanguageSelect;
    }

    // A button of a layer's prefab: its area, and the message a click sends to the layer's object.
    static GameObject LayerButton(GameObject layer, string path, string functionName)
    {
        GameObject go = layer;
        foreach (string name in path.Split('/')) go = Named(go, name) ?? Child(go, name);
        go.AddComponent<BoxCollider>().size = new Vector3(100f, 60f, 0f);
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        Object.DestroyImmediate(message.target);
        message.target = layer;
        message.functionName = functionName;
        return go;
    }

    // Resources/Prefabs/LanguageSourceList: every scene uses the one language source of Resources/I2Languages.
    static void LanguageSources(GameObject prefab)
    {
        LanguageSourceList list = prefab.AddComponent<LanguageSourceList>();
        list.defaultLanguageInfo = new LanguageSourceList.LanguageInfo
        {
            sceneName = string.Empty,
            path = "I2Languages",
            bundleName = string.Empty,
            dependencyBundleNames = new List<string>()
        };
    }

    // The language source: the languages the game offers (WorldLanguageSelectLayer), no terms of its own.
    static void Languages(GameObject prefab)
    {
        I2.Loc.LanguageSource source = prefab.AddComponent<I2.Loc.LanguageSource>();
        source.mLanguages.Add(new I2.Loc.LanguageData { Name = SystemLanguage.English.ToString(), Code = "en" });
        source.mLanguages.Add(new I2.Loc.LanguageData { Name = SystemLanguage.Japanese.ToString(), Code = "ja" });
        source.mLanguages.Add(new I2.Loc.LanguageData { Name = SystemLanguage.Chinese.ToString(), Code = "zh" });
    }

    // SettingLayer (of its name): its switches and the buttons to the other pages.
    static void Settings(GameObject prefab)
    {
        prefab.AddComponent<Zenletia.World.SettingLayer>();
        LayerButton(prefab, "Body/Bgm/TogggleButton", "ToggleBgm");
        LayerButton(prefab, "Body/SoundEffect/TogggleButton", "ToggleSoundEffect");
        LayerButton(prefab, "Body/LineMessage/TogggleButton", "ToggleLineMessage");
        LayerButton(prefab, "Body/Language", "ShowLanguageSelect");
        LayerButton(prefab, "Body/Help", "ShowHelp");
        LayerButton(prefab, "Body/Notice", "ShowNotice");
        LayerButton(prefab, "Body/News", "ShowEventNoticeBanner");
        LayerButton(prefab, "Body/PushNotification", "ShowPushNotification");
        LayerButton(prefab, "Top/Close", "Close");
    }

    // The language select: a button for each language, OK and close.
    static void LanguageSelect(GameObject prefab)
    {
        LayerButton(prefab, "Body/English", "SelectEnglish");
        LayerButton(prefab, "Body/Japanese", "SelectJapanese");
        LayerButton(prefab, "Body/Chinese", "SelectChinese");
        LayerButton(prefab, "Body/Ok", "Ok");
        LayerButton(prefab, "Top/Close", "Close");
    }
}
