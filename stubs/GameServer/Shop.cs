// Part of the stand-in for the game's servers: the darkroom's shop. Gem items draw lot cards; items paid with
// real money are refused, as there is no billing here.
using System;
using System.Linq;

namespace Unlight.StandIn
{
    public sealed partial class LobbyServer
    {
        /// <summary>rm_item_type of an item bought with gems.</summary>
        const int GemItem = 2;

        void RegisterShop()
        {
            On("CsBuyRealMoneyItem", "i:rmItemId", BuyRealMoneyItem);
            On("CsCheckRealMoneyItem", "s:receipt", (c, a) =>
            {
                Log("real-money receipt refused: no billing");
                Send(c, Sc("ScErrorNo").Int(0));
            });
            On("CsCheckRealMoneyItemAny", "", (c, a) => Log("no real-money purchases to deliver"));
        }

        /// <summary>A gem item: the gems go, and its number of cards is drawn at random from the lot cards
        /// (the action cards, kind 1, of the master data); each card is sent, then the list of the lot.</summary>
        void BuyRealMoneyItem(Connection c, Args a)
        {
            var av = c.Account.Avatar;
            var item = Game.MasterData.ById("RealMoneyItemParamSet", a.Int("rmItemId"));
            if (item == null || item.Int("rm_item_type") != GemItem)
            {
                Log("item " + a.Int("rmItemId") + " refused: " + (item == null ? "unknown" : "paid with real money, no billing"));
                Send(c, Sc("ScErrorNo").Int(0));
                return;
            }
            int price = item.Int("price");
            if (av.Gems < price)
            {
                Log("not enough gems: " + av.Gems + " < " + price);
                Send(c, Sc("ScErrorNo").Int(ErrorNotEnough));
                return;
            }
            var lot = Game.MasterData.Records("CardParamSet").Where(r => r.Int("kind") == 1 && r.Int("charactor_id") != 0).Select(r => r.Int("id")).ToList();
            av.Gems -= price;
            var drawn = Enumerable.Range(0, item.Int("num")).Select(_ => lot[Random.Shared.Next(lot.Count)]).ToList();
            Send(c, Sc("ScUpdateGem").Int(av.Gems));
            foreach (int cardId in drawn)
            {
                var card = new CardItem { Id = Game.Accounts.NewId("card"), CardId = cardId };
                av.Cards.Add(card);
                Send(c, Sc("ScGetCard").Int(card.Id).Int(card.CardId));
            }
            Game.Accounts.Save();
            Send(c, Sc("ScGetLotCards").Ints(drawn));
        }
    }
}
