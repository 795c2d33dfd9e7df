/*
 * Runs one web request on its own throwaway GameObject, which Instance creates with this component
 * attached. AsyncProcess builds the request and stores the callback. Send JSON-encodes the request
 * data, optionally AES-encrypts it, posts it as the "request" form field and starts a coroutine.
 * WWWCallback turns the reply or failure into a WebProtocol.Response, invokes the stored callback
 * and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class WebServerManagerInstance : MonoBehaviour
{
	// Create Instance
	public static WebServerManagerInstance Instance()
	{
		GameObject webServerManagerInstanceObject = new GameObject();
		webServerManagerInstanceObject.name = "WebServerManagerInstance";

		return webServerManagerInstanceObject.AddComponent<WebServerManagerInstance>();
	}
	
	// Delegate
	public delegate WebProtocol.Request 	RequstDelegate	();
	public delegate void 					ResponseDelegate(WebProtocol.Response response);

	// Member
	private ResponseDelegate 				_responseDelegate	;
	/// <summary>
	/// _responseDelegate also acts as a busy flag: while it is set, further AsyncProcess calls are
	/// refused.
	/// </summary>
	private WebProtocol.Request				_requset			;
	
	/// <summary>
	/// Returns true only once Send has run. It returns false for a null delegate, no connectivity,
	/// an instance already in use or a Send failure; in those cases the callback is not invoked.
	/// </summary>
	public bool AsyncProcess(RequstDelegate request, ResponseDelegate response)
	{
		if(request != null && response != null)
		{
			if(InternetChecker.GetSharedInstance().GetIsConnect())
			{
				if(_responseDelegate == null)
				{
					
					// The request delegate runs only after the checks pass, so no request is built
					// for a refused call.
					_requset 			= request	();
					_responseDelegate 	= response	;
					
					try
					{
						Send();
						
						return true;
					}
					catch(UnityException)
					{							
						// Clearing both fields lets this instance accept another call.
						_responseDelegate	= null;
						_requset			= null;
						return false;
					}
				}
				else
				{
					if(ServerConfig.Instance().GetIsLog()) Debug.Log("Already use webserver manager");
					return false;
				}
			}
			else
			{
				if(ServerConfig.Instance().GetIsLog()) Debug.Log("Disconnected internet");
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// If the request data is null, this logs and throws without starting the coroutine, so the
	/// callback never runs and AsyncProcess returns false.
	/// </summary>
	void Send()
	{
		Hashtable postData = _requset.GetRequestData();
		
		if(postData == null)
		{
			Debug.LogError("Request [ " + _requset.ToString() + " ] :: require datas are null or empty");
			throw new UnityException("Request datas are null or empty");
		}
		
		string sendData = Encoder.JsonEncode(postData);
		
		if(ServerConfig.Instance().GetIsLog()) Debug.Log("Request [ " + _requset.ToString() + " ] [ " + ServerConfig.Instance().GetWebServerAddress() + _requset.GetURL() + " ] Send :: "+ sendData);

		string encryptData = sendData;
		if(ServerConfig.Instance().GetIsEncrypt())
			encryptData = Encoder.AES_encrypt(sendData);

		WWWForm form = new WWWForm ();
		form.AddField ("request", encryptData);
		
		StartCoroutine(
			WWWRequest.RequestUrl(ServerConfig.Instance().GetWebServerAddress() + _requset.GetURL(),
			                      form,
			                      Cookie.Instance().GetCookie,
			                      WWWCallback)
			);
	}
	
	void WWWCallback(WWW www)
	{
		WebProtocol.Response response;
		
		if(_requset != null)
		{
			response = _requset.GetResponseInstance() as WebProtocol.Response;

			// A null WWW or one with an error gives code -100; a WWW that has no error but is not
			// done gives code -200.
			if(www == null || www.error != null || !www.isDone)
			{
				if(www == null || www.error != null)
				{
					response.code = -100;
					response.message = "connecting error";

					if(www != null)
						response.message = www.error;
				}
				else
				{
					response.code = -200;
					response.message = "timeout";
				}
			}
			else
			{
				try
				{
					string descryptData = www.text;
					if(ServerConfig.Instance().GetIsEncrypt()) 
						descryptData = Encoder.AES_decrypt(www.text);

					SimpleJSON.JSONNode source = SimpleJSON.JSON.Parse(descryptData);
										
					if(ServerConfig.Instance().GetIsLog()) Debug.Log("Response [ " + _requset.ToString() + " ] Recevied :: " + descryptData);
					
					// All four keys must be present, or the reply is marked invalid with -100. The
					// data is parsed only when code is 0; a non-zero code keeps the server's
					// message and is logged.
					if(source != null && source["code"] != null && source["message"] != null && source["data"] != null)
					{
						response.code = source["code"].AsInt;
						response.message = source["message"].AsString;
						
						if(response.code == 0)
						{
							response.ReceiveWWW(www);
							response.ReceiveResponse(source["data"].ToString());
						}
						else
						{
							Debug.LogError(response.message);
						}
					}
					else
					{	
						response.code = -100;
						response.message = "invalid response";	
					}
				}
				catch (UnityException)
				{
					response.code = -100;
					response.message = "invalid response";
				}
			}
		}
		else
		{
			// Without a stored request, a plain Response carries the -100 connecting error.
			response = new WebProtocol.Response();
			response.code = -100;
			response.message = "connecting error";
		}

		_responseDelegate(response);

		// Destroying the host object ends this instance, so it is not reused after a reply.
		Destroy(gameObject);
	}	
}
