// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass: the phone's Java side (the billing and notification plug-in and the Unity activity); logs the notification calls and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		// The store's product listing: product id -> price shown.
		static readonly Dictionary<string, string> _storePrices = new Dictionary<string, string>
		{
			{ "gem10", "$0.99" }, { "gem50", "$4.99" }, { "gem100", "$9.99" }, { "gem200", "$19.99" },
			{ "gem500", "$49.99" }, { "starter_package", "$2.99" }, { "special_package", "$9.99" },
		};

		static bool _payNextPurchase;
		static int _orderCount;

		protected string _className;

		internal AndroidJavaObject(string className)
		{
			_className = className;
		}

		/// <summary>
		/// For tests only: the next purchase is paid. Nothing else makes a purchase pay.
		/// </summary>
		public static void TestPayNextPurchase()
		{
			_payNextPurchase = true;
		}

		// The activity's methods (NativeAndroidHandler): the local notification service.
		public void Call(string methodName, params object[] args)
		{
			Debug.Log("[Android] " + _className + "." + methodName + "(" + Join(args) + ")");
		}

		// The plug-in's static methods (PlugInManager, DrarolioPluginController).
		public void CallStatic(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "InitInAppPurchase":
					UnitySendMessage((string)args[0], "InAppInitSuccess", "");
					break;
				case "RequestProductData":
					{
						string price;
						if (_storePrices.TryGetValue((string)args[1], out price))
							UnitySendMessage((string)args[0], "ProductData", args[1] + "|" + price);
					}
					break;
				case "PurchaseProduct":
					Purchase((string)args[0], (string)args[1]);
					break;
				default:
					Debug.Log("[Android] " + _className + "." + methodName + "(" + Join(args) + ") not answered");
					break;
			}
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			// UnityPlayer.currentActivity
			return (FieldType)(object)new AndroidJavaObject(_className + "." + fieldName);
		}

		// Billing: unpaid (failed) unless a test asked for one paid purchase.
		static void Purchase(string objectName, string productId)
		{
			if (!_payNextPurchase)
			{
				Debug.Log("[Android] purchase of " + productId + " not paid");
				UnitySendMessage(objectName, "PurchaseFailed", productId);
				return;
			}

			_payNextPurchase = false;
			_orderCount++;
			string signedData = "{\"orderId\":\"TEST." + _orderCount + "\",\"productId\":\"" + productId
				+ "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0}";
			UnitySendMessage(objectName, "PurchaseSuccess", productId + "|" + signedData + "|TEST");
		}

		// The Java side's answer: a call by name, with one string, on the named object, next frame.
		static void UnitySendMessage(string objectName, string methodName, string message)
		{
			GameObject target = Driver.FindPath(objectName);
			if (target == null)
			{
				Debug.LogWarning("[Android] no object " + objectName + " for " + methodName);
				return;
			}

			foreach (Component component in target.components)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour == null)
					continue;
				MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
				if (method != null)
					behaviour.StartCoroutine(Deliver((Action<string>)Delegate.CreateDelegate(typeof(Action<string>), behaviour, method), message));
			}
		}

		static IEnumerator Deliver(Action<string> method, string message)
		{
			yield return null;
			method(message);
		}

		static string Join(object[] args)
		{
			return args == null ? "" : string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a)));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
