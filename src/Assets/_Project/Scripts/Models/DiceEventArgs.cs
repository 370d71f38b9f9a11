/*
 * Event-argument types that carry dice results, pile and hand card changes, damage, power
 * activations, table and supply updates, and player switches to listeners. Each one stores its
 * constructor arguments and exposes them for reading. Arrays are kept as references, so a listener
 * that changes an element changes the sender's array. Values are read-only to listeners except
 * ChangePlayerEventArgs.isAI, a public field, while AddPileCardArgs and PileIndexArgs use
 * protected setters that subclasses can still write.
 */
using UnityEngine;

namespace Unlight.Models {
	public class DiceEventArgs : System.EventArgs {
		private int[] diceSet;
		private int[] additinalDiceSet;
		/// <summary>
		/// Because aSet is a params array, a call that passes only dSet gets an empty
		/// AdditionalDiceSet rather than null; a caller can still pass null explicitly.
		/// </summary>
		public DiceEventArgs (int[] dSet, params int[] aSet) {
			diceSet = dSet;
			additinalDiceSet = aSet;
		}

		public int[] DiceSet {
			get{ return diceSet;}
		}
		public int[] AdditionalDiceSet
		{
			get{ return additinalDiceSet;}
		}
	}

	public class ChangeDiceEventArgs : System.EventArgs {
		private int diceIndex;
		private int diceNum;

		public ChangeDiceEventArgs (int i, int n) {
			diceIndex = i;
			diceNum = n;
		}

		public int DiceIndex {
			get{ return diceIndex;}
		}
		public int DiceNum {
			get{ return diceNum;}
		}
	}

	public class StartPlayPhaseArgs : System.EventArgs {
		private int waitSec;
		public StartPlayPhaseArgs (int waits) {
			waitSec = waits;
		}
		public int WaitSec {
			get{ return waitSec;}
		}
	}

	public class ClearHandArgs : System.EventArgs {
		private int[] handIds;
		private int[] droppedIds;
		private int[] gotIds;
		/// <summary>
		/// The three arrays are stored as passed, with no null or length checks, so listeners must
		/// handle null themselves.
		/// </summary>
		public ClearHandArgs (int[] hand_ids, int[] dropped_ids, int[] got_ids) {
			handIds = hand_ids;
			droppedIds = dropped_ids;
			gotIds = got_ids;
		}
		public int[] HandIds {
			get{ return handIds;}
		}
		public int[] DroppedIds {
			get{ return droppedIds;}
		}
		public int[] GotIds {
			get{ return gotIds;}
		}
	}

	public class AddPileCardArgs : System.EventArgs {
		public AddPileCardArgs (int pileIndex, int entrantIndex) {
			PileIndex = pileIndex;
			EntrantIndex = entrantIndex;
		}
		/// <summary>
		/// Protected setters let a derived argument type adjust these values after construction;
		/// outside code can only read them.
		/// </summary>
		public int PileIndex { get; protected set; }
		public int EntrantIndex { get; protected set; }
	}

	public class PileIndexArgs : System.EventArgs {
		public PileIndexArgs (int pileIndex) {
			PileIndex = pileIndex;
		}
		public int PileIndex { get; protected set; }
	}

	public class OpenPileCardArgs : System.EventArgs {
		/// <summary>
		/// Parameter order is pile, card, entrant, point; callers must keep it, since all four are
		/// int and a swap still compiles.
		/// </summary>
		public OpenPileCardArgs (int pileIndex, int cardId, int entrantIndex, int point) {
			PileIndex = pileIndex;
			CardID = cardId;
			EntrantIndex = entrantIndex;
			Point = point;
		}
		public int PileIndex { get; private set; }
		public int CardID { get; private set; }
		public int EntrantIndex { get; private set; }
		public int Point { get; private set; }
	}

	public class DropCardSucsessArgs : System.EventArgs {
		public DropCardSucsessArgs (int id, int index, int distType, int distIndex, int tmpPoint) {
			CardID = id;
			HandIndex = index;
			DistType = distType;
			DistIndex = distIndex;
			TmpPoint = tmpPoint;
		}
		public int CardID { get; private set; }
		public int HandIndex { get; private set; }
		public int DistType { get; private set; }
		public int DistIndex { get; private set; }
		public int TmpPoint { get; private set; }
	}

	public class EntrantDamageArgs : System.EventArgs {
		public EntrantDamageArgs (int damageNum, int damageType, int damageFrom, int fromIndex) {
			DamageNum = damageNum;
			DamageType = damageType;
			DamageFrom = damageFrom;
			FromIndex = fromIndex;
		}
		public int DamageNum { get; private set; }
		public int DamageType { get; private set; }
		public int DamageFrom { get; private set; }
		public int FromIndex { get; private set; }
	}

