/*
 * Models a 24-card deck divided into three consecutive segments, the second starting at nextIdxTwo
 * and the third at nextIdxThree. The constructor and UpdateCards turn 24 card ids into Card
 * objects through Card.ID and store the two split points. CharactorSet then slices out one
 * segment, and IsUsable checks that no slot holds a card whose Id is 0. SupplyCardDeckParam
 * carries the same data in flat fields for the constructor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Unlight.Models
{
	/// <summary>
	/// 供給用（一枚目、二枚目、残り）のDeckを保持するモデル
	/// </summary>
	public class SupplyCardDeck
	{
		private static Dictionary<int, SupplyCardDeck> __decks = new Dictionary<int, SupplyCardDeck>();
		
		private int id;
		private string name;
		
		/// <summary>
		/// Starts true, but the constructor always replaces it with param.verified.
		/// </summary>
		private bool verified = true;
		
		private Card[] cards = new Card[24];
		
		/// <summary>
		/// Start index of the second segment, which is also the end of the first. CharactorSet
		/// needs 0 &lt;= nextIdxTwo &lt;= nextIdxThree &lt;= 24, or GetRange throws.
		/// </summary>
		public int nextIdxTwo = 0;
		public int nextIdxThree = 0;
		
		/// <summary>
		/// Supply用パラメーターを用いて、Modelを初期化する
		/// </summary>
		/// <param name="param">パラメーター</param>
		public SupplyCardDeck(SupplyCardDeckParam param)
    {
			cards = new Card[24];
      id = param.id;
      name = param.name;
      verified = param.verified;

      // Param field idN goes to slot N-1, so id1 fills cards[0] and id24 fills cards[23].
      cards[0] = Card.ID(param.id1);
      cards[1] = Card.ID(param.id2);
      cards[2] = Card.ID(param.id3);
      cards[3] = Card.ID(param.id4);
      cards[4] = Card.ID(param.id5);
      cards[5] = Card.ID(param.id6);
      cards[6] = Card.ID(param.id7);
      cards[7] = Card.ID(param.id8);
      cards[8] = Card.ID(param.id9);
      cards[9] = Card.ID(param.id10);
      cards[10] = Card.ID(param.id11);
      cards[11] = Card.ID(param.id12);
      cards[12] = Card.ID(param.id13);
      cards[13] = Card.ID(param.id14);
      cards[14] = Card.ID(param.id15);
      cards[15] = Card.ID(param.id16);
      cards[16] = Card.ID(param.id17);
      cards[17] = Card.ID(param.id18);
      cards[18] = Card.ID(param.id19);
      cards[19] = Card.ID(param.id20);
      cards[20] = Card.ID(param.id21);
      cards[21] = Card.ID(param.id22);
      cards[22] = Card.ID(param.id23);
      cards[23] = Card.ID(param.id24);

      nextIdxTwo = param.nextIdxTwo;
      nextIdxThree = param.nextIdxThree;
    }

    public int ID
    {
      get { return id; }
    }
    
    public string Name
    {
      get { return name; }
      set { name = value; }
    }
		
		public Card[] Cards
		{
			get { return cards; }
			set { cards = value; }
		}

		public bool Verified
		{
			get { return verified; }
			private set { verified = value; }
		}
    
		/// <summary>
		/// idxを用いて一人分のカード群を取得
		/// </summary>
		/// <returns>
		/// 一人分のカード群
		/// </returns>
		/// <param name='i'>
		/// 0から2のidx
		/// </param>
  	public Card[] CharactorSet(int i)
  	{
			// 存在しないidxの場合は何も返さない
    	if (i > 2 || i < 0)
    	{
      	return null;
    	}
			
			// 一枚目、二枚目、三枚目の始まりのidxを参考にする
    	int[] next = { 0, nextIdxTwo, nextIdxThree };
    	// Segment lengths are the gaps between split points. Example: nextIdxTwo 8 and
    	// nextIdxThree 16 give next {0, 8, 16} and count {8, 8, 8}, so CharactorSet(1) returns
    	// cards 8 through 15 in a new array separate from cards.
    	int[] count = { nextIdxTwo, nextIdxThree - nextIdxTwo, 24 - nextIdxThree };
			
			// 該当する範囲を切り取って返す
    	return new List<Card>(cards).GetRange(next[i], count[i]).ToArray();
  	}

  /// <summary>
  /// デッキが利用可能かをチェック
  /// </summary>
		/// <returns>
		/// 利用可能か
		/// </returns>
  	public bool IsUsable()
  	{
    	bool result = true;;
    	// The loop stops at the first card with Id 0; an empty cards array leaves result true.
    	for (int i = 0; i < cards.Length && result; i++)
    {
      if (cards[i].Id == 0)
      {
        result = false;
      }
    }
    	return result;
	  }

		/// <summary>
		/// 各フィールドを設定された値に書き換える
		/// </summary>
		public void UpdateCards(bool verified, int nextIdxTwo, int nextIdxThree, int[] param)
		{
			// パラメーターを書き換える
			this.verified = verified;
			
			// カード群をリセットし、書き換える
		  cards = new Card[24];
      // param needs at least 24 entries or indexing throws; id and name stay unchanged by this
      // update.
      cards[0] = Card.ID(param[0]);
      cards[1] = Card.ID(param[1]);
      cards[2] = Card.ID(param[2]);
      cards[3] = Card.ID(param[3]);
      cards[4] = Card.ID(param[4]);
      cards[5] = Card.ID(param[5]);
      cards[6] = Card.ID(param[6]);
      cards[7] = Card.ID(param[7]);
      cards[8] = Card.ID(param[8]);
      cards[9] = Card.ID(param[9]);
      cards[10] = Card.ID(param[10]);
      cards[11] = Card.ID(param[11]);
      cards[12] = Card.ID(param[12]);
      cards[13] = Card.ID(param[13]);
      cards[14] = Card.ID(param[14]);
      cards[15] = Card.ID(param[15]);
      cards[16] = Card.ID(param[16]);
      cards[17] = Card.ID(param[17]);
      cards[18] = Card.ID(param[18]);
      cards[19] = Card.ID(param[19]);
      cards[20] = Card.ID(param[20]);
      cards[21] = Card.ID(param[21]);
      cards[22] = Card.ID(param[22]);
      cards[23] = Card.ID(param[23]);
			
			// The split points are stored as given, without being checked against 24, and
			// CharactorSet slices by them later.
			this.nextIdxTwo = nextIdxTwo;
			this.nextIdxThree = nextIdxThree;
		}
		
		/// <summary>
		/// デッキのNameを書き換える
		/// </summary>
		/// <param name="deckName"></param>
		public void UpdateName( string deckName )
		{
			name = deckName;
		}
	}
	
	
  /// <summary>
  /// SupplyCardDeckを初期化するためのパラメーター
  /// </summary>
	public class SupplyCardDeckParam
	{
		/// <summary>
		/// Deck id, display name and verified flag, which the SupplyCardDeck constructor copies
		/// directly.
		/// </summary>
		public int id;
		public string name;
		
		public bool verified;

		public int id1;
		public int id2;
		public int id3;
		public int id4;
		public int id5;
		public int id6;
		public int id7;
		public int id8;
		public int id9;
		public int id10;
		public int id11;
		public int id12;
		public int id13;
		public int id14;
		public int id15;
		public int id16;
		public int id17;
		public int id18;
		public int id19;
		public int id20;
		public int id21;
		public int id22;
		public int id23;
		public int id24;
		
		// idxの始まり
		public int nextIdxTwo = 0;
		public int nextIdxThree = 0;
	}
}
