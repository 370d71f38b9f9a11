/*
 * Holds a static registry of card definitions keyed by id and converts each card's caption into
 * rich text with sprite tags. InitData registers a blank card under id 0, then UpdateParam creates
 * or overwrites each entry in place and runs ToRichCaption. ToRichCaption cuts the caption into
 * per-timing slots and passes them through ReplaceXPoint. ID returns a registered card or the
 * blank fallback, and GetOnCaption later joins the slots for display.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic; 

namespace Unlight.Models {
	[System.Serializable]
	public class Card {

		/// <summary>
		/// Sprite tags that ReplaceXPoint puts in place of the localized 攻撃 and 購買 labels and the
		/// 勝利点 text.
		/// </summary>
		private readonly string BP_STR = "<sprite index=33>";
		private readonly string GP_STR = "<sprite index=32>";
		private readonly string SP_STR = "<sprite index=31>";

		/// <summary>
		/// Shared by all Card instances; UpdateParam reuses an existing entry, so holders of a card
		/// see later updates.
		/// </summary>
		private static	Dictionary<int, Card> __cards = new Dictionary<int, Card>();
		private int id;
		private string name;
		private string abName;
		private int color;
		private int affiliation;
		private int colorCondition;
		private int price;
		private int hp;
		private int charactorID;
		private int kind;
		private int max;
		private int point;
		private int rarity;
		private int powerID;
		private string cardImage;
		private string caption;
		private bool tmp;
		private int dropType;
		private int bp;
		private int gp;
		private int speed;
		private int baseSize;
		private int rev;
		private bool craftable;
		private bool decomposable;

		private string captionCache;
		/// <summary>
		/// Twelve caption slots: 0 holds the leading label and value, 1 the remaining text, and 2
		/// to 7 text moved out by bracketed timing tags.
		/// </summary>
		private List<string> onCaptionList;

		/// <summary>
		/// Sets the placeholder image and caption used by the blank id 0 card, which skips
		/// ToRichCaption unless the data also holds id 0.
		/// </summary>
		public Card (int i) {
			name = string.Empty;
			abName = string.Empty;
			cardImage = "cc01_01_000.png";
			caption = "Blank";
			List<string> l = new List<string>();
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			l.Add(string.Empty);
			onCaptionList = l;
			id = i;
		}

		public int Id
		{
			get{ return id;}
		}
		public string Name {
			get {return name;}
			set {this.name = value;}
		}
		public string AbName {
			get {return abName;}
			set {this.abName = value;}
		}
		public int Color {
			get {return color;}
			set {this.color = value;}
		}
		public int Affiliation {
			get {return affiliation;}
			set {this.affiliation = value;}
		}
		public int ColorCondition {
			get {return colorCondition;}
			set {this.colorCondition = value;}
		}
		public int Price {
			get {return price;}
			set {this.price = value;}
		}
		public int HP {
			get {return hp;}
			set {this.hp = value;}
		}
		public int CharactorID {
			get {return charactorID;}
			set {this.charactorID = value;}
		}
		public int Kind {
			get {return kind;}
			set {this.kind = value;}
		}
		public int Max {
			get {return max;}
			set {this.max = value;}
		}
		public int Point {
			get {return point;}
			set {this.point = value;}
		}
		public int Rarity {
			get {return rarity;}
			set {this.rarity = value;}
		}
		public int PowerID {
			get {return powerID;}
			set {this.powerID = value;}
		}
		/// <summary>
		/// Looked up through Power.ID on every read rather than stored.
		/// </summary>
		public Power PowerData {
			get {
				return Power.ID (powerID);

			}
		}
		public string CardImage {
			get {return cardImage;}
			set {this.cardImage = value;}
		}
		public string Caption {
			get {return caption;}
			set {  this.caption = value; 
			}
		}
		public string CharacterName{
			get{
				return ULConstant.Instance.CharacterNameSet [CharactorID];
			}
		}
		public bool Tmp {
			get {return tmp;}
			set {this.tmp = value;}
		}
		public int DropType {
			get {return dropType;}
			set {this.dropType = value;}
		}
		public int BP {
			get {return this.bp;}
			set {this.bp = value;}
		}
		public int GP {
			get {return this.gp;}
			set{ this.gp = value;}
		}
		public int Speed {
			get { return speed; }
			set { speed = value;}
		}
		public int BaseSize {
			get { return this.baseSize;}
			set { this.baseSize = value;}
		}
		public int CardUniqueId
		{
			get; set;
		}
		public bool IsRare
		{
			get; set;
		}
		public bool Craftable
		{
			get { return this.craftable; }
		}
		public bool Decomposable
		{
			get { return this.decomposable; }
		}

		public int Rev
		{
			get { return 1;}
		}

		private void ToRichCaption() {
			// With L as a localized label, "L:XX,abc" gives group 2 "L:XX," and group 5 "abc". A
			// line without a leading label matches only the second alternative, so group 6 holds
			// all of it. Because . excludes newlines, only the first non-empty line is read.
			string r = "(((^" + I2.Loc.ScriptLocalization.Get("攻撃") + ":|^" + I2.Loc.ScriptLocalization.Get("購買") + ":)(\\d+|X+),?)(.+))" + "|" + "(.+)";
			Regex re = new Regex (r, RegexOptions.IgnoreCase | RegexOptions.Multiline);
			Match m = re.Match (caption);
			onCaptionList [0] = ReplaceXPoint (m.Groups [2].Value);
			onCaptionList [1] = ReplaceXPoint (m.Groups [5].Value);

			if (m.Groups[6].Value.Length > 0) {
				onCaptionList [1] = ReplaceXPoint (m.Groups [6].Value);
			}

			//重複する([戦闘時],[戦闘終了時],[撃破時],[獲得時],[購入成功時]...などがある
			//とりあえず戦闘と、他に分ける
			if (onCaptionList [1].Length > 0) {
				//重複したらどっちもいれて、片方を消すという感じで対応する
				if (onCaptionList [1].IndexOf ("[戦闘時]") > -1) {
					// Only the first tag found in this chain counts. Example: "abc[戦闘時]def" gives
					// idx 3, so slot 1 keeps "abc" and slot 2 gets "[戦闘時]def"; with idx 0 to 2 the
					// whole text stays in slot 2.
					onCaptionList [2] = onCaptionList [1];
					string tmpStr;
					int idx = onCaptionList [1].IndexOf ("[戦闘時]");
					if (idx > 2) {
						tmpStr = onCaptionList [1];
						onCaptionList [1] = tmpStr.Substring (0, idx);
						onCaptionList [2] = tmpStr.Substring (idx);
					} else {
						onCaptionList [1] = string.Empty;
					}
				} else if (onCaptionList [1].IndexOf ("[ターン開始時]") > -1) {
					// The other tags move the whole text to slots 3 to 7 and clear slot 1.
					onCaptionList [3] = onCaptionList [1];
					onCaptionList [1] = string.Empty;
				} else if (onCaptionList [1].IndexOf ("[戦闘終了時]") > -1) {
					onCaptionList [4] = onCaptionList [1];
					onCaptionList [1] = string.Empty;
				} else if (onCaptionList [1].IndexOf ("[撃破時]") > -1) {
					onCaptionList [5] = onCaptionList [1];
					onCaptionList [1] = string.Empty;
				} else if (onCaptionList [1].IndexOf ("[獲得時]") > -1) {
					onCaptionList [6] = onCaptionList [1];
					onCaptionList [1] = string.Empty;
				} else if (onCaptionList [1].IndexOf ("[購入成功時]") > -1) {
					onCaptionList [7] = onCaptionList [1];
					onCaptionList [1] = string.Empty;
				}
			}

			caption = ReplaceXPoint( caption);
		}

		/// <summary>
		/// Longer X runs go first, so "XXX" becomes one coloured sprite, sprite 28 and the digit 3,
		/// not three separate sprites. Any uppercase X in the text is converted, and runs over nine
		/// are split from the left. __COLOR__ is filled last with # plus the card color hex and FF.
		/// </summary>
		private string ReplaceXPoint( string x ){
			string hex = "#" + ULConstant.Instance.GetColorHex( color ) + "FF";
			string replaced = x.Replace("XXXXXXXXX","<sprite index=1 color=__COLOR__><sprite index=28>9");
			replaced = replaced.Replace("XXXXXXXX","<sprite index=1 color=__COLOR__><sprite index=28>8");
			replaced = replaced.Replace("XXXXXXX","<sprite index=1 color=__COLOR__><sprite index=28>7");
			replaced = replaced.Replace("XXXXXX","<sprite index=1 color=__COLOR__><sprite index=28>6");
			replaced = replaced.Replace("XXXXX","<sprite index=1 color=__COLOR__><sprite index=28>5");
			replaced = replaced.Replace("XXXX","<sprite index=1 color=__COLOR__><sprite index=28>4");
			replaced = replaced.Replace("XXX","<sprite index=1 color=__COLOR__><sprite index=28>3");
			replaced = replaced.Replace("XX","<sprite index=1 color=__COLOR__><sprite index=28>2");
			replaced = replaced.Replace("X","<sprite index=1 color=__COLOR__>");
			replaced = replaced.Replace("__COLOR__",hex);
			replaced = replaced.Replace( I2.Loc.ScriptLocalization.Get("攻撃") + ":"  , BP_STR+":");
			replaced = replaced.Replace( I2.Loc.ScriptLocalization.Get("購買") + ":"  , GP_STR+":");
			replaced = replaced.Replace( I2.Loc.ScriptLocalization.Get("勝利点") , SP_STR );
			return replaced; 
		}

		/// <summary>
		/// Joins all twelve slots with commas. Each ,, pass roughly halves a comma run, so eleven
		/// commas from empty slots become 6, then 3, then 2.
		/// </summary>
		public int GetOnCaptionLength( int timing = 1 ){
			List<string> list = new List<string>( onCaptionList );
			string orgCaption = string.Join(",", list.ToArray()).Replace(",,",",").Replace(",,",",").Replace(",,",",");
			orgCaption = orgCaption.Replace("<sprite index=1 #" + ULConstant.Instance.GetColorHex( color ) + "FF" ,"X");
			orgCaption = orgCaption.Replace("<sprite index=28>","x");
			return orgCaption.Length;
		}

		/// <summary>
		/// timing must be 0 to 11 or indexing throws. It highlights that slot on a copy of the
		/// list, wrapping it even when empty, then strips leading and trailing commas from the
		/// joined text.
		/// </summary>
		public string GetOnCaption( int timing = 1 ) {
			List<string> list = new List<string>(onCaptionList);

			list[timing] = Regex.Replace(list[timing], @",+$", string.Empty);
			list[timing] = "<color=yellow><u>" + list[timing] + "</u></color>";

			string orgCaption = string.Join(",", list.ToArray()).Replace(",,",",").Replace(",,",",").Replace(",,",",");
			orgCaption = Regex.Replace(orgCaption, @"^,", string.Empty);
			orgCaption = Regex.Replace(orgCaption, @",+$", string.Empty);

			return orgCaption;
		}

		/// <summary>
		/// Returns null only when neither id nor the blank id 0 is registered, as before InitData
		/// runs.
		/// </summary>
		public static Card ID( int id ) {
			if (__cards.ContainsKey (id)) {
				return __cards [id];
			} else if( __cards.ContainsKey(0) ){
				return __cards [0];
			}
			return null;
		}

		/// <summary>
		/// Replacing entry 0 first gives ID its fallback; other entries from earlier calls are
		/// kept.
		/// </summary>
		public static void InitData( CardParam[] data ) {
			
			//初期化前にBlank用Cardを確保
			__cards[0] = new Card(0);

			foreach( CardParam elem in data ) {
				UpdateParam( elem );
			}
		}

		/// <summary>
		/// ToRichCaption runs last because it reads the caption and color assigned above.
		/// </summary>
		public static void UpdateParam( CardParam param ) {

			Debugger.LogBlue( new object[] { param.id, param.name, param.power_id, param.card_image, param.card_uid, param.is_rare } );

			if (!__cards.ContainsKey (param.id)) {
				__cards [param.id] = new Card (param.id);
			}
			__cards[param.id].name = param.name;
			__cards[param.id].abName = param.abName;
			__cards[param.id].color = param.color;
			__cards[param.id].affiliation = param.affiliation;
			__cards[param.id].colorCondition = param.color_condition;
			__cards[param.id].price = param.price;
			__cards[param.id].hp = param.hp;
			__cards[param.id].charactorID = param.charactor_id;
			__cards[param.id].kind = param.kind;
			__cards[param.id].max = param.max;
			__cards[param.id].point = param.point;
			__cards[param.id].rarity = param.rarity;
			__cards[param.id].powerID = param.power_id;    
			__cards[param.id].cardImage = param.card_image;
			__cards[param.id].caption = param.caption;
			__cards[param.id].tmp = param.tmp;
			__cards[param.id].dropType = param.drop_type;
			__cards[param.id].bp = param.bp;
			__cards[param.id].gp = param.gp; 
			__cards[param.id].rev = param.rev;
			__cards[param.id].speed = param.speed;
			__cards[param.id].baseSize = param.base_size;
			__cards [param.id].CardUniqueId = param.card_uid;
			__cards [param.id].IsRare = param.is_rare;
			__cards [param.id].craftable = param.craftable;
			__cards [param.id].decomposable = param.decomposable;
			__cards [param.id].ToRichCaption ();
		}

		/// <summary>
		/// Keys of cards whose craftable flag is set, in dictionary order; the blank card's flag
		/// starts false.
		/// </summary>
		public static List<int> GetCraftableCardsId()
		{
			return __cards.Where((c) => c.Value.craftable).Select((c) => c.Key).ToList();
		}
	}
		
}
