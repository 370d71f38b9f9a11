/*
 * Holds one player's avatar state on the client and keeps it in step with later updates. The
 * constructor unpacks an AvatarParam made mostly of parallel arrays. It registers each owned part
 * in AvatarPartInventory's static registry and reads the equipped ones back, builds one
 * SupplyCardDeck per deck index, groups card inventories by card id, and fills per-character level
 * records. Later Update, Add and Set calls change that state and most raise a matching event
 * through BaseModel.DispatchEvent so subscribed views can refresh. The rank, chaosium, deck rename
 * and part equip calls raise none.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Unlight.Models;

namespace Unlight.Models
{
    /// <summary>
    /// Most scalar fields are set only in the constructor; gems, red gems, level and exp are the
    /// ones later methods change.
    /// </summary>
    public class Avatar : BaseModel, IAvatarParts
    {
        int id;

        string name;

        int gems;

        int rGems;

        int exp;

        int level;

        int energy;

        int energyMax;

        int recoveryInterval;

        int remainTime;

        // パーツ数
        int partNum;

        int deckInvMax;        

        /// <summary>
        /// These arrays are parallel, indexed by part slot 0 to partNum-1: the inventory id, the
        /// part id and the used flag for the same part, where a used flag of 1 means equipped.
        /// </summary>
        int[] partInvIdSet;

        int[] partIdSet;

        int[] partUsedSet;

        int[] partEndAtSet;

        int[] deckIdSet;

        /// <summary>
        /// The deck names come from splitting a comma-joined string; index i lines up with
        /// deckVerifiedSet[i] and with element i of each deck array in AvatarParam.
        /// </summary>
        string[] deckNameSet;

        bool[] deckVerifiedSet;

        List<SupplyCardDeck> supplyCardDecks = new List<SupplyCardDeck>();

        /// <summary>
        /// Card inventories are grouped by card id, with one CardInventory per owned copy, so two
        /// copies of card 12 give cards[12] a list of two.
        /// </summary>
        Dictionary<int, List<CardInventory>> cards = new Dictionary<int, List<CardInventory>>();

        /// <summary>
        /// Holds the parts currently equipped, read from the static AvatarPartInventory registry;
        /// the constructor replaces this list and UpdateAvatarPartsInventores rebuilds it.
        /// </summary>
        List<AvatarPart> equipedPartsSet = new List<AvatarPart>();
        /// <summary>
        /// Holds each character's level, point and story progress, keyed by character id;
        /// GetCharacterLevel also creates entries on first lookup, not only from construction data.
        /// </summary>
        Dictionary<int, CharacterLevel> characterLevels = new Dictionary<int, CharacterLevel>();

        public Avatar(AvatarParam param)
        {
            id = param.id;

            name = param.name;

            gems = param.gems;

            rGems = param.rGems;

            ChaosiumWhite = param.chaosiumWhite;
            ChaosiumGreen = param.chaosiumGreen;
            ChaosiumBlue = param.chaosiumBlue;
            ChaosiumRed = param.chaosiumRed;
            ChaosiumYellow = param.chaosiumYellow;

            exp = param.exp;

            level = param.level;

            energy = param.energy;

            energyMax = param.energyMax;

            deckInvMax = param.deckInvMax;

            recoveryInterval = param.recoveryInterval;

            remainTime = param.remainTime;

            partNum = param.partNum;

            partInvIdSet = param.partInvIdSet;

            partIdSet = param.partIdSet;

            partUsedSet = param.partUsedSet;

            partEndAtSet = param.partEndAtSet;

            // Each AvatarPartInventory registers itself in static collections in its constructor,
            // so the new objects live only there; a duration of 0 means no end time is tracked.
            // Every part array must hold at least partNum entries.
            for( int i = 0; i < partNum; i++ )
            {
                new AvatarPartInventory( new AvatarPartinventoryParam()
                {
                    inventoryID = partInvIdSet[i],
                    avatarPart = AvatarPart.ID(partIdSet[i]),
                    used = partUsedSet[i],
                    duration = 0
                }    );
            }

            // This reads back from the registry every part whose used flag is 1, in the type
            // comparer's order, so it has to run after the registration loop.
            equipedPartsSet = AvatarPartInventory.GetEquipedItems();

            // Splitting an empty string yields one empty name, so the empty case is replaced by a
            // zero-length array that produces no decks. Otherwise the verified flags are parsed
            // from their own comma list, and each element must be text that Convert.ToBoolean
            // accepts, such as True or false.
            deckNameSet = param.deckNameSet.Split (',');
            if (param.deckNameSet.Length == 0) {
                deckNameSet = new string[0];
            } else {
                deckVerifiedSet =	
                    System.Array.ConvertAll<string,bool>
                    (param.deckVerifiedSet.Split (','), System.Convert.ToBoolean);
            }
            // Deck i takes its id, name and flag from index i, and its 24 card ids from element i
            // of deckCard1IdSet through deckCard24IdSet, so every one of these arrays must be at
            // least as long as the name list.
            for (int i = 0; deckNameSet != null && i < deckNameSet.Length; i++)
            {
                SupplyCardDeckParam scdParam = new SupplyCardDeckParam();
                scdParam.id = param.deckIdSet[i];
                scdParam.name = deckNameSet[i];
                scdParam.verified = deckVerifiedSet[i];
                scdParam.id1 = param.deckCard1IdSet[i];
                scdParam.id2 = param.deckCard2IdSet[i];
                scdParam.id3 = param.deckCard3IdSet[i];
                scdParam.id4 = param.deckCard4IdSet[i];
                scdParam.id5 = param.deckCard5IdSet[i];
                scdParam.id6 = param.deckCard6IdSet[i];
                scdParam.id7 = param.deckCard7IdSet[i];
                scdParam.id8 = param.deckCard8IdSet[i];
                scdParam.id9 = param.deckCard9IdSet[i];
                scdParam.id10 = param.deckCard10IdSet[i];
                scdParam.id11 = param.deckCard11IdSet[i];
                scdParam.id12 = param.deckCard12IdSet[i];
                scdParam.id13 = param.deckCard13IdSet[i];
                scdParam.id14 = param.deckCard14IdSet[i];
                scdParam.id15 = param.deckCard15IdSet[i];
                scdParam.id16 = param.deckCard16IdSet[i];
                scdParam.id17 = param.deckCard17IdSet[i];
                scdParam.id18 = param.deckCard18IdSet[i];
                scdParam.id19 = param.deckCard19IdSet[i];
                scdParam.id20 = param.deckCard20IdSet[i];
                scdParam.id21 = param.deckCard21IdSet[i];
                scdParam.id22 = param.deckCard22IdSet[i];
                scdParam.id23 = param.deckCard23IdSet[i];
                scdParam.id24 = param.deckCard24IdSet[i];
                scdParam.nextIdxTwo = param.nextIdxTwoSet[i];
                scdParam.nextIdxThree = param.nextIdxThreeSet[i];

                supplyCardDecks.Add(new SupplyCardDeck(scdParam));
            }

            // Each card id is paired with its index so that the inventory id at the same position
            // in cardInvIdSet goes with it; for example, ids [7,7] with inventories [101,102] give
            // cards[7] two entries.
            foreach (var cce in param.cardInvCcIdSet.Select((int cid, int i) => new { cid, i }))
            {
                AddCard(param.cardInvIdSet[cce.i], cce.cid);
            }

            // The cl arrays are parallel per character, and a story number of 0 leaves StoryNum at
            // its default. The events raised here reach no handler, because nothing can subscribe
            // before the constructor returns.
            for (int i = 0; i < param.clCharaIDSet.Length; i++ )
            {
                UpdateCharacterLevel(param.clCharaIDSet[i], param.clLevelSet[i], param.clPointSet[i], param.clStoryNum[i]);
            }
        }

        /// <summary>
        /// This exposes the stored array itself, so writes through it change the avatar's data.
        /// </summary>
        public int[] PartInvIdSet {
            get
            {
                return partInvIdSet;
            }
        }

        public List<AvatarPart> EquipedPartsSet
        {
            get { return this.equipedPartsSet; }
            set { this.equipedPartsSet = value; }
        }

        public int ID
        {
            get { return this.id; }
            private set { this.id = value; }
        }

        public string Name
        {
            get { return this.name; }
            private set { this.name = value; }
        }

        public int Energy
        {
            get { return this.energy; }
            private set { this.energy = value; }
        }

        /// <summary>
        /// The gem and red gem setters store the value first and then raise UpdateGemEvent or
        /// UpdateRedGemEvent, so handlers read the new value; SetGems and SetRedGems are the public
        /// way in.
        /// </summary>
        public int Gems
        {
            get { return this.gems; } 
            private set { this.gems = value; DispatchEvent(this.UpdateGemEvent); }
        }

        public int RGems
        {
            get { return this.rGems; }
            private set { this.rGems = value; DispatchEvent(this.UpdateRedGemEvent); }
        }

        public int Exp
        {
            get { return this.exp; }
            private set { this.exp = value; }
        }

        public int Level
        {
            get { return this.level; }
            private set { this.level = value; }
        }

        public int EnergyMax
        {
            get { return this.energyMax; }
            private set { this.energyMax = value; }
        }

        public int RecoveryInterval
        {
            get { return this.recoveryInterval; }
            private set { this.recoveryInterval = value; }
        }

        public int RemainTime
        {
            get { return this.remainTime; }
            private set { this.remainTime = value; }
        }

        public int PartNum
        {
            get { return this.partNum; }
            private set { this.partNum = value; }
        }

        public int DeckInvMax
        {
            get { return this.deckInvMax; }
            private set { this.deckInvMax = value; }
        }
        
        public List<SupplyCardDeck> SupplyCardDecks
        {
            get { return this.supplyCardDecks; }
            private set { this.supplyCardDecks = value; }
        }

        public Dictionary<int, List<CardInventory>> Cards
        { // <cardId, cardInventories>
            get { return this.cards; }
            private set { this.cards = value; }
        }

        /// <summary>
        /// Returns every part id from the construction data, equipped or not;
        /// UpdateAvatarPartsInventores does not change it.
        /// </summary>
        public int[] EquipedPartsIds
        {
            get
            {
                return this.partIdSet;
            }
        }


        /// <summary>
        /// The chaosium counts are plain auto-properties, so setting them, here or in
        /// UpdateChaosium, raises no event.
        /// </summary>
        public int ChaosiumWhite { get; set; }
        public int ChaosiumGreen { get; set; }
        public int ChaosiumBlue { get; set; }
        public int ChaosiumRed { get; set; }
        public int ChaosiumYellow { get; set; }

        /// <summary>
        /// Each of these events fires only when it has a subscriber, because
        /// BaseModel.DispatchEvent checks for null first.
        /// </summary>
        public event EventHandler UpdateEnergyEvent;

        public event EventHandler UpdateEnergyMaxEvent;

        public event EventHandler UpdateGemEvent;

        public event EventHandler UpdateRedGemEvent;

        public event EventHandler UpdateSupplyCardDeckEvent;

        public event EventHandler DeleteSupplyCardDeckCompleteEvent;

        public event EventHandler UpdateNoticeEvent;

        public event EventHandler UpdateCharaLevelEvent;

        /// <summary>
        /// Appends a new CardInventory for one owned copy and creates the list on the first copy of
        /// a card id; a repeated inventory id is added again rather than merged.
        /// </summary>
        public void AddCard(int cardInventoryId, int cardId)
        {
            if (cards.ContainsKey(cardId))
            {
                cards[cardId].Add(new CardInventory(new CardInventoryParam(cardInventoryId, Card.ID(cardId))));
            }
            else
            {
                cards.Add(cardId, new List<CardInventory>() { new CardInventory(new CardInventoryParam(cardInventoryId, Card.ID(cardId))) });
            }
        }

        /// <summary>
        /// Returns the record for a character and adds a default one (level 1, point 0, story 0)
        /// when the id is unknown. Every read through this method therefore also puts the id into
        /// characterLevels and into GetUsedCharacterIDList.
        /// </summary>
        CharacterLevel GetCharacterLevel(int id)
        {
            if( !characterLevels.ContainsKey(id) )
            {
                characterLevels.Add(id, new CharacterLevel()); //ありえない
            }
            return characterLevels[id];
        }

        /// <summary>
        /// charaidとStoryNumから ムービーが見れるかどうかの判定を返す
        /// 式は ある条件(deliveredStory) >= 特定の数(num)
        /// </summary>
        /// <param name="charaId"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public bool IsEnableStory(int charaId, int num)
        {
            Debugger.LogGreen("StoryNum:", GetCharacterLevel(charaId).StoryNum, "Num", num);
            // An unknown id has a story count of 0, so any num of 1 or more returns false; with
            // StoryNum 3, a num of 3 returns true and a num of 4 returns false.
            return GetCharacterLevel(charaId).StoryNum >= num;
        }

        /// <summary>
        /// A storyNum of 0 means "keep the stored story count", while level and point are always
        /// overwritten; UpdateCharaLevelEvent is raised once.
        /// </summary>
        public void UpdateCharacterLevel(int id, int lv, int point, int storyNum = 0)
        {
            var cl = GetCharacterLevel(id);
            cl.CharaLv = lv;
            cl.CharaPoint = point;
            if( storyNum != 0 )
                cl.StoryNum = storyNum;
            DispatchEvent(UpdateCharaLevelEvent);
        }
        /// <summary>
        /// Unlike UpdateCharacterLevel, this stores a storyNum of 0 as given.
        /// </summary>
        public void UpdateCharacterStoryNum(int id, int storyNum)
        {
            var cl = GetCharacterLevel(id);
            cl.StoryNum = storyNum;

            DispatchEvent(UpdateCharaLevelEvent);
        }

        public int[] GetUsedCharacterIDList()
        {
            return characterLevels.Keys.ToArray();
        }

        public Dictionary<int,CharacterLevel> GetTop3Characters()
        {
            // The second OrderByDescending becomes the primary key, and because LINQ ordering is
            // stable, the point order survives within equal levels. Level 3 with 10 points, level
            // 3 with 50 points and level 5 with 0 points come out as the level 5 one, then 50,
            // then 10. With fewer than three characters, all of them are returned.
            return characterLevels.OrderByDescending((cl) => cl.Value.CharaPoint).OrderByDescending((cl) => cl.Value.CharaLv).Take(3).ToDictionary((cl) => cl.Key, (cl) => cl.Value);
        }

        /// <summary>
        /// Both getters go through GetCharacterLevel, so an unknown id reads as level 1 and point 0
        /// and is added to the map; CharacterLevel's getter clamps the level.
        /// </summary>
        public int GetCharacterLv(int id)
        {
            return GetCharacterLevel(id).CharaLv;
        }

        public int GetCharacterPoint(int id)
        {
            return GetCharacterLevel(id).CharaPoint;
        }
        
        /// <summary>
        /// The rank is stored in Level and the point in Exp; no event is raised.
        /// </summary>
        public void UpdateAvatarRank(int rank, int point)
        {
            this.Level = rank;
            this.Exp = point;
        }

        /// <summary>
        /// First clears the used flag on every currently equipped registry entry, then marks each
        /// given inventory id as equipped. The rebuilt list follows the order of invIds, not the
        /// type order that GetEquipedItems uses. Each id must already be in the registry, because
        /// an unknown id comes back as null.
        /// </summary>
        public void UpdateAvatarPartsInventores(int[] invIds)
        {
            foreach (var ap in AvatarPartInventory.GetEquipedItemInvs()) 
            {
                ap.Used = 0;
            }
            equipedPartsSet.Clear();
            for (int i = 0; i < invIds.Length; i++)
            {
                AvatarPartInventory ap = AvatarPartInventory.GetAvatarPartInventory(invIds[i]);
                ap.Used = 1;
                equipedPartsSet.Add(ap.AvatarPart);
            }
        }

        public List<AvatarPart> GetEquipedParts()
        {
            return equipedPartsSet;
        }
        /// <summary>
        /// Reads the registry's used flags each time instead of returning equipedPartsSet.
        /// </summary>
        public List<AvatarPartInventory> GetEquipedPartInvs()
        {
            return AvatarPartInventory.GetEquipedItemInvs();
        }

        /// <summary>
        /// Finds the deck by id and replaces its cards and flags; the deck must already exist,
        /// because Find returns null when no deck matches.
        /// </summary>
        public void UpdateSupplyCardDeck(int deckId, bool verified, int nextIdxTwo, int nextIdxThree, int[] cardsId)
        {
            SupplyCardDeck deck = SupplyCardDecks.Find(d => d.ID == deckId);
            deck.UpdateCards(verified, nextIdxTwo, nextIdxThree, cardsId);
            DispatchEvent(this.UpdateSupplyCardDeckEvent);
        }

        /// <summary>
        /// Renames the deck without raising UpdateSupplyCardDeckEvent.
        /// </summary>
        public void UpdateSupplyCardDeckName(int deckId, string deckName)
        {
            SupplyCardDeck deck = SupplyCardDecks.Find(d => d.ID == deckId);
            deck.UpdateName(deckName);
        }

        /// <summary>
        /// Removes every deck with that id, or none if the id is absent, and raises the delete
        /// event either way.
        /// </summary>
        public void DeleteSupplyCardDeckComplete(int deckId)
        {
            SupplyCardDecks.RemoveAll(d => d.ID == deckId);
            DispatchEvent(this.DeleteSupplyCardDeckCompleteEvent);
        }

        /// <summary>
        /// Only raises UpdateNoticeEvent; no state changes.
        /// </summary>
        public void UpdateNotice()
        {
            DispatchEvent(this.UpdateNoticeEvent);
        }

        /// <summary>
        /// cardsId must hold at least 24 ids, one per slot, and entries past the 24th are ignored;
        /// the new deck goes to the end of the list.
        /// </summary>
        public void AddSupplyCardDeck(int deckId, string deckName, bool verified, int nextIdxTwo, int nextIdxThree, int[] cardsId)
        {
            SupplyCardDeckParam scdParam = new SupplyCardDeckParam();
            scdParam.id = deckId;
            scdParam.name = deckName;
            scdParam.verified = verified;
            scdParam.id1 = cardsId[0];
            scdParam.id2 = cardsId[1];
            scdParam.id3 = cardsId[2];
            scdParam.id4 = cardsId[3];
            scdParam.id5 = cardsId[4];
            scdParam.id6 = cardsId[5];
            scdParam.id7 = cardsId[6];
            scdParam.id8 = cardsId[7];
            scdParam.id9 = cardsId[8];
            scdParam.id10 = cardsId[9];
            scdParam.id11 = cardsId[10];
            scdParam.id12 = cardsId[11];
            scdParam.id13 = cardsId[12];
            scdParam.id14 = cardsId[13];
            scdParam.id15 = cardsId[14];
            scdParam.id16 = cardsId[15];
            scdParam.id17 = cardsId[16];
            scdParam.id18 = cardsId[17];
            scdParam.id19 = cardsId[18];
            scdParam.id20 = cardsId[19];
            scdParam.id21 = cardsId[20];
            scdParam.id22 = cardsId[21];
            scdParam.id23 = cardsId[22];
            scdParam.id24 = cardsId[23];
            scdParam.nextIdxTwo = nextIdxTwo;
            scdParam.nextIdxThree = nextIdxThree;

            supplyCardDecks.Add(new SupplyCardDeck(scdParam));
            DispatchEvent(this.UpdateSupplyCardDeckEvent);
        }

        public void SetGems( int gem )
        {
            this.Gems = gem;
        }
        public void SetRedGems(int gem)
        {
            this.RGems = gem;
        }

        /// <summary>
        /// Max throws on an empty sequence, so the count check returns 0 when there are no decks;
        /// with two decks holding 2 and 3 copies of the card, the result is 3.
        /// </summary>
        public int GetCardsMaxNumInDecks(int cardId)
        {
            int maxNum = 0;

            if( supplyCardDecks.Count > 0 )
            {
                maxNum = supplyCardDecks.Max((d) => d.Cards.Count((c)=>c.Id == cardId));
            }

            return maxNum;
        }

        public void UpdateChaosium(int white, int green, int blue, int red, int yellow)
        {
            ChaosiumWhite = white;
            ChaosiumGreen = green;
            ChaosiumBlue = blue;
            ChaosiumRed = red;
            ChaosiumYellow = yellow;
        }

    }
}