	public class TableDamageCardArgs : System.EventArgs {
		/// <summary>
		/// All five parameters are int, so a call that swaps targetPileIndex and attackPileIndex
		/// still compiles and only reports the wrong pile.
		/// </summary>
		public TableDamageCardArgs (int targetPileIndex, int damage, int damageType, int fromType, int attackPileIndex) {
			TargetPileIndex = targetPileIndex;
			Damage = damage;
			DamageType = damageType;
			FromType = fromType;
			AttackPileIndex = attackPileIndex;
		}
		public int TargetPileIndex { get; private set; }
		public int Damage { get; private set; }
		public int DamageType { get; private set; }
		public int FromType { get; private set; }
		public int AttackPileIndex { get; private set; }
	}

	public class TableUpdateCardHpArgs : System.EventArgs {
		public TableUpdateCardHpArgs (int pileIndex, int changedHp) {
			PileIndex = pileIndex;
			ChangedHp = changedHp;
		}
		public int PileIndex { get; private set; }
		public int ChangedHp { get; private set; }
	}

	public class TableUpdateCardsIndexArgs : System.EventArgs {
		/// <summary>
		/// IndexSet and IDSet are stored by reference with no check that their lengths match.
		/// </summary>
		public TableUpdateCardsIndexArgs (int[] indexSet, int[] idSet) {
			IndexSet = indexSet;
			IDSet = idSet;
		}
		public int[] IndexSet { get; private set; }
		public int[] IDSet { get; private set; }
	}

	public class SupplyUpdateCardPriceArgs : System.EventArgs {
		public SupplyUpdateCardPriceArgs (int pileIndex, int changedPrice) {
			PileIndex = pileIndex;
			ChangedPrice = changedPrice;
		}
		public int PileIndex { get; private set; }
		public int ChangedPrice { get; private set; }
	}

	public class GotCardEventArgs : System.EventArgs {
		public GotCardEventArgs (int cardId, int pileType, int pileIndex, int to) {
			CardId = cardId;
			PileType = pileType;
			PileIndex = pileIndex;
			To = to;
		}
		public int CardId { get; private set; }
		public int PileType { get; private set; }
		public int PileIndex { get; private set; }
		public int To { get; private set; }
	}

	public class VanishCardEventArgs : System.EventArgs {
		public VanishCardEventArgs (int dist, int distIndex, int cardId, int cardIndex) {
			Dist = dist;
			DistIndex = distIndex;
			CardId = cardId;
			CardIndex = cardIndex;
		}
		public int Dist { get; private set; }
		public int DistIndex { get; private set; }
		public int CardId { get; private set; }
		public int CardIndex { get; private set; }
	}

	public class UntouchableEventArgs : System.EventArgs {
		public UntouchableEventArgs (bool t) {
			Untouchable = t;
		}
		public bool Untouchable { get; private set; }
	}

	public class PowerOnEventArgs : System.EventArgs {
		private int id;
		private int uid;
		private int timing;
		/// <summary>
		/// The constructor takes id, timing, then uid, while the fields are declared id, uid,
		/// timing; a caller passing uid second would set Timing instead.
		/// </summary>
		public PowerOnEventArgs (int i, int t, int ui) {
			id = i;
			timing = t;
			uid = ui;
		}
		public int ID {
			get{ return id;}
		}
		public int UID {
			get{ return uid;}
		}
		public int Timing {
			get{ return timing;}
		}
	}

	public class TableCardSetEventArgs : System.EventArgs {
		/// <summary>
		/// When bossS is null, BossFlags becomes a zero-filled array as long as idS, so listeners
		/// can index it alongside IDSet; in that case a null idS throws NullReferenceException. A
		/// non-null bossS is kept as given, whatever its length.
		/// </summary>
		public TableCardSetEventArgs (int[] idS, int[] indexS, int[] bossS) {
			IDSet = idS;
			IndexSet = indexS;
			BossFlags = bossS;
			if (BossFlags == null) {
				BossFlags = new int[idS.Length];
				for (int b = 0; b < idS.Length; b++) {
					BossFlags [b] = 0;
				}
			}
		}
		public int[] IDSet { get; private set; }
		public int[] IndexSet { get; private set; }
		public int[] BossFlags { get; private set; }
	}

	public class ChangePlayerEventArgs : System.EventArgs {
		/// <summary>
		/// Public and writable, unlike the other argument values, so a handler can change it after
		/// construction.
		/// </summary>
		public bool isAI;
		public ChangePlayerEventArgs (bool toAI) {
			isAI = toAI;
		}

	}

	public class HandCardsTmpDataUpdateEventArgs : System.EventArgs{
		/// <summary>
		/// The four arrays are stored as given; nothing here checks that they have the same length
		/// or are non-null.
		/// </summary>
		public HandCardsTmpDataUpdateEventArgs( int[] cId, int[] cDropType, int[] cBp, int[] cGp ){
			cardsId = cId;
			cardsDropType = cDropType;
			cardsBp = cBp;
			cardsGp = cGp;
		}
		public int[] cardsId { get; private set; }
		public int[] cardsDropType { get; private set; }
		public int[] cardsBp { get; private set; }
		public int[] cardsGp { get; private set; }
	}


}
