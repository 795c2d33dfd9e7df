/*
 * Decodes the server's result for an item used on a board card. The packet has a fixed header, a
 * 49-card board snapshot and a variable number of events. Each event holds match groups with
 * sprayed cards, per-player scores, a turn damage value and a new board snapshot. An optional
 * reshuffled board, both HP values and an optional end-of-game flag follow. Every read advances
 * one shared index, so the order in ReceiveResponse must match the sender byte for byte. Flat cell
 * indexes are split using the board height from GamePlayManager, which must be set up before a
 * packet is decoded.
 */
using UnityEngine;
using System.Collections.Generic;
using SocketProtocol.ToClient;

namespace SocketProtocol.ToClient
{
    public class UseItemOnCardRemoveComplete : Response
    {
        public byte turn ;
        public ulong itemindex;
        /// <summary>
        /// Cell the item targeted, filled from a flat cell index in ReceiveResponse.
        /// </summary>
        public CardPosition pickCard = new CardPosition();
        public byte isSuccess;


        public int itemDamage;
        public int player1Score;
        /// <summary>
        /// Five integers for each player, read right after that player's score.
        /// </summary>
        public int[] player1Sunche= new int[5];
        public int player2Score;
        public int[] player2Sunche= new int[5];
        /// <summary>
        /// Keyed by event number, then by match group number within that event. Groups with no
        /// cards are left out.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<PvPCardInfor>>> CardInfor = new Dictionary<int, Dictionary<int, List<PvPCardInfor>>>();
        /// <summary>
        /// Keyed like CardInfor, but every group is added here, even when its spray list is empty.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<PvPSprayCard>>> SprayCardInfor = new Dictionary<int, Dictionary<int, List<PvPSprayCard>>>();
		        
        /// <summary>
        /// Key 0 holds the board before any event, and key i+1 holds the board after event i, so
        /// there are max_event+1 entries.
        /// </summary>
        public Dictionary<int , List<PvPCardInfor> > CardTypeSetDic = new Dictionary<int, List<PvPCardInfor>>();

		
		/// <summary>
		/// Keyed by event number. Each inner dictionary has keys 0 and 1 for the two players' five
		/// integers.
		/// </summary>
		public Dictionary<int ,Dictionary<int, List<int> > > ScoreDic = new Dictionary<int, Dictionary<int, List<int> >>();

		/// <summary>
		/// One integer read near the end of each event, keyed by event number.
		/// </summary>
		public Dictionary<int , int > TurnDamageDic = new Dictionary<int, int>();

        public byte max_event;

        public bool isShuffle;
        /// <summary>
        /// Filled only when isShuffle is true, with 49 cards in flat index order.
        /// </summary>
        public List<PvPCardInfor> shuffleCardList = new List<PvPCardInfor>();

        public int player0HP;
        public int player1HP;

        public bool isGameEnd;

        public byte userflag;
        

        public UseItemOnCardRemoveComplete ()
        {

        }

