using UnityEngine;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>
/// Persistent checker of the network: about once a second it opens a TCP connection to the web
/// server's host and port; GetIsConnect gives the last result.
/// </summary>
public class InternetChecker : MonoBehaviour
{
	#region Instance
	private static InternetChecker _sharedInstance = null;

	public static InternetChecker GetSharedInstance()
	{
		if (_sharedInstance == null)
		{
			_sharedInstance = new GameObject("InternetChecker").AddComponent<InternetChecker>();
			DontDestroyOnLoad(_sharedInstance.gameObject);
		}

		return _sharedInstance;
	}
	#endregion

	private const float _checkInterval = 1f;
	private const int _firstCheckWaitMs = 1000;

	private bool _isConnect = false;
	private float _lastCheckTime = 0f;
	private TcpClient _client = null;
	private Task _check = null;

	void Awake()
	{
		// The first answer is waited for, so a request made right away sees it.
		StartCheck();
		try
		{
			_check.Wait(_firstCheckWaitMs);
		}
		catch (AggregateException)
		{
		}
		EndCheck();
	}

	void Update()
	{
		EndCheck();

		if (_check == null && Time.realtimeSinceStartup - _lastCheckTime >= _checkInterval)
			StartCheck();
	}

	void OnDestroy()
	{
		if (_client != null)
			_client.Close();
	}

	public bool GetIsConnect()
	{
		return _isConnect;
	}

	private void StartCheck()
	{
		_lastCheckTime = Time.realtimeSinceStartup;
		_client = new TcpClient();
		try
		{
			Uri server = new Uri(ServerConfig.Instance().GetWebServerAddress());
			_check = _client.ConnectAsync(server.Host, server.Port);
		}
		catch (Exception)
		{
			_check = Task.FromException(new SocketException());
		}
	}

	private void EndCheck()
	{
		if (_check == null || !_check.IsCompleted)
			return;

		_isConnect = _check.Status == TaskStatus.RanToCompletion;
		_client.Close();
		_client = null;
		_check = null;
	}
}
