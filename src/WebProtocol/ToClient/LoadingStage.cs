/*
 * Parses the reply and keeps only its nested data node in _data.
 */
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class LoadingStage : Response
    {
        public JSONNode _data;

        public LoadingStage()
        {
            
        }

        public override void ReceiveResponse(string response)
        {
            _data = JSON.Parse(response);
            // Replaces the full parse with the data child, so callers see only that sub-tree.
            _data = _data["data"];
        }
    }
}
