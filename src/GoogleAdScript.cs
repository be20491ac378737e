/*
 * Shows Google Mobile Ads banner and interstitial ads, driven by two static flags that any code
 * can set and that Update checks every frame. Awake starts loading an interstitial. Setting
 * isShowInterstitial shows it on the next frame if it has loaded, destroying the banner first;
 * otherwise a new load starts. When the interstitial closes, its handler loads another one and
 * sets isRequestBanner, so the next Update creates a new bottom banner. No banner appears until
 * that flag is first set, because it starts false.
 */
using System;
using UnityEngine;

using GoogleMobileAds.Api;

public class GoogleAdScript : MonoBehaviour
{

    BannerView bannerView;
    InterstitialAd interstitial;
    /// <summary>
    /// Set by other code to ask for a show. ShowInterstitial clears it whether or not an ad was
    /// ready.
    /// </summary>
    public static bool isShowInterstitial;
    public static bool isRequestBanner = false;
    void Awake()
    {
        RequestInterstitial();
    }

    void Update()
    {
        // Banner creation runs here on the frame loop; the closed handler only raises the flag.
        if (isRequestBanner)
        {
            RequestBanner();
        }
        if (isShowInterstitial)
        {
            ShowInterstitial();
        }
    }

    private void RequestBanner()
    {
        // The flag is cleared first so one request makes one banner; each call builds a new
        // BannerView and replaces the field.
        isRequestBanner = false;
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_AD_UNIT_ID";
        // Create a smart banner at the bottom of the screen.
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        // Register for ad events.
        bannerView.AdLoaded += HandleAdLoaded;
        bannerView.AdFailedToLoad += HandleAdFailedToLoad;
        bannerView.AdOpened += HandleAdOpened;
        bannerView.AdClosing += HandleAdClosing;
        bannerView.AdClosed += HandleAdClosed;
        bannerView.AdLeftApplication += HandleAdLeftApplication;

        // Load a banner ad.
        bannerView.LoadAd(createAdRequest());
    }

    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_AD_UNIT_ID";
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(adUnitId);
        // Register for ad events.
        interstitial.AdLoaded += HandleInterstitialLoaded;
        interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.AdOpened += HandleInterstitialOpened;
        interstitial.AdClosing += HandleInterstitialClosing;
        interstitial.AdClosed += HandleInterstitialClosed;
        interstitial.AdLeftApplication += HandleInterstitialLeftApplication;

        // Load an interstitial ad.
        interstitial.LoadAd(createAdRequest());
    }

    // Returns an ad request with custom ad targeting.
    private AdRequest createAdRequest()
    {
        // The banner and the interstitial use the same request settings; the listed test devices
        // get test ads.
        return new AdRequest.Builder()
                .AddTestDevice("SIMULATOR")      // エミュレータでテスト広告を表示します。
                .AddTestDevice("DeviceID")  // 実機でテスト広告を表示します。
                .AddKeyword("game")                     // キーワードは「ゲーム」です。
                .SetGender(Gender.Unknown)               // 性別は「不明」です。
                .SetBirthday(new DateTime(1985, 1, 1))  // 誕生日は「1985年1月1日」です。
                .TagForChildDirectedTreatment(false)    // 子供向けではありません。
                .AddExtra("color_bg", "9B30FF")         // 背景色は「9B30FF」です。
                .Build();
    }

    private void ShowInterstitial()
    {
        // Because the flag is cleared before the check, an ad that is not ready only triggers a
        // reload and is not retried next frame.
        isShowInterstitial = false;
        if (interstitial.IsLoaded())
        {
            if (bannerView != null)
            {
                // The banner stays gone while the interstitial shows and comes back only when the
                // closed handler sets isRequestBanner.
                bannerView.Destroy();
            }
            interstitial.Show();
        }
        else
        {
            print("Interstitial is not ready yet.");
            // Starts a new load; nothing retries the show, so it must be asked for again once the
            // ad has loaded.
            RequestInterstitial();
        }
    }

    #region Banner callback handlers

    /// <summary>
    /// The banner handlers only log and change no state.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received.");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }

    #endregion

    #region Interstitial callback handlers

    /// <summary>
    /// Of the interstitial handlers, only the closed handler changes state.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        print("HandleInterstitialClosing event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
        // The banner is recreated on the next Update, and a new interstitial loads for the next
        // show.
        isRequestBanner = true;
        RequestInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }

    #endregion
}
