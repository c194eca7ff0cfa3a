// Stand-in for I2 Localization's LocalizationManager and LanguageSource: terms and languages come from the LanguageSource components the game loads; a missing term answers empty.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    [Serializable]
    public class TermData
    {
        public string Term;

        /// <summary>
        /// One translation per language of the source, in the order of its mLanguages.
        /// </summary>
        public string[] Languages = new string[0];
    }

    /// <summary>
    /// Holds a set of languages and terms; it serves lookups from Awake until it is removed or destroyed.
    /// </summary>
    public class LanguageSource : MonoBehaviour
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        void Awake()
        {
            LocalizationManager.AddSource(this);
        }

        void OnDestroy()
        {
            LocalizationManager.RemoveSource(this);
        }

        internal int GetLanguageIndex(string language, bool allowDiscartingRegion = true)
        {
            for (int i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(mLanguages[i].Name, language, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            if (allowDiscartingRegion)
            {
                // "English (Canada)" matches "English".
                string baseName = RegionLess(language);
                for (int i = 0; i < mLanguages.Count; i++)
                {
                    if (string.Equals(RegionLess(mLanguages[i].Name), baseName, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        static string RegionLess(string language)
        {
            int paren = language.IndexOf('(');
            return (paren < 0 ? language : language.Substring(0, paren)).Trim();
        }

        internal bool TryGetTranslation(string term, string language, out string translation)
        {
            translation = null;
            int index = GetLanguageIndex(language);
            if (index < 0)
            {
                return false;
            }
            foreach (TermData data in mTerms)
            {
                if (data.Term == term)
                {
                    if (index < data.Languages.Length && !string.IsNullOrEmpty(data.Languages[index]))
                    {
                        translation = data.Languages[index];
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
    }

    public static class LocalizationManager
    {
        /// <summary>
        /// The sources in the order they came; a destroyed one (the engine's null) is skipped.
        /// </summary>
        public static readonly List<LanguageSource> Sources = new List<LanguageSource>();

        static string currentLanguage;

        /// <summary>
        /// The language of lookups: the one set, else English when a source has it, else the first
        /// language of the first source that has one.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                if (string.IsNullOrEmpty(currentLanguage))
                {
                    if (HasLanguage("English"))
                    {
                        return "English";
                    }
                    foreach (LanguageSource source in Sources)
                    {
                        if (source != null && source.mLanguages.Count > 0)
                        {
                            return source.mLanguages[0].Name;
                        }
                    }
                }
                return currentLanguage;
            }
            set
            {
                currentLanguage = value;
                Localize.LocalizeAll();
            }
        }

        public static void AddSource(LanguageSource source)
        {
            if (!Sources.Contains(source))
            {
                Sources.Add(source);
            }
        }

        public static void RemoveSource(LanguageSource source)
        {
            Sources.Remove(source);
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            foreach (LanguageSource source in Sources)
            {
                if (source != null && source.GetLanguageIndex(Language, AllowDiscartingRegion) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The term's text in the current language from the first source that has it; empty when
        /// no source has it.
        /// </summary>
        public static string GetTermTranslation(string Term)
        {
            string language = CurrentLanguage;
            if (!string.IsNullOrEmpty(Term) && !string.IsNullOrEmpty(language))
            {
                foreach (LanguageSource source in Sources)
                {
                    string translation;
                    if (source != null && source.TryGetTranslation(Term, language, out translation))
                    {
                        return translation;
                    }
                }
            }
            return string.Empty;
        }
    }
}
