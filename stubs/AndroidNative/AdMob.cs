// Stand-in for the Android ad plug-in (AdMob through Android Native): interstitials that load and show as a plain stand-in.
using System;
using SA.Common.Pattern;

public enum GoogleGender { Unknown, MALE, FEMALE }
public enum AndroidMonth { January = 1, February, March, April, May, June, July, August, September, October, November, December }

public static class AndroidAdMob
{
    public static AndroidAdMobController Client { get { return AndroidAdMobController.Instance; } }
}

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
    const int AdFrames = 120;   // an interstitial stays open this many frames (2 s)
    public event Action OnInterstitialLoaded = delegate { };
    public event Action OnInterstitialOpened = delegate { };
    public event Action OnInterstitialClosed = delegate { };
    bool _loaded;

    public void Init(string adUnitId) { }
    public void SetInterstisialsUnitID(string id) { }
    public void SetGender(GoogleGender gender) { }
    public void AddKeyword(string keyword) { }
    public void SetBirthday(int year, AndroidMonth month, int day) { }
    public void TagForChildDirectedTreatment(bool tag) { }

    public void LoadInterstitialAd() { Later(1, () => { _loaded = true; OnInterstitialLoaded(); }); }

    public void ShowInterstitialAd()
    {
        if (!_loaded) return;
        _loaded = false;
        Later(1, () => OnInterstitialOpened());
        Later(1 + AdFrames, () => OnInterstitialClosed());
    }
}
