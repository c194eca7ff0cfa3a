// Stand-in for the Chartboost ad SDK: no ad is ever shown; a show request answers that the interstitial failed to load.
using System;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Chartboost
    {
        public static event Action<CBLocation> didFailToLoadInterstitial;

        public static void showInterstitial(CBLocation location)
        {
            if (didFailToLoadInterstitial != null)
            {
                didFailToLoadInterstitial(location);
            }
        }
    }
}
