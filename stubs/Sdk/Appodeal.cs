// Stand-in for the Appodeal ads SDK: no ad is loaded unless a test's own call loads one
// (Appodeal.SetLoaded). show() of a loaded ad plays it at once: on the next frame the listener
// hears it shown, finished (rewarded video) and closed, or shown and closed before its end when a
// test's own call says the player closes it (Appodeal.ClosedEarly). Every call is kept in Appodeal.Calls.
using System.Collections.Generic;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShowFailed();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
        void onRewardedVideoClicked();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;
        static readonly HashSet<int> loaded = new HashSet<int>();
        static IInterstitialAdListener interstitialListener;
        static IRewardedVideoAdListener rewardedListener;
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Test hook: the player closes a rewarded video before its end.</summary>
        public static bool ClosedEarly;

        /// <summary>Test hook: an ad of this type has (or has not) been loaded.</summary>
        public static void SetLoaded(int adType, bool isLoaded)
        {
            if (isLoaded)
                loaded.Add(adType);
            else
                loaded.Remove(adType);
        }

        public static bool isLoaded(int adType)
        {
            Calls.Add("isLoaded " + adType);
            return loaded.Contains(adType);
        }

        public static bool canShow(int adType)
        {
            Calls.Add("canShow " + adType);
            // canShow here only repeats isLoaded, while the Appodeal SDK also applies the
            // placement's settings.
            return loaded.Contains(adType);
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitialListener = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedListener = listener;
        }

        public static bool show(int adType)
        {
            Calls.Add("show " + adType);
            if (!loaded.Remove(adType))
                return false;
            Engine.Post(() =>
            {
                if (adType == INTERSTITIAL && interstitialListener != null)
                {
                    interstitialListener.onInterstitialShown();
                    interstitialListener.onInterstitialClosed();
                }
                else if (adType == REWARDED_VIDEO && rewardedListener != null)
                {
                    rewardedListener.onRewardedVideoShown();
                    if (!ClosedEarly)
                        rewardedListener.onRewardedVideoFinished(1, "reward");
                    rewardedListener.onRewardedVideoClosed(!ClosedEarly);
                }
            });
            return true;
        }
    }
}