        /// <summary>
        /// Decode one packet per instance. The dictionaries are never cleared, so a second call
        /// adds duplicate keys and Dictionary.Add throws.
        /// </summary>
        public override void ReceiveResponse(byte[] response)
        {
            int index = 0;
            turn = Util.GetByteFromBuffer(response, ref index);
            itemindex = Util.GetULongFromBuffer(response, ref index);
            int pickCardPosition = Util.GetIntFromBuffer(response, ref index);
            // The flat index is split by the board height. With a height of 5, index 23 gives x =
            // 23 % 5 = 3 and y = 23 / 5 = 4.
            pickCard.x = pickCardPosition % GamePlayManager.Instance.GetGameCardManager()._height;
            pickCard.y = pickCardPosition / GamePlayManager.Instance.GetGameCardManager()._height;
            isSuccess = Util.GetByteFromBuffer(response, ref index);
			itemDamage = Util.GetIntFromBuffer(response,ref index);
            player1Score = Util.GetIntFromBuffer(response, ref index);
            for (int i = 0; i < 5; i++)
            {
                player1Sunche[i]  = Util.GetIntFromBuffer(response, ref index);
            }
            player2Score = Util.GetIntFromBuffer(response, ref index);
            for (int i = 0; i < 5; i++)
            {
                player2Sunche[i] = Util.GetIntFromBuffer(response, ref index);
            }
            List<PvPCardInfor> newCardInfor = new List<PvPCardInfor>();
            
            // Board snapshot of 49 pairs, a type byte then a level byte. Card index is not set
            // here; only list order carries the position.
            for (int i = 0; i < 49; ++i)
            {
                byte type = Util.GetByteFromBuffer(response, ref index);
                byte level = Util.GetByteFromBuffer(response, ref index);

                PvPCardInfor card = new PvPCardInfor();
                card.type = (Common.CardType)type;
                card.level = level;

                newCardInfor.Add(card);
                
            }

			CardTypeSetDic.Add (0,newCardInfor);
            // Number of events. Each pass of the loop below consumes one complete event block, so
            // a wrong count misaligns every later read.
            max_event = Util.GetByteFromBuffer(response, ref index);
            Debug.Log("Max : "+max_event);
            for (int i = 0; i < max_event; i++)
            {
                // Number of match groups in this event.
                byte count = Util.GetByteFromBuffer(response, ref index);
                Debug.Log("Match : " + count);
                Dictionary<int, List<PvPCardInfor>> dic = new Dictionary<int, List<PvPCardInfor>>();
                Dictionary<int, List<PvPSprayCard>> Spraydic = new Dictionary<int, List<PvPSprayCard>>();
                for (int j = 0; j < count; j++)
                {
                    // Each group starts with a card count, then gives an integer flat index and a
                    // level byte for each card.
                    byte matchCount = Util.GetByteFromBuffer(response, ref index);
                    Debug.Log(" Match Count " + matchCount);
                    List<PvPCardInfor> list = new List<PvPCardInfor>();
                    for (int k = 0; k < matchCount; k++)
                    {
                        int matchCardIndex = Util.GetIntFromBuffer(response, ref index);
                        byte lev = Util.GetByteFromBuffer(response, ref index);
                        PvPCardInfor matchCard = new PvPCardInfor();
                        matchCard.index.y = matchCardIndex / GamePlayManager.Instance.GetGameCardManager()._height;
                        matchCard.index.x = matchCardIndex % GamePlayManager.Instance.GetGameCardManager()._height;
                        matchCard.level = lev;
                        list.Add(matchCard);
                        Debug.Log(" Match Count x : " + matchCard.index.x + " y : " + matchCard.index.y);
                    }
                    // Empty groups are not stored, so keys in dic can skip numbers. For example,
                    // groups 0 and 2 are stored when group 1 is empty.
                    if (list.Count != 0)
                    {
                        Debug.Log("MatchEnd :"+i+"   "+list.Count);
                        dic.Add(j, list);
                    }
                    // The spray list follows its group's match list inside the same group, whether
                    // or not the match list was empty.
                    byte sprayCount = Util.GetByteFromBuffer(response, ref index);
                    Debug.Log(" sprayCount Count " + sprayCount);
                    List<PvPSprayCard> sprayCardList = new List<PvPSprayCard>();
                    for (int k = 0; k < sprayCount; k++)
                    {
                        int sprayCardIndex = Util.GetIntFromBuffer(response, ref index);
                        byte lev = Util.GetByteFromBuffer(response, ref index);
                        PvPSprayCard sprayCard = new PvPSprayCard();
                        sprayCard.index.y = sprayCardIndex / GamePlayManager.Instance.GetGameCardManager()._height;
                        sprayCard.index.x = sprayCardIndex % GamePlayManager.Instance.GetGameCardManager()._height;
                        Debug.Log("Spray index: " + sprayCardIndex + " x:" + sprayCard.index.x + " y:" + sprayCard.index.y);
                        sprayCard.level = lev;
                        sprayCardList.Add(sprayCard);
					
                    }
                    Spraydic.Add(j, sprayCardList);
                    Debug.Log(" sprayEnd");
                }
                CardInfor.Add(i, dic);
                SprayCardInfor.Add(i, Spraydic);

				Dictionary <int,List<int> > newScore = new Dictionary<int, List<int>>();

				List<int> PlayerScore1 = new List<int>();
				List<int> PlayerScore2 = new List<int>();

				// Five integers for player one, then five for player two, then one turn damage
				// integer, all within this event.
				for (int k =0 ; k < 5  ; k++)
				{
					int score = Util.GetIntFromBuffer(response,ref index);
					PlayerScore1.Add(score);
					Debug.Log("Suche "+score);
				}

				for (int k =0 ; k < 5  ; k++)
				{
					int score = Util.GetIntFromBuffer(response,ref index);
					PlayerScore2.Add(score);
					Debug.Log("Suche 1"+score);
				}
				TurnDamageDic.Add(i, Util.GetIntFromBuffer(response,ref index));


				newScore.Add(0,PlayerScore1);
				newScore.Add(1,PlayerScore2);

				ScoreDic.Add(i, newScore);


				// Board after this event, stored at key i+1 so that key 0 keeps the starting
				// board.
				List<PvPCardInfor> newCardInfor2 = new List<PvPCardInfor>();
            
				for (int k = 0; k < 49; ++k)
				{
					byte type = Util.GetByteFromBuffer(response, ref index);
					byte level = Util.GetByteFromBuffer(response, ref index);
                
					PvPCardInfor card = new PvPCardInfor();
					card.type = (Common.CardType)type;
					card.level = level;
                
					newCardInfor2.Add(card);
                
				}

				CardTypeSetDic.Add (i+1,newCardInfor2);

            }

            // Only the exact value 1 counts as true. Any other byte leaves isShuffle false, and no
            // board follows.
            byte _isShuffle = Util.GetByteFromBuffer(response, ref index);
            isShuffle = (_isShuffle==1)? true : false;

            if(isShuffle)
            {
                Debug.Log("Shuffle");
                for (int i = 0; i < 49; ++i)
                {
                    byte type = Util.GetByteFromBuffer(response, ref index);
                    byte level = Util.GetByteFromBuffer(response, ref index);

                    PvPCardInfor card = new PvPCardInfor();
                    // Here the position comes from the loop counter, not from the payload.
                    card.index.y = i / GamePlayManager.Instance.GetGameCardManager()._height;
                    card.index.x = i % GamePlayManager.Instance.GetGameCardManager()._height;
                    card.type = (Common.CardType)type;
                    card.level = level;

                    shuffleCardList.Add(card);
                }
                
            }

            // The two HP integers are always present and are read after the optional shuffle
            // block.
            player0HP = Util.GetIntFromBuffer (response,ref index);
            player1HP = Util.GetIntFromBuffer (response,ref index);
            Debug.Log ("0HP :" + player0HP + " 1HP : " + player1HP);

            byte _isGameEnd = Util.GetByteFromBuffer (response,ref index);
            Debug.Log("GameEnd : "+_isGameEnd);
            isGameEnd = (_isGameEnd==1)? true : false;

            // userflag is sent only when the game has ended; otherwise it keeps its previous
            // value.
            if(isGameEnd)
            {
                userflag = Util.GetByteFromBuffer (response,ref index);
            }

            Debug.Log("MoveSetEnd");

        }

		
    }

}
