/*
 * Localization contracts and enumerations: parameter lookup, bundle asset loading, translation and
 * language data flags, plural categories and spreadsheet update modes.
 */
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public interface IResourceManager_Bundles
    {
        UnityEngine.Object LoadFromBundle(string path, System.Type assetType);
    }

    public enum TranslationFlag : byte
    {
        Normal = 1,
        AutoTranslated = 2
    }

    public enum eLanguageDataFlags
    {
        /// <summary>
        /// Each value is a separate bit, so the values can be combined with bitwise OR even though
        /// the enum has no Flags attribute.
        /// </summary>
        DISABLED = 1,
        KEEP_LOADED = 2,
        NOT_LOADED = 4
    }

    public enum ePluralType
    {
        Zero = 0,
        One,
        Two,
        Few,
        Many,
        Plural
    }

    public enum eSpreadsheetUpdateMode
    {
        None = 0,
        Replace,
        Merge,
        AddNewTerms
    }
}
