/*
 * Carries the serialized avatar data that the Avatar constructor unpacks. Most collections are
 * parallel arrays: the part arrays line up by part slot, the deck arrays by deck, the two card
 * inventory arrays by owned copy, and the cl arrays by character. Deck names and verified flags
 * arrive as comma-joined strings rather than arrays.
 */
using System;

namespace Unlight.Models
{
    [Serializable]
    public class AvatarParam
    {
        public int id;

        public string name;

        public int gems;

        public int rGems;

        public int chaosiumWhite;

        public int chaosiumGreen;

        public int chaosiumBlue;

        public int chaosiumRed;

        public int chaosiumYellow;

        public int exp;

        public int level;

        public int energy;

        public int energyMax;

        public int recoveryInterval;

        public int remainTime;

        public int partNum;

        public int[] partInvIdSet;

        public int[] partIdSet;

        public int[] partUsedSet;

        public int[] partEndAtSet;

        public int deckInvMax;

        public int[] deckIdSet;

        public string deckNameSet;

        public string deckVerifiedSet;

        /// <summary>
        /// deckCardNIdSet holds card N of every deck, so deck i's 24 cards are element i of each of
        /// these 24 arrays.
        /// </summary>
        public int[] deckCard1IdSet;

        public int[] deckCard2IdSet;

        public int[] deckCard3IdSet;

        public int[] deckCard4IdSet;

        public int[] deckCard5IdSet;

        public int[] deckCard6IdSet;

        public int[] deckCard7IdSet;

        public int[] deckCard8IdSet;

        public int[] deckCard9IdSet;

        public int[] deckCard10IdSet;

        public int[] deckCard11IdSet;

        public int[] deckCard12IdSet;

        public int[] deckCard13IdSet;

        public int[] deckCard14IdSet;

        public int[] deckCard15IdSet;

        public int[] deckCard16IdSet;

        public int[] deckCard17IdSet;

        public int[] deckCard18IdSet;

        public int[] deckCard19IdSet;

        public int[] deckCard20IdSet;

        public int[] deckCard21IdSet;

        public int[] deckCard22IdSet;

        public int[] deckCard23IdSet;

        public int[] deckCard24IdSet;

        public int[] nextIdxTwoSet;

        public int[] nextIdxThreeSet;

        public int[] cardInvIdSet;

        /// <summary>
        /// Holds the card id for each owned copy, matched by position with cardInvIdSet.
        /// </summary>
        public int[] cardInvCcIdSet;

        public int[] clCharaIDSet;

        public int[] clLevelSet;

        public int[] clPointSet;

        public int[] clStoryNum;
	}
}
