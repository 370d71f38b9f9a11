/*
 * Stores a deck number and notifies listeners through UpdateNumEvent whenever SetNum replaces it.
 */
using UnityEngine;

namespace Unlight.Models {
	public class BaseDeck : BaseModel {
		private int num;
		/// <summary>
		/// The constructor assigns the number without raising UpdateNumEvent.
		/// </summary>
		public BaseDeck( int deckNum ) {
			num = deckNum;
		}
		public event System.EventHandler UpdateNumEvent;

		public int Num {
			get{ return num;}
			private set { num = value; }
		}
		public void SetNum( int deckNum ) {
			num = deckNum;
			DispatchEvent( UpdateNumEvent );
		}
	}

}
