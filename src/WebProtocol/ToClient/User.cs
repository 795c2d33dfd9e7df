/*
 * Response handlers for the restore, tutorial-play and review calls. Each ReceiveResponse returns
 * without reading the reply, so none of them changes local state.
 */
using UnityEngine;
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class UserRestore : Response
    {
        public UserRestore() { }

        public override void ReceiveResponse(string response)
        {
            return;
        }
    }
    public class SetUserTutorialPlay : Response
    {
        public SetUserTutorialPlay() { }

        public override void ReceiveResponse(string response)
        {
            return;
        }
    }
    public class SetReview : Response
    {
        public SetReview() { }

        public override void ReceiveResponse(string response)
        {
            return;
        }
    }
}
