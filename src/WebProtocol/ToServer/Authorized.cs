/*
 * Builds the login request. External id, game version, account index and session are always added.
 * Nickname and picture fields are added only when non-empty. Device id, OS type, and device model
 * and name come from Unity's SystemInfo. The reply is parsed by the matching ToClient Authorized.
 */
using System.Collections;
using UnityEngine;

namespace WebProtocol.ToServer
{
    public class Authorized : Request
    {
        private const string _url = "authorized/authorized.php";
        public string _externID;
        public string _gameVersion;
        public long _nortator_idx;
        public string _secureSessionTicket;
        public string _externNick;
        public string _externPic;
        public string _nortator_name;
        public string _nortator_pic_url;


        public Authorized()
        {
        }

        public override Hashtable GetRequestData()
        {
            // Without an external id or a game version, no table is built and null is returned.
            if(string.IsNullOrEmpty(this._externID) == true || 
               string.IsNullOrEmpty(this._gameVersion) == true)
            {
                return null;
            }

            Hashtable requestData = new Hashtable();
            requestData.Add("extern_id", this._externID);
            requestData.Add("game_version", this._gameVersion);
            requestData.Add("nortator_idx", this._nortator_idx);
            // Session is added even when null or empty, unlike the optional fields below.
            requestData.Add("session", this._secureSessionTicket);

               
            if (string.IsNullOrEmpty(this._externNick) == false)
                requestData.Add("extern_nick", this._externNick);

            if (string.IsNullOrEmpty(this._externPic) == false)
                requestData.Add("extern_pic", this._externPic);

            if (string.IsNullOrEmpty(this._nortator_name) == false)
                requestData.Add("nortator_name", this._nortator_name);
            if (string.IsNullOrEmpty(this._nortator_pic_url) == false)
                requestData.Add("nortator_pic", this._nortator_pic_url);

            //추가 정보
            requestData.Add("uuid", SystemInfo.deviceUniqueIdentifier);
            // OS type is sent as the enum's integer in text form, for example "1" on a system
            // detected as Android.
            requestData.Add("os_type", ((int)OperationSystem.GetOperationSystemType()).ToString());
            requestData.Add("device_model", SystemInfo.deviceModel);
			requestData.Add("device_name", SystemInfo.deviceName);

            return requestData;
        }

        public override string GetURL()
        {
            return Authorized._url;
        }

        public override object GetResponseInstance()
        {
            return new WebProtocol.ToClient.Authorized();
        }
    }
}
