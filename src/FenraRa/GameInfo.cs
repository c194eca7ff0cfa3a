/*
 * Holds the game's fixed settings as compile-time constants: identifiers, feature switches, store
 * links for both platforms and Android options.
 */
namespace FenraRa
{
    public static class GameInfo
    {
        /// <summary>
        /// Because these are const, their values are copied into every assembly that uses them, so
        /// changing one means rebuilding those assemblies.
        /// </summary>
        public const string ApplicationId = "YOUR_APPLICATION_ID";
        public const string ChannelId = "YOUR_CHANNEL_ID";
        public const bool UseSCC = false;
        public const bool UseRanking = true;
        public const bool UsePresent = false;
        public const bool UsePush = true;
        public const string BundleId = "com.lantezo.LGPSH";
        public const string IosMarketAppLink = "itms-app://itunes.apple.com/en/app/line/id798519009";
        public const string IosMarketBrowserLink = "https://itunes.apple.com/jp/app/id798519009";
        public const bool IosEnableAppController = true;
        public const string AndroidMarketAppLink = "market://details?id=com.lantezo.LGPTT";
        public const string AndroidMarketBrowserLink = "https://play.google.com/store/apps/details?id=com.lantezo.LGPTT";
        public const string AndroidPushTitle = "";
        /// <summary>
        /// This timing setting is kept as a string, not a number.
        /// </summary>
        public const string AndroidCacheHitTime = "3000";
        public const string AndroidWelcomeViewClass = "com.lantezo.lgcore.login.WelcomeViewActivity";
        public const bool AndroidUsePushSample = true;
    }
}
