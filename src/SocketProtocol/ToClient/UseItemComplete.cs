/*
 * Parses the server's replies to item use. The plain reply gives the turn byte and the item index,
 * and the HP-recovery reply adds a success byte and both users' HP. The line-removal reply follows
 * the same step-by-step layout as a card move result, preceded by the item details, both players'
 * totals, each with five per-player values, and a board snapshot taken before any step. Every
 * parser walks the byte array once with a single ref index, so the field order in each method is
 * the wire order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SocketProtocol.ToClient
{
    public class UseItemComplete : Response
    {
        public byte   turnflag;
        /// <summary>
        /// Item identifier as a ulong, the same type the item requests write into their bodies.
        /// </summary>
        public ulong  itemindex;

        public UseItemComplete() :
            base()
        {

        }

        public override void ReceiveResponse(byte[] response)
        {
            int bufferindex = 0;
            // The turn byte comes first and the ulong item index after it; swapping the two reads
            // misaligns both.
            turnflag = Util.GetByteFromBuffer(response, ref bufferindex);
            itemindex = Util.GetULongFromBuffer(response, ref bufferindex);
            Debug.Log("Turn floag " + turnflag + "  itemindex " + itemindex);
        }
    }

    /// <summary>
    /// HP-recovery reply; unlike UseItemComplete, it also carries a success byte and the resulting
    /// HP of both users.
    /// </summary>
    public class UseItemHPRecoverComplete : Response
    {
        public byte   turnflag;
        public ulong  itemindex;
        public byte   success;

        public int user1Hp;
        public int user2Hp;

        public UseItemHPRecoverComplete() :
            base()
        {

        }

        public override void ReceiveResponse(byte[] response)
        {
            int bufferindex = 0;
            Debug.Log("UseItemHPRecoverComplete Turn floag " + turnflag + "  itemindex " + itemindex);
            turnflag = Util.GetByteFromBuffer(response, ref bufferindex);
            itemindex = Util.GetULongFromBuffer(response, ref bufferindex);
            // success is kept as the raw byte, so callers decide which values count as success.
            success = Util.GetByteFromBuffer(response, ref bufferindex);
            user1Hp = Util.GetIntFromBuffer(response, ref bufferindex);
            user2Hp = Util.GetIntFromBuffer(response, ref bufferindex);
        }
    }

    public class UseItemOneLineRemoveComplete : Response
    {
        public byte turn;
        public ulong itemindex;
        /// <summary>
        /// Stored as the raw byte read right after the item index.
        /// </summary>
        public byte widthheight;
        public byte isSuccess;
        public int player1Score;
        public int player2Score;
        public byte max_event;
        public bool isShuffle;
        public int itemDamage;
        public bool isGameEnd;
        public byte userflag;
        /// <summary>
        /// HP values read near the end, after the steps and any shuffle.
        /// </summary>
        public int player0HP;
        public int player1HP;
        public CardPosition pickCard = new CardPosition();
        /// <summary>
        /// Allocated once with five slots each, matching the five-iteration loops that fill them in
        /// ReceiveResponse.
        /// </summary>
        public int[] player1Sunche = new int[5];
        public int[] player2Sunche = new int[5];
        public Dictionary<int, Dictionary<int, List<PvPCardInfor>>> CardInfor = new Dictionary<int, Dictionary<int, List<PvPCardInfor>>>();
        public Dictionary<int, Dictionary<int, List<PvPSprayCard>>> SprayCardInfor = new Dictionary<int, Dictionary<int, List<PvPSprayCard>>>();
        /// <summary>
        /// Key 0 holds the board before any step, and step n's snapshot is stored under n + 1; for
        /// example, a max_event of 2 gives keys 0, 1 and 2.
        /// </summary>
        public Dictionary<int, List<PvPCardInfor>> CardTypeSetDic = new Dictionary<int, List<PvPCardInfor>>();
        public List<PvPCardInfor> shuffleCardList = new List<PvPCardInfor>();
        public Dictionary<int, Dictionary<int, List<int>>> ScoreDic = new Dictionary<int, Dictionary<int, List<int>>>();
        public Dictionary<int, int> TurnDamageDic = new Dictionary<int, int>();

        public UseItemOneLineRemoveComplete() :
            base()
        {

        }

        /// <summary>
        /// Shares MoveCardSet's step parsing but has no early exit: after the item details, scores
        /// and initial board, the step loop, shuffle, HP and game-end sections are always read.
        /// Collections are filled with Dictionary.Add and never cleared, so one instance takes one
        /// response.
        /// </summary>
        public override void ReceiveResponse(byte[] response)
        {
            int bufferIndex = 0;
            turn = Util.GetByteFromBuffer(response, ref bufferIndex);
            itemindex = Util.GetULongFromBuffer(response, ref bufferIndex);
            widthheight = Util.GetByteFromBuffer(response, ref bufferIndex);
            int intPickCard = Util.GetIntFromBuffer(response, ref bufferIndex);
            // Splits the flattened index using _height: with a _height of 5, 12 gives x = 2 and y
            // = 2.
            pickCard.x = intPickCard % GamePlayManager.Instance.GetGameCardManager()._height;
            pickCard.y = intPickCard / GamePlayManager.Instance.GetGameCardManager()._height;
            isSuccess = Util.GetByteFromBuffer(response, ref bufferIndex);
            itemDamage = Util.GetIntFromBuffer(response, ref bufferIndex);
            // Each player's total is followed directly by that player's five ints, so the reads
            // interleave: total 1, five ints, total 2, five ints.
            player1Score = Util.GetIntFromBuffer(response, ref bufferIndex);
            for(int i=0; i<5; i++)
            {
                player1Sunche[i] = Util.GetIntFromBuffer(response, ref bufferIndex);
            }
            player2Score = Util.GetIntFromBuffer(response, ref bufferIndex);
            for (int i = 0; i < 5; i++)
            {
                player2Sunche[i] = Util.GetIntFromBuffer(response, ref bufferIndex);
            }
            Debug.Log("p1 HP :" + player1Score + " p2 HP : " + player2Score);
            List<PvPCardInfor> clientTypeSet = new List<PvPCardInfor>();
            // The pre-step board: 49 type/level pairs, with positions left at their defaults.
            for (int i = 0; i < 49; i++)
            {
                byte type = Util.GetByteFromBuffer(response, ref bufferIndex);
                byte level = Util.GetByteFromBuffer(response, ref bufferIndex);
                PvPCardInfor card = new PvPCardInfor();
                card.type = (Common.CardType)type;
                card.level = level;
                clientTypeSet.Add(card);
            }

            CardTypeSetDic.Add(0, clientTypeSet);

            // Step count; a value of zero skips the loop, so CardTypeSetDic holds only the
            // pre-step board.
            max_event = Util.GetByteFromBuffer(response, ref bufferIndex);
            Debug.Log("Max : " + max_event);
            // Uses the same per-step layout as a move result: each group's match cards and spray
            // cards, then five ints per player, a damage int and a 49-pair board.
            for (int cardevent = 0; cardevent < max_event; ++cardevent)
            {
                byte match_event = Util.GetByteFromBuffer(response, ref bufferIndex);
                Debug.Log("Match : " + match_event);
                Dictionary<int, List<PvPCardInfor>> cardInfor = new Dictionary<int, List<PvPCardInfor>>();
                // Shadows the SprayCardInfor field, so the field is written through this. when the
                // step finishes; ScoreDic and the local player1Score list below shadow fields in
                // the same way.
                Dictionary<int, List<PvPSprayCard>> SprayCardInfor = new Dictionary<int, List<PvPSprayCard>>();
                for (int i = 0; i < match_event; i++)
                {
                    byte match_count = Util.GetByteFromBuffer(response, ref bufferIndex);
                    Debug.Log(" Match Count " + match_count);
                    List<PvPCardInfor> matchList = new List<PvPCardInfor>();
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
                    // Empty match lists are dropped, so group keys may skip numbers, while spray
                    // lists are stored for every group even when empty.
                    if (matchList.Count != 0)
                    {
                        Debug.Log("MatchEnd :" + cardevent + "   " + matchList.Count);
                        cardInfor.Add(i, matchList);
                    }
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
                    Debug.Log(" sprayEnd");
                }

                CardInfor.Add(cardevent, cardInfor);
                this.SprayCardInfor.Add(cardevent, SprayCardInfor);
                Dictionary<int, List<int>> ScoreDic = new Dictionary<int, List<int>>();
                List<int> player0Score = new List<int>();
                List<int> player1Score = new List<int>();
                for (int i = 0; i < 5; ++i)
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
                // This step's damage goes to TurnDamageDic; the itemDamage field read earlier is a
                // separate value from before the steps.
                int itemdamage = Util.GetIntFromBuffer(response, ref bufferIndex);
                Debug.Log("Turn Damage "+ itemdamage);
                TurnDamageDic.Add(cardevent, itemdamage);
                ScoreDic.Add(0, player0Score);
                ScoreDic.Add(1, player1Score);
                this.ScoreDic.Add(cardevent, ScoreDic);

                List<PvPCardInfor> CardTypeSet = new List<PvPCardInfor>();
                for (int i = 0; i < 49; i++)
                {
                    byte type = Util.GetByteFromBuffer(response, ref bufferIndex);
                    byte level = Util.GetByteFromBuffer(response, ref bufferIndex);
                    PvPCardInfor card = new PvPCardInfor();
                    card.type = (Common.CardType)type;
                    card.level = level;
                    CardTypeSet.Add(card);
                }
                // Offset by one because key 0 already holds the pre-step board.
                CardTypeSetDic.Add(cardevent + 1, CardTypeSet);
            }
            byte shuffle = Util.GetByteFromBuffer(response, ref bufferIndex);
            isShuffle = (shuffle == 1) ? true : false;
            // Only a shuffle byte of 1 adds the 49 reshuffled cards, whose positions come from
            // their order: i = 10 with a _height of 5 gives x 0 and y 2.
            if (isShuffle)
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

            byte gameend = Util.GetByteFromBuffer(response, ref bufferIndex);
            Debug.Log("GameEnd : " + gameend);
            isGameEnd = (gameend == 1) ? true : false;
            // userflag follows only when the game-end byte is 1; otherwise the field keeps its
            // prior value.
            if (isGameEnd)
            {
                userflag = Util.GetByteFromBuffer(response, ref bufferIndex);
            }
            Debug.Log("MoveSetEnd");
        }

    }
}
