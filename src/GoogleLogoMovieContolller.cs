/*
 * Plays the intro logo movie and, three seconds later, loads the prologue on first launch or the
 * title scene on later launches. In-app purchase setup starts at the same time and, on success,
 * requests product data for the first seven product IDs.
 */
using UnityEngine;
using System.Collections;

public class GoogleLogoMovieContolller : MonoBehaviour {
	
	void Start () {
		Handheld.PlayFullScreenMovie("Intro_GooglePlayLogo.mp4", Color.white, FullScreenMovieControlMode.Hidden);
		StartCoroutine(DelayLoadScene(3f));
		
		
		PlugInManager._sharedInstance.InitInAppPurchase(InAppSuccessCallback, InAppFailedCallback);
	}
	
	void InAppSuccessCallback()
	{
		// Indexes 0 to 6 are read, so the product ID array needs at least seven entries.
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[0]);
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[1]);
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[2]);
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[3]);
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[4]);
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[5]);
		PlugInManager._sharedInstance.RequestProductData(PlugInManager._sharedInstance._androidProductID[6]);
	}
	
	void InAppFailedCallback()
	{
		Debug.Log("In App Init Failed");
	}
	
	IEnumerator DelayLoadScene(float duration)
	{
		yield return new WaitForSeconds( duration );
		// Only the key's presence matters; the stored 0 is never read. The key is written before
		// the prologue loads, so the next launch goes straight to the title scene.
		if( PlayerPrefs.HasKey("SAW_PROLOGUE") == true )
		{
			Application.LoadLevel("NewTitleScene");	
		}
		else
		{
			PlayerPrefs.SetInt("SAW_PROLOGUE", 0);
			Application.LoadLevel("3.Prologue_New");
		}
	}
}
