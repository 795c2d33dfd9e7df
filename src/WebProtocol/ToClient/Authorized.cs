/*
 * Handles the login reply in two steps. ReceiveWWW takes the auth cookie from the response headers
 * and stores it in the shared Cookie. ReceiveResponse copies the user id and attendance values
 * from the JSON body into UserInformationManager.
 */
using System;
using UnityEngine;
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class Authorized : Response
    {
        private const string _cookieWWWResponseHeaderKey = "SET-COOKIE";
        private const string _cookieIdentifier = "auth";

        public Authorized()
        {
        }

        public override void ReceiveWWW(WWW www)
        {
            try
            {
                string body = www.text;

                JSONNode parsedResponse = JSON.Parse(body);

                // The stored cookie is cleared before the header is checked, so a reply without
                // the header leaves no cookie at all.
                Cookie.Instance().ClearCookie();

                char[] cookieSpliter = { ';' };
                if (www.responseHeaders.ContainsKey(Authorized._cookieWWWResponseHeaderKey) == false)
                {
                    throw new UnityException("don't recevied cookie");
                }

                // The header is split on semicolons. The first piece whose first four characters,
                // lowercased, equal the identifier is stored whole, and the search stops there.
                string[] cookies = www.responseHeaders[Authorized._cookieWWWResponseHeaderKey].Split(cookieSpliter);
                foreach (string cookie in cookies)
                {
                    if (string.IsNullOrEmpty(cookie) == true)
                    {
                        continue;
                    }

                    if (cookie.Substring(0, 4).ToLower().Equals(Authorized._cookieIdentifier) == true)
                    {
                        Cookie.Instance().SetCookie(cookie);
                        break;
                    }
                }
            }
            catch (UnityException unityException)
            {
                // Only UnityException is caught here, which includes the missing-header case
                // thrown above. Other exceptions pass on to the caller.
                Debug.LogError(unityException.Message);
            }
        }
		
        public override void ReceiveResponse(string response)
        {
            JSONNode parsedResponse = JSON.Parse(response);

            try
            {
               UserInformationManager.GetSharedInstance().SetUserIndex(parsedResponse["userID"].AsString);
               UserInformationManager.GetSharedInstance().SetAttendCount(parsedResponse["attend"].AsInt);
               // afk_attend is set only when it is present and non-empty.
               if(!string.IsNullOrEmpty(parsedResponse["afk_attend"]))
               UserInformationManager.GetSharedInstance().SetAfkAttendCount(parsedResponse["afk_attend"].AsInt);
               // A new_attend of 1 marks attendance as not yet done, and any other value marks it
               // done.
               UserInformationManager.GetSharedInstance().SetAlreadyAttend(parsedResponse["new_attend"].AsInt == 1 ? false : true);

            }
            catch (System.Exception exception)
            {
                // An exception in any setter is logged, and the setters after it are skipped.
                Debug.LogError(exception.Message);
            }
        }
    }
}
