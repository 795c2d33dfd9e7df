/*
 * Response handlers for purchase, exchange and spending calls. Each handler parses the reply with
 * SimpleJSON and passes the "wallet" subtree to the shared UserInformationManager, so the local
 * balances are set from the server's reply after each transaction. BuyItem and PuchasePackage also
 * pass the "item" subtree. PurchaseGift and UseItem return without reading the reply, so they
 * change no local state.
 */
using UnityEngine;
using SimpleJSON;

namespace WebProtocol.ToClient
{
    public class PurchaseGem : Response
    {
        public PurchaseGem() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            // The whole wallet node is handed over as is; this handler does not read or check
            // individual currency values.
            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
        }
    }

    public class Purchase2 : Response
    {
        public Purchase2() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
        }
    }
    public class PurchaseGift : Response
    {
        public PurchaseGift() { }

        public override void ReceiveResponse(string response)
        {
            // The reply body is not parsed here, so a gift purchase leaves the local wallet as it
            // was.
            return;
        }
    }
    public class Exchange : Response
    {
        public Exchange() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
        }
    }


    public class BuyItem : Response
    {
        public BuyItem() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);

            // Items are set before the wallet here, while PuchasePackage sets them in the reverse
            // order.
            UserInformationManager.GetSharedInstance().SetItems(pData["item"]);
            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
        }
    }
    public class BuyCostume : Response
    {
        public BuyCostume() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);
            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
        }
    }
    public class UseItem : Response
    {
        public UseItem() { }

        public override void ReceiveResponse(string response)
        {
            // Using an item changes nothing locally through this handler, because the reply is
            // ignored.
            return;
        }
    }

    public class BuyTicket : Response
    {
        public BuyTicket() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);
            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
        }
    }

    public class PuchasePackage : Response
    {
        public PuchasePackage() { }

        public override void ReceiveResponse(string response)
        {
            JSONNode pData = JSON.Parse((string)response);
            UserInformationManager.GetSharedInstance().SetWallet(pData["wallet"]);
            // A package reply updates both the wallet and the item list from the same parsed
            // object.
            UserInformationManager.GetSharedInstance().SetItems(pData["item"]);
        }
    }
}
