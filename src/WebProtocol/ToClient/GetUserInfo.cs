/*
 * Copies the user info reply into shared state. Wallet, gacha, mail, items, costumes, stage
 * clears, general settings, gateway, events and package flags go to UserInformationManager. The
 * socket seed goes to Encoder and the region goes to DefineManager. Most optional fields are
 * checked against null first, so a missing one keeps its earlier value. The stage clear list is
 * rebuilt into a fresh JSON object keyed by position.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace WebProtocol.ToClient
{
    public class GetUserInfo : Response
    {
        public GetUserInfo()
        {
        }

        public override void ReceiveResponse(string response)
        {
            JSONNode parsedResponse = JSON.Parse(response);

            UserInformationManager.GetSharedInstance().SetWallet(parsedResponse["wallet"]);
            UserInformationManager.GetSharedInstance().SetFreeGacha(parsedResponse["gacha_time"]);
            // Only presence matters: any promotion_on value, even 0, turns the flag on.
            UserInformationManager.GetSharedInstance().SetIsPromotionOnReward(parsedResponse["promotion_on"] == null ? false : true);
            StagePlayResult prevPlayResult = UserInformationManager.GetSharedInstance().GetStagePlayResult();

            if(parsedResponse["month_purchase_event"] != null){
               // A month_purchase_event of 1 sets the flag false, and any other value sets it
               // true.
               UserInformationManager.GetSharedInstance().SetIsMonthFirstPuchase(parsedResponse["month_purchase_event"].AsInt == 1 ? false : true);
            }
  
            UserInformationManager.GetSharedInstance().SetMailCount(parsedResponse["mail_count"].AsInt);

            int maxStage = 0;
            JSONClass stageClearInfos = new JSONClass();
            // Each clear entry becomes star, bestScore and clear under the keys "0", "1" and so
            // on. true.ToString() gives "True" with a capital T, unlike the "false" used below.
            for (int i = 0; i < parsedResponse["stage_clear"].Count; i ++)
            {
                JSONClass newStageClearInfo = new JSONClass();
                newStageClearInfo.Add("star", parsedResponse["stage_clear"][i]["clear_rate"].AsString);
                newStageClearInfo.Add("bestScore", parsedResponse["stage_clear"][i]["score"].AsString);
                newStageClearInfo.Add("clear", true.ToString());

                stageClearInfos.Add(i.ToString(), newStageClearInfo);
                maxStage = i;
            }
            
            // With no clears, a single stage 0 entry marked not cleared, with zero star and score,
            // is stored instead, so the stored list is never empty.
            if(stageClearInfos.Count > 0)
            {
                UserInformationManager.GetSharedInstance().SetGlobalStageClearInfos(stageClearInfos);
            } 
            else 
            {
                JSONClass newStageClearInfo = new JSONClass();
                newStageClearInfo.Add("star", "0");
                newStageClearInfo.Add("bestScore", "0");
                newStageClearInfo.Add("clear", "false");

                stageClearInfos.Add("0", newStageClearInfo);
                UserInformationManager.GetSharedInstance().SetGlobalStageClearInfos(stageClearInfos);
            }
            
            UserInformationManager.GetSharedInstance().SetItems(parsedResponse["item"]);

            if(parsedResponse["general"]["receive_heart"] != null)
            {
                UserInformationManager.GetSharedInstance().SetReceiveBlockHeart(parsedResponse["general"]["receive_heart"].AsInt == 1 ? true : false );
            }


            if(parsedResponse["general"]["comment"] != null)
            {
            }

            if(parsedResponse["general"]["selected_costume"] != null)
                UserInformationManager.GetSharedInstance().SetSelectCostume(parsedResponse["general"]["selected_costume"].AsInt);

			if(parsedResponse["general"]["tutorial"] != null)
				UserInformationManager.GetSharedInstance().SetTutorialStep(parsedResponse["general"]["tutorial"].AsInt);

			if(parsedResponse["general"]["review"] !=null)
				UserInformationManager.GetSharedInstance().SetIsReview(parsedResponse["general"]["review"].AsInt == 1 ? true : false);

            UserInformationManager.GetSharedInstance().SetCostumeInfo(parsedResponse["costume_info"]);
            UserInformationManager.GetSharedInstance().SetMyCostums(parsedResponse["costume"]);

            // The seed is cast to byte, so only the low 8 bits are kept; for example, 300 becomes
            // 44.
            Encoder.SetPacketSeed((byte)parsedResponse["socket_seed"].AsInt);

            if (parsedResponse["local"] != null)
            {
                // local is 1-based in the reply and stored 0-based, so a local of 2 gives region
                // 1.
                int pvpRegionTypeValue = parsedResponse["local"].AsInt - 1;
                DefineManager.Instance().SetDefine(DefineType.PVP_REGION, pvpRegionTypeValue);
            }

            if (parsedResponse["gateway"] != null)
            {
                UserInformationManager.GetSharedInstance().SetGateWayInfomation(parsedResponse["gateway"]);
            }

            // gateway_request is passed on only when it has at least one element.
            if (parsedResponse["gateway_request"].Count > 0)
            {
                UserInformationManager.GetSharedInstance().SetGateWayRequest(parsedResponse["gateway_request"]);
            }

            if(parsedResponse["invite"] != null)
            {
                UserInformationManager.GetSharedInstance().SetInviteFriendsCount(parsedResponse["invite"].AsInt);
            }

            // Without a setting field, the content block list is emptied rather than kept.
            if(parsedResponse["setting"] != null)
            {
                UserInformationManager.GetSharedInstance().SetContentsBlock(parsedResponse["setting"]);
            }else{
                UserInformationManager.GetSharedInstance().EmptyContentsBlock();
            }
            
            if ( parsedResponse["buff_event"] != null )
            {
                UserInformationManager.GetSharedInstance().SetStageBuff(parsedResponse["buff_event"]);
            }
            
            if ( parsedResponse["stage_event"] != null )
            {
                UserInformationManager.GetSharedInstance().SetStageEvent( parsedResponse["stage_event"] );
            }

            // A starter_package of exactly 0 calls SetIsIAPByProductID with 0, and a
            // special_package of 0 calls it with 1 below. Other values do nothing.
            if ( parsedResponse["starter_package"] != null && parsedResponse["starter_package"].AsInt == 0)
            {
                UserInformationManager.GetSharedInstance().SetIsIAPByProductID(0);
            }

            if ( parsedResponse["special_package"] != null && parsedResponse["special_package"].AsInt == 0)
            {
                UserInformationManager.GetSharedInstance().SetIsIAPByProductID(1);
            }

            // A value of "0" skips the cooldown. Any other value must be a string that
            // DateTime.Parse accepts, or the call throws.
            string adsRouletteCool = parsedResponse["ads_roulette_cool"].AsString;

            if(adsRouletteCool != "0")
                UserInformationManager.GetSharedInstance().SetAdsRouletteCool(DateTime.Parse(adsRouletteCool));
        }
    }
}
