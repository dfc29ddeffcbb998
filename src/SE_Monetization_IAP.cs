/*
 * Handles Android in-app purchases of shop weapons and characters. Start registers every item's
 * SKU and the billing listeners once per process, then loads the store. A successful billing setup
 * leads to a product-details fetch, which consumes any product still owned and marks the store
 * ready. Purchase sends a request, the purchase callback consumes the item, and the consume
 * callback unlocks it. Because items are consumed right after purchase, the unlocked state is kept
 * in PlayerPrefs under the item's Name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SE_Monetization_IAP : MonoBehaviour {

	public static SE_Monetization_IAP instance;

	/// <summary>
	/// Set only after product details load; until then Purchase calls LoadStore again instead of
	/// buying.
	/// </summary>
	static bool _isInited = false;
	/// <summary>
	/// Static, so a reloaded scene with a new instance does not add the products or subscribe the
	/// handlers a second time.
	/// </summary>
	static bool ListnersAdded;


	// Use this for initialization
	void Start () {

		instance=this;
		if(!ListnersAdded)
		{
			for(int i=0;i<INVENTORY.instance.Weapons.Length;i++)
			{
				AndroidInAppPurchaseManager.Instance.AddProduct(INVENTORY.instance.Weapons[i].GetComponent<ShopItem>().SKU);
			}

			for(int i=0;i<INVENTORY.instance.Characters.Length;i++)
			{
				AndroidInAppPurchaseManager.Instance.AddProduct(INVENTORY.instance.Characters[i].GetComponent<ShopItem>().SKU);
			}

			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;        
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected; 
			AndroidInAppPurchaseManager.Instance.LoadStore ();
			ListnersAdded = true;
		}
	}

	static void OnBillingConnected(BillingResult result) {

		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		
		if(result.isSuccess) {

			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		} 
		
		
		Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
	}

	static void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		
		if(result.isSuccess == false) {
			Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
			return;
		}
		
		// Each product still marked purchased is consumed here, and OnProductConsumed then unlocks
		// it just as it would a fresh purchase.
		foreach(GoogleProductTemplate p in AndroidInAppPurchaseManager.Instance.Inventory.Products) {
			if(AndroidInAppPurchaseManager.Instance.Inventory.IsProductPurchased(p.SKU)) {
				AndroidInAppPurchaseManager.Instance.Consume(p.SKU.ToString());
			}
		}
		
		_isInited = true;
		GlobalVals.IAPInitialized = true;
	}



	public void OnEnable() {
		
	}


	public void Purchase(string SKU) {
		
		// Before OnRetrieveProductsFinised has succeeded, a call only reloads the store, and the
		// player has to tap again to buy.
		if(_isInited) {
			ScreenIntermission.instance.Show("Contacting store.");
			AndroidInAppPurchaseManager.Instance.Purchase(SKU);
		} else {
			AndroidInAppPurchaseManager.Instance.LoadStore();
		}
	}
	
	
	static void OnProductPurchased(BillingResult result) {
		if(result.isSuccess) {
			Debug.Log ("Product purchased, trying to consume: " + result.purchase.SKU + " - " + result.Purchase.PackageName);
			AndroidInAppPurchaseManager.Instance.Consume(result.purchase.SKU);
		}else{
			// A message containing cancelled is taken as the user backing out, so no failure popup
			// appears; the waiting screen is hidden in both cases.
			if(!result.message.Contains("cancelled"))
			{
				GAME.instance.ShowPopup("FAILED","Item not purchased.\n("+result.message+")");
			}
			ScreenIntermission.instance.Hide();
		}
	}
	
	static void OnProductConsumed(BillingResult result) {
		if(result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
			Debug.Log ("Attempting to consume product: " + result.purchase.SKU);
		}
		
		Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
	}

	/// <summary>
	/// Waits for the end of the frame, consumes every product still owned, then hides the waiting
	/// screen; each consume is reported through OnProductConsumed.
	/// </summary>
	IEnumerator CustomConsume()
	{
		yield return new WaitForEndOfFrame();
		foreach(GoogleProductTemplate p in AndroidInAppPurchaseManager.Instance.Inventory.Products) {
			Debug.Log ("In Inventory: " + p.SKU.ToString());
			if(AndroidInAppPurchaseManager.Instance.Inventory.IsProductPurchased(p.SKU)) {
				AndroidInAppPurchaseManager.Instance.Consume(p.SKU.ToString());
			}
		}

		ScreenIntermission.instance.Hide();
		yield break;
	}

	public static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
		ScreenIntermission.instance.Hide();
		// This static handler calls an instance method, so it needs instance to have been set by
		// Start.
		instance.UnlockContentForProduct(purchase.SKU);
		GoogleProductTemplate p = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(purchase.SKU);
		Debug.Log ("Product info: "+p.Price);
	}

	void UnlockContentForProduct(string SKU)
	{
		// Read before NoAds is set below, so the first purchase promises ad removal and later
		// purchases thank the player instead.
		string morestuff=PlayerPrefs.GetInt("NoAds")==1?"\n Thanks for your support!":"\nAs a gift.. you will no longer see ads.";
		Debug.Log(SKU);
		// The SKU's text picks the list: a SKU containing weap is looked up among Weapons and one
		// containing char among Characters. An unmatched SKU unlocks nothing but still turns ads
		// off below.
		if(SKU.Contains("weap"))
		{
			for(int i=0;i<INVENTORY.instance.Weapons.Length;i++)
			{
				ShopItem comp=INVENTORY.instance.Weapons[i].GetComponent<ShopItem>(); 
				if(comp.SKU==SKU)
				{
					PlayerPrefs.SetInt(comp.Name,1);
					GAME.instance.ShowPopup("SUCCESS",comp.Name+" purchased."+morestuff);
					break;
				}
			}
		}
		else if(SKU.Contains("char"))
		{
			for(int i=0;i<INVENTORY.instance.Characters.Length;i++)
			{
				ShopItem comp=INVENTORY.instance.Characters[i].GetComponent<ShopItem>(); 
				if(comp.SKU==SKU)
				{
					PlayerPrefs.SetInt(comp.Name,1);
					GAME.instance.ShowPopup("SUCCESS",comp.Name+" purchased."+morestuff);
					break;
				}
			}
		}

		ScreenIntermission.instance.Hide();
		// Runs after the PlayerPrefs write above, so the refreshed stores show the item as
		// unlocked.
		TOOLS.CallMethodOnAll("OnUpdateStores");

		PlayerPrefs.SetInt("NoAds",1);
	}

}
