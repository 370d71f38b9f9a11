/*
 * Defines event argument types that carry card identities through card events. One holds a single
 * card id with its position, and another adds the index of the entrant the card belongs to. A
 * third holds parallel sets of ids and positions, and a fourth holds a choice request with how
 * many cards may or must be picked for a power id. Values are fixed after construction, but arrays
 * are stored as passed.
 */
using System;

namespace Unlight.Models
{
    public class CardEventArgs : EventArgs
    {
        private int id;

        private int index;

        public CardEventArgs(int i, int idx)
        {
            this.id = i;
            this.index = idx;
        }

        public int ID
        {
            get { return this.id; }
        }

        public int Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// Declared with new, so this hides ToString instead of overriding it; only a call through
        /// a CardEventArgs reference uses it, giving for example idx:3, id:12.
        /// </summary>
        new public string ToString()
        {
            return "idx:" + this.index.ToString() + ", id:" + this.id.ToString();
        }
    }

    public class OtherCardEventArgs : EventArgs
    {
        public OtherCardEventArgs( int eidx, int i, int idx )
        {
            this.EntrantIdx = eidx;
            this.ID = i;
            this.Index = idx;
        }

        public int ID
        {
            get;private set;
        }
        public int Index
        {
            get;private set;
        }
        public int EntrantIdx
        {
            get;
            private set;
        }
    }

    public class CardSetEventArgs : EventArgs
    {
        private int[] idSet;

        private int[] indexSet;

        /// <summary>
        /// indexS is a params array, so positions can be passed as separate arguments or as one
        /// array.
        /// </summary>
        public CardSetEventArgs(int[] idS, params int[] indexS)
        {
            idSet = idS;
            indexSet = indexS;
        }

        public int[] IDSet
        {
            get { return idSet; }
        }

        public int[] IndexSet
        {
            get { return indexSet; }
        }
    }

    public class SelectCardEventArgs : EventArgs
    {
        private int[] idSet;

        private int mayNum;

        private int mustNum;

        private int powerID;

        public SelectCardEventArgs(int[] idS, int mayN, int mustN, int pID)
        {
            idSet = idS;
            mayNum = mayN;
            mustNum = mustN;
            powerID = pID;
        }

        public int[] IDSet
        {
            get { return idSet; }
        }

        public int MayNum
        {
            get { return mayNum; }
        }

        public int MustNum
        {
            get { return mustNum; }
        }

        public int PowerID
        {
            get { return powerID; }
        }
    }

}
