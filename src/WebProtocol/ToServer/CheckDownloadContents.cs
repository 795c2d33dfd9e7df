/*
 * Builds the downloadable-content check from the game version and an OS code. An empty version
 * logs an error and yields null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace WebProtocol.ToServer
{
    public class CheckDownloadContents : Request
    {
        private const string _url = "authorized/check_dlc.php";

        public string _gameVersion;
                
        public CheckDownloadContents()
        {
        }

        public override string GetURL()
        {
            return CheckDownloadContents._url;
        }

        public override Hashtable GetRequestData()
        {
            if(string.IsNullOrEmpty(this._gameVersion) == true)
            {
                Debug.LogError("game version is null");
                return null;
            }

            int operation = (int)OperationSystem.GetOperationSystemType();
            // Any detected type above iPhone is sent as Unknown: Windows 3 and Mac 4 both become
            // 0, so only 0, 1 and 2 are ever sent.
            if(operation > (int)OperationSystem.Type.iPhone)
            {
               operation = (int)OperationSystem.Type.Unknown;
            }

            Hashtable requestData = new Hashtable(); 
            requestData.Add("game_version", this._gameVersion);
            requestData.Add("os", operation.ToString());

            return requestData;
        }

        /// <summary>
        /// The reply is parsed by a ToClient CheckDownloadContents, which fills its file list.
        /// </summary>
        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.CheckDownloadContents();
        }
    }
}
