// Stand-in for the third-party AdMob ad plug-in: an interstitial is ready once one was loaded, and
// showing it only prints that it was shown.
using UnityEngine;

namespace admob
{
    public class AdProperties
    {
    }

    public class Admob
    {
        static Admob instance;
        bool loaded;

        public static Admob Instance()
        {
            if (instance == null)
            {
                instance = new Admob();
            }
            return instance;
        }

        public void initSDK(string appID, AdProperties properties)
        {
        }

        public void loadInterstitial(string unitID)
        {
            loaded = true;
        }

        public bool isInterstitialReady()
        {
            return loaded;
        }

        public void showInterstitial()
        {
            Debug.Log("interstitial ad shown");
            loaded = false;
        }
    }
}
