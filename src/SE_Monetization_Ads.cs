/*
 * Drives Android interstitial ads. Start sets up the AdMob client with the unit id and targeting,
 * subscribes to its load, open and close events and to scene loading, and requests the first ad.
 * Entering the MainMenu scene calls ShowInterstitial. That call does nothing when the NoAds
 * preference is 1; otherwise it shows an ad only if one has loaded, then requests the next one
 * either way. The two flags are changed only by the ad callbacks and by CreateInterstitial.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SE_Monetization_Ads : MonoBehaviour
{
	public static SE_Monetization_Ads instance;

	public string InterstitialUnityId="ca-app-pub-XXXXXXXXXXXXXXXX/NNNNNNNNNN";
	
	public bool m_IsInterstitialsReady;
	public bool m_IsInterstitialShowing;
	// Use this for initialization
	void Start ()
	{
		instance = this;
		AndroidAdMob.Client.Init(string.Empty);

		AndroidAdMob.Client.SetInterstisialsUnitID(InterstitialUnityId);
		AndroidAdMob.Client.SetGender(GoogleGender.MALE);
		AndroidAdMob.Client.AddKeyword("game");
		AndroidAdMob.Client.AddKeyword("fps");
		AndroidAdMob.Client.AddKeyword("shooter");
		AndroidAdMob.Client.AddKeyword("action");
		AndroidAdMob.Client.AddKeyword("guns");
		AndroidAdMob.Client.AddKeyword("io");
		AndroidAdMob.Client.AddKeyword("battle royale");
		AndroidAdMob.Client.SetBirthday(1989, AndroidMonth.February, 18);
		AndroidAdMob.Client.TagForChildDirectedTreatment(false);


		AndroidAdMob.Client.OnInterstitialLoaded += OnInterstisialsLoaded;
		AndroidAdMob.Client.OnInterstitialOpened += OnInterstitialOpened;
		AndroidAdMob.Client.OnInterstitialClosed += OnInterstitialClosed;
		SceneManager.sceneLoaded += OnSceneLoaded;
		AndroidAdMob.Client.LoadInterstitialAd();
	}

	void CreateInterstitial()
	{ 
		if(m_IsInterstitialsReady)
		{
			m_IsInterstitialShowing = true;
			SA.Common.Pattern.Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
			Debug.Log("should see ad");
			// Stores the show time as DateTime.ToBinary text under LastAdTime, which
			// DateTime.FromBinary can read back.
			PlayerPrefs.SetString("LastAdTime",System.DateTime.Now.ToBinary().ToString());
			m_IsInterstitialsReady=false;
		}
		AndroidAdMob.Client.LoadInterstitialAd();
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if(scene.name=="MainMenu")
		{
			ShowInterstitial();
		}
	}

	IEnumerator WaitForInitialAd()
	{
		// Checks once per frame until an ad has loaded or USER.m_IsLoggedIn turns true, then shows
		// an ad only while Photon is disconnected.
		while(!m_IsInterstitialsReady && USER.m_IsLoggedIn==false)
		{
			yield return null;
		}

		if(PhotonNetwork.connectionState==ConnectionState.Disconnected)
		{
			ShowInterstitial();
		}
	}


	public void ShowInterstitial()
	{
		if(PlayerPrefs.GetInt("NoAds")==1)
		   {return;}
		CreateInterstitial();
	}

	void OnInterstisialsLoaded()
	{
		m_IsInterstitialsReady = true;
	}

	void OnInterstitialOpened()
	{
	}

	void OnInterstitialClosed()
	{
		m_IsInterstitialShowing = false;
	}
}
