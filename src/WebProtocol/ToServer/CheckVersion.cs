/*
 * Builds the version check request from the game version and an OS code. An empty version logs an
 * error and yields null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace WebProtocol.ToServer
{
    public class CheckVersion : Request
    {
        private const string _url = "authorized/check_version.php";

        public string _gameVersion;
                
        public CheckVersion()
        {
        }
        
        public override string GetURL()
        {
            return CheckVersion._url;
        }

        public override Hashtable GetRequestData()
        {
            if(string.IsNullOrEmpty(this._gameVersion) == true)
            {
                Debug.LogError("game version is null");
                return null;
            }

            int operation = (int)OperationSystem.GetOperationSystemType();
            // Types above iPhone are shifted down by two instead of mapped to Unknown. Windows 3
            // is sent as 1 and Mac 4 as 2, the same codes as Android and iPhone.
            if(operation > (int)OperationSystem.Type.iPhone)
            {
                operation = operation - 2;
            }

            Hashtable requestData = new Hashtable(); 
            requestData.Add("game_version", this._gameVersion);
            requestData.Add("os", operation.ToString());
                        
            return requestData;
        }

        /// <summary>
        /// The reply goes to a ToClient CheckVersion, which updates the ServerConfig service type.
        /// </summary>
        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.CheckVersion();
        }
    }
}
