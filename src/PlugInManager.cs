using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's side of the phone plug-in: Google Play billing, local notifications and the AdMob
/// unit ids. Calls go to the plug-in's Java class; its answers come back as calls by name on this
/// object (InAppInitSuccess, ProductData, PurchaseSuccess...). Sits in the first scene and lives on.
/// </summary>
public class PlugInManager : MonoBehaviour
{
	public static PlugInManager _sharedInstance;

	public delegate void StringCallback(string s);
	public delegate void VoidCallback();

	private const string _pluginClassName = "com.drarolio.plugin.DraroLioPluginActivity";

	// Gems 10, 50, 100, 200, 500, then the starter and special packages.
	public string[] _androidProductID = { "gem10", "gem50", "gem100", "gem200", "gem500", "starter_package", "special_package" };
	// [0] banner, [1] medium rectangle.
	public string[] _androidAdId = { "YOUR_ADMOB_BANNER_ID", "YOUR_ADMOB_RECTANGLE_ID" };

	private AndroidJavaClass _plugin;
	private Dictionary<string, string> _productPrice = new Dictionary<string, string>();

	private VoidCallback _initSuccess;
	private StringCallback _purchaseSuccess;
	private StringCallback _purchaseFail;

	void Awake()
	{
		_sharedInstance = this;
		DontDestroyOnLoad(gameObject);

		_plugin = new AndroidJavaClass(_pluginClassName);
	}

	#region In-app purchase
	public void InitInAppPurchase(VoidCallback ok, VoidCallback fail)
	{
		_initSuccess = ok;
		_plugin.CallStatic("InitInAppPurchase", gameObject.name);
	}

	public void RequestProductData(string productId)
	{
		_plugin.CallStatic("RequestProductData", gameObject.name, productId);
	}

	/// <summary>
	/// The price the store gave for the product, or null before its product data came.
	/// </summary>
	public string GetProductPrice(string productId)
	{
		string price;
		return _productPrice.TryGetValue(productId, out price) ? price : null;
	}

	/// <summary>
	/// ok gets "productId|signed data|signature"; fail gets the product id; cancel is not called.
	/// </summary>
	public void PurchaseProduct(string productId, StringCallback ok, StringCallback fail, StringCallback cancel)
	{
		_purchaseSuccess = ok;
		_purchaseFail = fail;
		_plugin.CallStatic("PurchaseProduct", gameObject.name, productId);
	}
	#endregion

	#region Local notification
	/// <summary>
	/// date is "MM-dd-yy", when is "year/month/day/hour/minute"; a new one with the same id
	/// replaces the old.
	/// </summary>
	public void RegistAndroidLocalNotification(string id, string date, string title, string message, string when)
	{
		_plugin.CallStatic("RegistLocalNotification", id, date, title, message, when);
	}

	public void RemoveAndroidLocalNotification(string id)
	{
		_plugin.CallStatic("RemoveLocalNotification", id);
	}
	#endregion

	#region Plug-in answers (called by name)
	public void InAppInitSuccess(string message)
	{
		if (_initSuccess != null)
			_initSuccess();
	}

	// "productId|price"
	public void ProductData(string data)
	{
		string[] values = data.Split('|');
		_productPrice[values[0]] = values[1];
	}

	public void PurchaseSuccess(string purchaseInfo)
	{
		StringCallback callback = _purchaseSuccess;
		ClearPurchaseCallbacks();
		if (callback != null)
			callback(purchaseInfo);
	}

	public void PurchaseFailed(string productId)
	{
		StringCallback callback = _purchaseFail;
		ClearPurchaseCallbacks();
		if (callback != null)
			callback(productId);
	}

	private void ClearPurchaseCallbacks()
	{
		_purchaseSuccess = null;
		_purchaseFail = null;
	}
	#endregion
}
