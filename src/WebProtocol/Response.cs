/*
 * Base for web replies: a code and a message, plus two hooks that do nothing by default. One hook
 * receives the raw WWW object and the other receives the body text.
 */
using UnityEngine;

namespace WebProtocol
{
    public class Response
    {
        public int code;
        public string message = string.Empty;

        public Response()
        {
        }

        public virtual void ReceiveWWW(WWW www)
        {
        }

        public virtual void ReceiveResponse(string response)
        {
        }

        /// <summary>
        /// Outcome codes ordered from Timeout at 0 to Success at 3.
        /// </summary>
        public enum ResponseResult : int
        {
            Timeout = 0,
            Failed = 1,
            Warning = 2,
            Success = 3,
        }
    }
}
