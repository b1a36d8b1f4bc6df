// Stand-ins for the Unity Ads and Admob plugins (not their code): no ad service is reached; each
// ad is printed, ends at once and reports back as the plugins do.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>
        /// Always true in this stub; in Unity Ads it is true only once the placement has an ad
        /// loaded.
        /// </summary>
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options = null)
        {
            Console.WriteLine("Unity Ads: show " + placementId);
            // The callback runs at once inside Show and always with Finished; the real plugin
            // reports when the ad ends, and may report Skipped or Failed.
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public static class AdPosition
    {
        public const int BOTTOM_CENTER = 5;
    }

    public static class AdmobEvent
    {
        public const string onAdLoaded = "onAdLoaded";
        public const string onAdClosed = "onAdClosed";
    }

    public class Admob
    {
        static readonly Admob instance = new Admob();
        bool interstitialReady;

        public event AdmobEventHandler interstitialEventHandler;
        public event AdmobEventHandler bannerEventHandler;

        public static Admob Instance() => instance;

        public void initAdmob(string bannerId, string interstitialId) => Console.WriteLine("Admob: init " + bannerId + " " + interstitialId);

        public void showBannerRelative(AdSize size, int position, int marginY, string instanceName)
        {
            Console.WriteLine("Admob: show banner " + instanceName);
            bannerEventHandler?.Invoke(AdmobEvent.onAdLoaded, instanceName);
        }

        public void removeBanner(string instanceName) => Console.WriteLine("Admob: remove banner " + instanceName);

        public bool isInterstitialReady() => interstitialReady;

        public void loadInterstitial()
        {
            interstitialReady = true;
            Console.WriteLine("Admob: interstitial loaded");
        }

        public void showInterstitial()
        {
            if (!interstitialReady)
                return;
            interstitialReady = false;
            Console.WriteLine("Admob: show interstitial");
            interstitialEventHandler?.Invoke(AdmobEvent.onAdClosed, "");
        }

        // No rewarded video is ever loaded.
        public bool isRewardedVideoReady() => false;

        public void showRewardedVideo() => Console.WriteLine("Admob: no rewarded video");
    }
}
