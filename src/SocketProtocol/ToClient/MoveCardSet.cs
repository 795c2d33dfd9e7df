/*
 * Decodes the server's result of one card move: the picked and target positions, whether they
 * matched and, on a match, a bonus card, a series of resolution steps, an optional reshuffled
 * board, both players' HP and an end-of-game flag. Reading is strictly sequential through
 * bufferIndex, so counts read earlier decide how many bytes later loops consume. Card positions
 * arrive as single ints and are split using the card manager's _height, taken from
 * GamePlayManager.Instance, so that manager must exist before a response is parsed. Results land
 * in public fields and nested dictionaries keyed by step number, for the caller to replay.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SocketProtocol.ToClient
{
  public class MoveCardSet : Response
    {
        public byte turn;
        public byte matchSuccess;
        public Common.BonusCardType BonusSpecialCard;
        public Common.CardType BonusCardType;
        public byte BounsCardMatchSuccess;
        public byte max_event;
        public bool isShuffle;
        public bool isGameEnd;
        public byte userflag;
        public int player0HP;
        public int player1HP;
        public CardPosition pickCard = new CardPosition();
        public CardPosition targetCard = new CardPosition();
        public CardPosition BonusCardIndex = new CardPosition();
        /// <summary>
        /// Keyed by step number, then by group number within the step; a group whose card list came
        /// back empty gets no entry.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<PvPCardInfor>>> CardInfor = new Dictionary<int, Dictionary<int, List<PvPCardInfor>>>();
        /// <summary>
        /// Uses the same step and group keys as CardInfor, but every group gets an entry, even one
        /// with zero spray cards.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<PvPSprayCard>>> SprayCardInfor = new Dictionary<int, Dictionary<int, List<PvPSprayCard>>>();
        /// <summary>
        /// Board snapshot after each step: 49 type/level pairs per step, with positions left at
        /// their defaults.
        /// </summary>
        public Dictionary<int, List<PvPCardInfor>> CardTypeSetDic = new Dictionary<int, List<PvPCardInfor>>();
        public List<PvPCardInfor> shuffleCardList = new List<PvPCardInfor>();
        /// <summary>
        /// For each step, key 0 and key 1 hold the five ints read for each player, in that order.
        /// </summary>
        public Dictionary<int, Dictionary<int,List<int>>> ScoreDic = new Dictionary<int, Dictionary<int, List<int>>>();
        public Dictionary<int, int> TurnDamageDic = new Dictionary<int, int>();

        public MoveCardSet():
            base()
        {

        }

        /// <summary>
        /// Fills collections that are never cleared and uses Dictionary.Add with keys starting at
        /// 0, so one instance takes one response; a second call throws ArgumentException on the
        /// repeated keys.
        /// </summary>
        public override void ReceiveResponse(byte[] response)
        {
            int bufferIndex = 0;
            int intPickCard = Util.GetIntFromBuffer(response, ref bufferIndex);
            // Splits a flattened index into a position: with a _height of 5, 23 gives x = 23 % 5 =
            // 3 and y = 23 / 5 = 4.
            pickCard.x = intPickCard % GamePlayManager.Instance.GetGameCardManager()._height;
            pickCard.y = intPickCard / GamePlayManager.Instance.GetGameCardManager()._height;

            int intTargetCard = Util.GetIntFromBuffer(response, ref bufferIndex);
            targetCard.x = intTargetCard % GamePlayManager.Instance.GetGameCardManager()._height;
            targetCard.y = intTargetCard / GamePlayManager.Instance.GetGameCardManager()._height;

            turn = Util.GetByteFromBuffer(response, ref bufferIndex);
            matchSuccess = Util.GetByteFromBuffer(response, ref bufferIndex);
            // With no match, parsing stops here, and the bonus, step, HP and game-end fields keep
            // their previous values (the defaults on a new instance).
            if(matchSuccess == (byte)0)
                return;
            BonusSpecialCard =(Common.BonusCardType)Util.GetByteFromBuffer(response, ref bufferIndex);
            BounsCardMatchSuccess = Util.GetByteFromBuffer(response, ref bufferIndex);
            BonusCardType = (Common.CardType)Util.GetByteFromBuffer(response, ref bufferIndex);
            int intBonusCard = Util.GetIntFromBuffer(response, ref bufferIndex);
            Debug.Log("BonusCard index " + intBonusCard);
            BonusCardIndex.x = intBonusCard % GamePlayManager.Instance.GetGameCardManager()._height;
            BonusCardIndex.y = intBonusCard / GamePlayManager.Instance.GetGameCardManager()._height;
            max_event = Util.GetByteFromBuffer(response, ref bufferIndex);
            Debug.Log("Max : " + max_event);
            // Each step is read in a fixed order: the group count, each group's match and spray
            // cards, the scores, the damage and then a board snapshot.
            for (int cardevent = 0; cardevent < max_event; ++cardevent)
            {
                byte match_event = Util.GetByteFromBuffer(response, ref bufferIndex);
                Debug.Log("Match : "+match_event);
                Dictionary<int, List<PvPCardInfor>> cardInfor = new Dictionary<int, List<PvPCardInfor>>();
                // This local shadows the field of the same name, which is why the field is reached
                // through this. below; ScoreDic is shadowed the same way.
                Dictionary<int, List<PvPSprayCard>> SprayCardInfor = new Dictionary<int, List<PvPSprayCard>>();
                for (int i = 0; i < match_event; i++)
                {
                    byte match_count = Util.GetByteFromBuffer(response, ref bufferIndex);
                    Debug.Log(" Match Count " + match_count);
                    List<PvPCardInfor> matchList = new List<PvPCardInfor>();
                    // Each matched card is an int position followed by a one-byte level.
                    for (int j = 0; j < match_count; j++)
                    {
                        int match_cardindex = Util.GetIntFromBuffer(response, ref bufferIndex);
                        byte match_cardlevel = Util.GetByteFromBuffer(response, ref bufferIndex);
                        PvPCardInfor matchCard = new PvPCardInfor();
                        matchCard.index.y = match_cardindex / GamePlayManager.Instance.GetGameCardManager()._height;
                        matchCard.index.x = match_cardindex % GamePlayManager.Instance.GetGameCardManager()._height;
                        matchCard.level = match_cardlevel;
                        matchList.Add(matchCard);
                        Debug.Log(" Match Count x : " + matchCard.index.x + " y : " + matchCard.index.y);
                    }
                    // Only non-empty lists are stored, so group keys in a step's inner dictionary
                    // can have gaps, e.g. keys 0 and 2 when group 1 matched nothing.
                    if (matchList.Count != 0)
                    {
                        Debug.Log("MatchEnd :"+cardevent+"   " + matchList.Count);
                        cardInfor.Add(i, matchList);
                    }
                    // The spray count follows each group's match cards even when match_count is 0,
                    // so it is read for every group.
                    byte sprayCount = Util.GetByteFromBuffer(response, ref bufferIndex);
                    Debug.Log(" sprayCount Count " + sprayCount);
                    List<PvPSprayCard> sprayList = new List<PvPSprayCard>();
                    for (int j = 0; j < sprayCount; j++)
                    {
                        int sprayCount_cardindex = Util.GetIntFromBuffer(response, ref bufferIndex);
                        byte sprayCount_cardlevel = Util.GetByteFromBuffer(response, ref bufferIndex);
                        PvPSprayCard sprayCard = new PvPSprayCard();
                        sprayCard.index.y = sprayCount_cardindex / GamePlayManager.Instance.GetGameCardManager()._height;
                        sprayCard.index.x = sprayCount_cardindex % GamePlayManager.Instance.GetGameCardManager()._height;
                        Debug.Log("Spray index: " + sprayCount_cardindex + " x:" + sprayCard.index.x + " y:" + sprayCard.index.y);
                        sprayCard.level = sprayCount_cardlevel;
                        sprayList.Add(sprayCard);
                    }
                    SprayCardInfor.Add(i, sprayList);
                    Debug.Log( " sprayEnd");
                }
                CardInfor.Add(cardevent, cardInfor);
                this.SprayCardInfor.Add(cardevent, SprayCardInfor);
                Dictionary<int, List<int>> ScoreDic = new Dictionary<int, List<int>>();
                List<int> player0Score = new List<int>();
                List<int> player1Score = new List<int>();
                // Exactly five ints per player are read whatever the step holds; this loop bound
                // must match the sender, or every later read shifts.
                for(int i=0;i<5;++i)
                {
                    int score = Util.GetIntFromBuffer(response, ref bufferIndex);
                    player0Score.Add(score);
                    Debug.Log("Suche " + score);
                }
                for (int i = 0; i < 5; ++i)
                {
                    int score = Util.GetIntFromBuffer(response, ref bufferIndex);
                    player1Score.Add(score);
                    Debug.Log("Suche 1" + score);
                }
                // One int per step, stored in TurnDamageDic under the step number.
                int itemdamage = Util.GetIntFromBuffer(response, ref bufferIndex);
                TurnDamageDic.Add(cardevent, itemdamage);
                ScoreDic.Add(0, player0Score);
                ScoreDic.Add(1, player1Score);
                this.ScoreDic.Add(cardevent, ScoreDic);

                List<PvPCardInfor> CardTypeSet = new List<PvPCardInfor>();
                // A fixed 49 type/level byte pairs follow every step, however many cards moved.
                for(int i=0;i<49;i++)
                {
                    byte type = Util.GetByteFromBuffer(response, ref bufferIndex);
                    byte level = Util.GetByteFromBuffer(response, ref bufferIndex);
                    PvPCardInfor card = new PvPCardInfor();
                    card.type = (Common.CardType)type;
                    card.level = level;
                    CardTypeSet.Add(card);
                    Debug.Log("B : " + i + " Type :" + card.type.ToString());
                }
                CardTypeSetDic.Add(cardevent, CardTypeSet);
            }
            // Only a byte of 1 sets isShuffle. When it is set, 49 more pairs follow and, unlike
            // the step snapshots, each one gets a position derived from its list order i through
            // _height.
            byte shuffle = Util.GetByteFromBuffer(response, ref bufferIndex);
            isShuffle = (shuffle == 1) ? true : false;
            if(isShuffle)
            {
                Debug.Log("Shuffle");
                for (int i = 0; i < 49; i++)
                {
                    byte type = Util.GetByteFromBuffer(response, ref bufferIndex);
                    byte level = Util.GetByteFromBuffer(response, ref bufferIndex);
                    PvPCardInfor card = new PvPCardInfor();
                    card.index.y = i / GamePlayManager.Instance.GetGameCardManager()._height;
                    card.index.x = i % GamePlayManager.Instance.GetGameCardManager()._height;
                    card.type = (Common.CardType)type;
                    card.level = level;
                    shuffleCardList.Add(card);
                }
            }
            player0HP = Util.GetIntFromBuffer(response, ref bufferIndex);
            player1HP = Util.GetIntFromBuffer(response, ref bufferIndex);
            Debug.Log("0HP :" + player0HP + " 1HP : " + player1HP);
            // userflag is present only when the game-end byte is 1; otherwise parsing ends after
            // the HP values.
            byte gameend = Util.GetByteFromBuffer(response, ref bufferIndex);
            Debug.Log("GameEnd : "+gameend);
            isGameEnd = (gameend == 1) ? true : false;
            if(isGameEnd)
            {
                userflag = Util.GetByteFromBuffer(response, ref bufferIndex);
            }
            Debug.Log("MoveSetEnd");


        }
    }

}
