/*
 * Keeps one lazily created configuration object holding the web server base URL and the socket
 * server host and port. Instance() builds it on first call and sets defaults. The GAME_WEB_SERVER
 * and GAME_SOCKET_SERVER environment variables then replace those defaults where they are set.
 * SetServerAdress can later rebuild the web URL from a dictionary, and the getters return whatever
 * is current. The encryption and logging flags are fixed constants.
 */
using UnityEngine;
 using System;
using System.Collections.Generic;


public class ServerConfig
{
    private ServerConfig()
    {

    }

    public enum ServiceType
    {
        Test,
        Stage,
        Live,
    }
    
    #region - static members
    private static ServerConfig _instance = null;

    public static ServerConfig Instance()
    {
        if (_instance == null )
        {
            _instance = new ServerConfig();
            // Only the host of the field-initialized default changes here, so the port stays 9000
            // unless GAME_SOCKET_SERVER is set.
            _instance._pvpServerAddress.address = "203.0.113.20";
			_instance._stageServerAddress = "http://game-lb.example/";
			// Settings GAME_WEB_SERVER (base URL) and GAME_SOCKET_SERVER (host:port) win where set.
			string web = Environment.GetEnvironmentVariable("GAME_WEB_SERVER");
			if (!string.IsNullOrEmpty(web))
				_instance._stageServerAddress = web.EndsWith("/") ? web : web + "/";
			string socket = Environment.GetEnvironmentVariable("GAME_SOCKET_SERVER");
			if (!string.IsNullOrEmpty(socket))
				_instance._pvpServerAddress = new AddressPort(socket.Substring(0, socket.LastIndexOf(':')), int.Parse(socket.Substring(socket.LastIndexOf(':') + 1)));
        }

        return _instance;
    }
    #endregion

    const string _devserverAddress = "http://test.drarolio.example/gp/";
    const string _qaserverAddress = "http://test.drarolio.example/gp/";

	ServiceType _serviceType = ServiceType.Stage;
	
	public void SetServiceType(ServiceType type)
	{
	    _serviceType =type;
	}
	
    public ServiceType GetServiceType()
    {
        return _serviceType;
    }

	string _stageServerAddress = "http://203.0.113.10/";
    AddressPort _pvpServerAddress = new AddressPort("203.0.113.10", 9000 );

    const bool _isEncrypt = true;
    const bool _webServerLog = true;
   
	public void SetServerAdress( Dictionary<string, string> address )
	{
		if( address.ContainsKey("WEB_DNS") && address.ContainsKey("WEB_PORT") )
		{
			if( address["WEB_DNS"].IndexOf("http") == -1)
            {
				_stageServerAddress = "http://" + address["WEB_DNS"] + ":" + address["WEB_PORT"].ToString() + "/";
            }
			else
            {
				_stageServerAddress = address["WEB_DNS"] + ":" + address["WEB_PORT"].ToString() + "/";
            }
        }

		else
		{
			// Used only when the dictionary lacks the web host or port.
			_instance._stageServerAddress = "http://test.drarolio.example/gp/";
		}
    }

	public string GetWebServerAddress()
	{
		return _stageServerAddress;
	}

    
    public AddressPort GetSocketServerAddressPort()
	{
		return _pvpServerAddress;
	}

	public bool GetIsEncrypt()
	{
        return _isEncrypt;
	}

	public bool GetIsLog()
	{
        return _webServerLog;
	}

     
    

}
