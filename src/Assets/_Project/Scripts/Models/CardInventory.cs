using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Unlight.Models
{
    public class CardInventory
    {
        /// <summary>
        /// Keyed by inventory id. The constructor registers each new instance, replacing any entry
        /// with the same id.
        /// </summary>
        public static Dictionary<int, CardInventory> __cardInventories = new Dictionary<int, CardInventory>();

        private int inventoryID;
        private Card card;

        public CardInventory(CardInventoryParam param)
        {
            inventoryID = param.InventoryID;
            card = param.Card;
            __cardInventories[param.InventoryID] = this;
        }

        public int InventoryID
        {
            get { return inventoryID; }
            set { inventoryID = value; }
        }

        public Card Card
        {
            get { return card; }
            set { card = value; }
        }

        public static Dictionary<int, CardInventory> GetCardInventories()
        {
            return __cardInventories;
        }

        public static CardInventory GetCardInventory(int inv_id)
        {
            // Throws KeyNotFoundException for an unknown id.
            return __cardInventories[inv_id];
        }

        public static void AddCardInventory(CardInventoryParam param)
        {
            // The new instance is kept only through the registration done in its constructor.
            new CardInventory(param);
        }

        public static void DeleteCardInventory(int invId)
        {
            __cardInventories.Remove(invId);
        }

        /// <summary>
        /// Groups owned copies by card id in inventory id order, so each group's first copy has the
        /// lowest inventory id. Craftable cards with no copy get an empty group. With deckIndex -1
        /// the deck is empty, with id -1, the name "New Deck" and all segment indexes 0.
        /// </summary>
        public static DeckCardsInfo GetInventoryDic(int deckIndex)
        {
            int deckid = -1;
            string deckName = "New Deck";

            List<CardInventory> myDeck2 = new List<CardInventory>();

            List<KeyValuePair<int, List<CardInventory>>> myCards2 = new List<KeyValuePair<int, List<CardInventory>>>();

            foreach (KeyValuePair<int, CardInventory> kv in __cardInventories.OrderBy(ci => ci.Value.InventoryID))
            {
                // Find returns a default pair for a missing key, and its Value is null.
                List<CardInventory> list = myCards2.Find(kvp => kvp.Key == kv.Value.Card.Id).Value;

                if (list != null)
                {
                    list.Add(GetCardInventory(kv.Key));
                }
                else
                {
                    myCards2.Add(new KeyValuePair<int, List<CardInventory>>(kv.Value.Card.Id, new List<CardInventory> { GetCardInventory(kv.Key) }));
                }
            }

            List<int> craftableCardsId2 = Card.GetCraftableCardsId();
            foreach (int id2 in craftableCardsId2)
            {
                List<CardInventory> list = myCards2.Find(kv => kv.Key == id2).Value;
                if (list == null)
                {
                    myCards2.Add(new KeyValuePair<int, List<CardInventory>>(id2, new List<CardInventory>()));
                }
            }

            // 接続デッキの設定
            int[] segmentIdx = new int[4];
            if (deckIndex > -1)
            {
                SupplyCardDeck supplyDeck = Player.Instance.Avatar.SupplyCardDecks[deckIndex];
                deckid = supplyDeck.ID;
                deckName = supplyDeck.Name;

                foreach (Card card in supplyDeck.Cards)
                {
                    // Card id 0 ends the filled part of the deck; later cards are ignored.
                    if (card.Id == 0) { break; }
                    List<CardInventory> list = myCards2.Find(kv => kv.Key == card.Id).Value;

                    // Each deck card takes one copy out of its group, so Cards afterwards lists
                    // only copies not in the deck. Deck cards with no copy left are skipped.
                    if (list != null && list.Count > 0)
                    {
                        CardInventory cInv = list[0];
                        list.RemoveAt(0);
                        myDeck2.Add(cInv);
                    }

                }
                segmentIdx[1] = supplyDeck.nextIdxTwo;
                segmentIdx[2] = supplyDeck.nextIdxThree;
                // Index 0 stays 0. Index 3 counts copies actually placed, which can be fewer than
                // the deck's cards.
                segmentIdx[3] = myDeck2.Count;
            }

            return new DeckCardsInfo(deckid, deckName, segmentIdx, myDeck2, myCards2);
        }

        public static int[] GetAllCardsIds()
        {
            List<int> _cardIds = new List<int>();
            foreach (KeyValuePair<int, CardInventory> kv in __cardInventories)
            {
                _cardIds.Add(kv.Value.Card.Id);
            }

            // Order of the returned ids is not defined.
            return _cardIds.Distinct().ToArray();
        }

        public static int GetCardCount(int cardId)
        {
            return __cardInventories.Count(ci => ci.Value.Card.Id == cardId);
        }
    }

    public class CardInventoryParam
    {
        public int InventoryID;
        public Card Card;

        public CardInventoryParam(int id, Card c)
        {
            this.InventoryID = id;
            this.Card = c;
        }
    }

    public class DeckCardsInfo
    {
        public int DeckId;
        public string Name;
        public int[] SegmentIdx = new int[4];
        public List<CardInventory> Deck = new List<CardInventory>();
        public List<KeyValuePair<int, List<CardInventory>>> Cards = new List<KeyValuePair<int, List<CardInventory>>>();

        public DeckCardsInfo(int id, string name, int[] segmentIdx, List<CardInventory> deck, List<KeyValuePair<int, List<CardInventory>>> cards)
        {
            DeckId = id;
            Name = name;
            Deck = deck;
            Cards = cards;
            SegmentIdx = segmentIdx;
        }
    }
}
