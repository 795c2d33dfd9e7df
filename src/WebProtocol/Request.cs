/*
 * Base for web requests. Subclasses supply the form fields, the relative URL and a fresh response
 * object to parse the reply into.
 */
using System;
using System.Collections;

namespace WebProtocol
{
    public class Request
    {
        public Request()
        {
        }

        /// <summary>
        /// The default body holds one entry with an empty key and an empty value, so subclasses
        /// that don't override it still send a non-empty table.
        /// </summary>
        public virtual Hashtable GetRequestData()
        {
            Hashtable requestData = new Hashtable();
            requestData.Add(string.Empty, string.Empty);
            return requestData;
        }

        public virtual string GetURL()
        {
            return null;
        }

        public virtual object GetResponseInstance()
        {
            return null;
        }

        /// <summary>
        /// Strips every single quote, double quote and backslash. For example, a'b\c becomes abc.
        /// </summary>
        protected string FilterData(string data)
        {
            string[] filters = new string[] { "'", "\"", "\\" };
            for (int i = 0; i < filters.Length; ++i)
            {
                data = data.Replace(filters[i], string.Empty);
            }
            return data;
        }
    }
}
