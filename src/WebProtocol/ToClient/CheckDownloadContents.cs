/*
 * Parses the downloadable-content check. The asset bundle version goes straight to
 * DownloadContentsManager, and each dlc entry becomes a DownloadContents of file name and hash in
 * _dlcList.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace WebProtocol.ToClient
{
    public class CheckDownloadContents : Response
    {
        public List<DownloadContents> _dlcList = new List<DownloadContents>();

        public CheckDownloadContents()
        {
        }
		
        public override void ReceiveResponse(string response)
        {
            JSONNode parsedResponse = JSON.Parse(response);

            string version = parsedResponse["version"].AsString;

            DownloadContentsManager.GetSharedInstance().SetAssetBundleVersion(version);

            // Entries are appended in array order. The list is not cleared first, so a reused
            // instance keeps its older entries.
            for (int i = 0; i < parsedResponse["dlc"].Count; i ++)
            {

                this._dlcList.Add(
                    new DownloadContents(parsedResponse["dlc"][i]["filename"].AsString, 
                                         parsedResponse["dlc"][i]["hash"].AsString)
                );
            }
        }
    }
}
