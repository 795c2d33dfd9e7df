/*
 * Request recording a stage clear. It sends the stage name, the clear count as a string, and
 * Unity's device unique identifier, and its reply goes to ToClient.RecordStageTest.
 */
using System.Collections;
using UnityEngine;

namespace WebProtocol.ToServer
{
    public class RecordStageTest : Request
    {
        private const string _url = "record_stage_clear.php";

        public string _stageName;
        public int _clearCount;

        public RecordStageTest()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();

            data.Add("stage", _stageName);
            // The count is converted to text here, unlike the integer-valued requests.
            data.Add("clear", _clearCount.ToString());
            // Read from SystemInfo when the table is built, not stored on the request.
            data.Add("uuid", SystemInfo.deviceUniqueIdentifier);

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.RecordStageTest();
        }
    }
}
