/*
 * Displays one shop entry, either paid with real money (type 1) or with gems (type 2), and starts
 * the matching purchase on click. SetItemData fills the name, price, count and background from the
 * item model, or hides the entry when the item Id is 0. The real-money price comes from the ULIAP
 * store as a localized string, and the gem price comes from the model.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ItemModel = Unlight.Models.RealMoneyItem;
using System.Text.RegularExpressions;

public class RealMoneyItem : MonoBehaviour {

    public TextMeshProUGUI Name;
    public Text Price;
    public TextMeshProUGUI Description;
    public Text Num;
    private int rmItemType;

    public Image Bg;

    public Button Button;

    public Image GemIcon;

    /// <summary>
    /// アイテムId
    /// </summary>
    /// <value>The identifier.</value>
    public int Id {
        set;get;
    }

    /// <summary>
    /// アイテムタイプ
    /// </summary>
    /// <value>The rm item type.</value>
    public int RmItemType {
        // Type 2 shows the gem icon; every other value hides it.
        set {
            rmItemType = value;

            if (rmItemType == 2) {//ジェム購入
                GemIcon.gameObject.SetActive(true);
            }
            else {
                GemIcon.gameObject.SetActive(false);
            }
        }
        get {
            return rmItemType;
        }
    }

    /// <summary>
    /// ItemのModel
    /// </summary>
    /// <value>The item.</value>
    public ItemModel Item { set;get;}

    public void SetItemBg(int rmItemType ) {

        // Types other than 1 and 2 keep the sprite they already had.
        if (rmItemType == 1) {//現金購入タイプ
            Bg.sprite = SpriteManager.Instance.GetSprite ("UI_darkroom_win0");
        }
        else if (rmItemType == 2) {//ジェム購入タイプ
            Bg.sprite = SpriteManager.Instance.GetSprite ("UI_darkroom_win1");
        }
    }

    public void SetItemData(ItemModel item, ULIAP ULIAP) {

        // An Id of 0 marks an empty slot and hides the whole entry.
        if (item.Id != 0) {

            gameObject.SetActive (true);

            Debugger.LogRed (item.Name);

            var aName   = string.Empty;
            var aPrice  = 0M;
            var cashStr = "0";

            if (item.RmItemType == 1) {//現金購入
                aName   = item.Name;

                //ストアからデータ
                aName = item.Name;
                // If the store failed or returned "0", the text becomes "Not Available".
                if (!ULIAP.Failed) {
                    cashStr = ULIAP.GetLocalizedPriceStr (item.Id);
                }

                if (cashStr == "0") {
                    cashStr = "Not Available";
                }
            }
            else {//ジェム購入
                aName   = item.Name;
                aPrice  = item.Price;
                // Gem prices get a leading full-width space before the number.
                cashStr = "　" + aPrice.ToString();
            }

            Id = item.Id;
            Name.text = aName == string.Empty ? item.Name : aName;
            Price.text = cashStr;
            RmItemType = item.RmItemType;
            SetItemBg(item.RmItemType);
            Item = item;

            var num = "1";

            // Count is the first run of digits in the name, e.g. "Gem 500" gives "500", and
            // defaults to "1" when there are none.
            Regex n_pattern = new Regex(@"\d+");
            Match n_match = n_pattern.Match(item.Name);
            if (n_match.Success) {
                num = n_match.Value;
            }

            Num.text = num;

            SetInteractable(true);
        }
        else {
            gameObject.SetActive (false);
        }
    }

    public void SetInteractable(bool i) {

        if (i) {
            Button.interactable = true;
        }
        else {
            Button.interactable = false;
        }
    }

    /// <summary>
    /// アイテム購入ボタンを押した時の挙動
    /// </summary>
    public void ItemButtonClick() {

        Sound.PlaySe(Sound.SE.Button1);

        // Input is blocked before the purchase starts.
        DarkroomController.Instance.OnDontTouch(true);

        if (RmItemType == 1) {//現金購入
            DarkroomController.Instance.ULIAP.Purchase(Id);
        }
        else {//ジェム購入
            // Any type other than 1 goes through the lobby's gem purchase.
            LobbyController.Instance.BuyRealMoneyItem(Id);
        }
    }
}
