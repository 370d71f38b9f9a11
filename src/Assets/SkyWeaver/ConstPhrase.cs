//---------------------------------------------------------
// 定数文字列テーブル
//---------------------------------------------------------

using System.Collections.Generic;

/// <summary>
/// Holds localized UI text. Properties fetch their text on every access, so they follow the current
/// language at once. Plain fields stay null until InitializeLocalization runs, and they keep the
/// text fetched in that call until it runs again.
/// </summary>
static class ConstPhrase {
/// <summary>
/// Looked up on each read, so this value is never cached and needs no initialization call.
/// </summary>
public static string CloseButton { get { return I2.Loc.ScriptLocalization.Get("閉じる"); }}
public static string OKButton { get { return I2.Loc.ScriptLocalization.Get("決定"); }}

/// <summary>
/// Maps a power ID to its selection prompt and is read by GetSelectPhrase. It stays null until
/// InitializeLocalization assigns it.
/// </summary>
public static Dictionary<int, string> SelectPhrases;
/// <summary>
/// Maps integer keys 0 to 5 to localized names. It stays null until InitializeLocalization assigns
/// it.
/// </summary>
public static Dictionary<int, string> ColorPhrases;

//カード選択テキスト
public static string CardSelectTitle;

//ダイス色選択テキスト
public static string DiceColorSelectTitle;

//捨て札選択テキスト
public static string ChoicesSelectTitle;
/// <summary>
/// Like CloseButton, these two choice labels are looked up again on every read.
/// </summary>
public static string ChoicesYes { get { return I2.Loc.ScriptLocalization.Get("Yes"); }}
public static string ChoicesNo { get { return I2.Loc.ScriptLocalization.Get("No"); }}
//選択枚数
public static string SelectedCount;

//カードチェックシーン
public static string CardWatchTitle;

//所持数カウントテキスト
public static string NumOwned;
//デッキ最大数カウントテキスト
public static string MaxOfTheCardInDeck;

//デッキ削除確認メッセージ
public static string DeleteDeckAskMessage;
//削除完了メッセージ
public static string DeleteCompleted;
//保存完了メッセージ
public static string SaveCompleted;
//デッキ保存確認メッセージ
public static string DeckSaveAskMessage;

//カードチェックシーンタイトル
public static string HandCardWatchTitle;
//カードチェックシーンキャプション
public static string HandCardWatchCaption;
/// <summary>
/// Each watch view has a title and caption pair, set together in InitializeLocalization.
/// </summary>
public static string BurryCardWatchTitle;
public static string BurryCardWatchCaption;
public static string UsedCardWatchTitle;
public static string UsedCardWatchCaption;

//通信切断メッセージ
public static string NetworkDisconnect;
//通信接続不可メッセージ
public static string NetworkNonConnect;

//カード合成メッセージ
public static string CompositionTitle;
/// <summary>
/// The confirmation body for composition. Its text contains a newline, so it spans two lines when
/// shown.
/// </summary>
public static string CompositionAsk;
//カード分解メッセージ
public static string DecompositionTitle;
/// <summary>
/// The confirmation body for decomposition, in the same two-line form as CompositionAsk.
/// </summary>
public static string DecompositionAsk;
//デッキ中のカードは分解できない
public static string DecompositionDisabledUsing;
//報酬カードは分解できない
public static string DecompositionDisabledPrize;
//余剰カードを分解して、希望等を全て手に入れますか？
public static string SurplusDecompositionAlertTitle;
/// <summary>
/// The message for the case where there are no surplus cards, paired with
/// SurplusDecompositionAlertTitle.
/// </summary>
public static string SurplusDecompositionNothingCards;

/// <summary>
/// The sign is looked up through localization, so the symbol can differ by language.
/// </summary>
public static string CurrencySign;

//メンテナンス情報
public static string MaintenanceInfo;

/// <summary>
/// Assigned with the other messages in InitializeLocalization and null before then.
/// </summary>
public static string AvatarPartSaveAskMessage;

// 初期デッキ名
public static string[] DefaultDeckName;

/// <summary>
/// ローカライゼーションの初期化
/// </summary>
public static void InitializeLocalization () {
	// The three deck names are in the same order as DeckSelectTitle and DeckSelectInfo in
	// TutorialPhraseManager (attack, purchase, balance), so one index can address all three
	// arrays.
	DefaultDeckName = new[] {
		I2.Loc.ScriptLocalization.Get("攻撃型デッキ"),
		I2.Loc.ScriptLocalization.Get("購買型デッキ"),
		I2.Loc.ScriptLocalization.Get("バランス型デッキ")
	};
	
	// Several IDs map to the same prompt text, and each one needs its own entry. Keys must be
	// unique: a repeated key makes the collection initializer throw ArgumentException, and
	// InitializeLocalization then fails partway. The 100001 and later entries form a second key
	// range that repeats prompts from the lower range.
	SelectPhrases = new Dictionary<int, string>()
	{
		{5, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい") },
		{7, I2.Loc.ScriptLocalization.Get("捨て札にするカードを選んで下さい") },
		{9, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{14, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{23, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{32, I2.Loc.ScriptLocalization.Get("追加するダイスの色を選んで下さい") },
		{33, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{35, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{41, I2.Loc.ScriptLocalization.Get("山札を全て捨て札にしますか？") },
		{43, I2.Loc.ScriptLocalization.Get("コピーするカードを選んで下さい") },
		{49, I2.Loc.ScriptLocalization.Get("獲得するカードを選んで下さい") },
		{50, I2.Loc.ScriptLocalization.Get("山札を半分捨て札にしますか？") },
		{54, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{61, I2.Loc.ScriptLocalization.Get("捨て札にするカードを選んで下さい") },
		{64, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{65, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい") },
		{76, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{77, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい") },
		{80, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい") },
		{81, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい") },
		{110, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい(必須__NUM__枚)") },

		{100001, I2.Loc.ScriptLocalization.Get("捨て札にするカードを選んで下さい") },
		{100002, I2.Loc.ScriptLocalization.Get("破棄するカードを選んで下さい") },
		{100003, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい") },
		{100004, I2.Loc.ScriptLocalization.Get("追加するダイスの色を選んで下さい") },
		{100005, I2.Loc.ScriptLocalization.Get("コピーするカードを選んで下さい") },
		{100006, I2.Loc.ScriptLocalization.Get("山札を全て捨て札にしますか？") },
		{100007, I2.Loc.ScriptLocalization.Get("山札を半分捨て札にしますか？") },
		{100008, I2.Loc.ScriptLocalization.Get("保持するカードを選んで下さい(必須__NUM__枚)") },
		{100009, I2.Loc.ScriptLocalization.Get("山札から引いてくるカードを選んでください") }
	};
	// The keys are the consecutive integers 0 to 5, so a key outside this range has no entry, and
	// the indexer throws KeyNotFoundException for it.
	ColorPhrases =  new Dictionary<int, string>()
	{
		{0, I2.Loc.ScriptLocalization.Get("無") },
		{1, I2.Loc.ScriptLocalization.Get("支配") },
		{2, I2.Loc.ScriptLocalization.Get("隷属") },
		{3, I2.Loc.ScriptLocalization.Get("知識") },
		{4, I2.Loc.ScriptLocalization.Get("憤怒") },
		{5, I2.Loc.ScriptLocalization.Get("混沌") }
	};
	// From here on, each field is filled in turn. Every one is a single lookup, and none depends
	// on another.
	CardSelectTitle = I2.Loc.ScriptLocalization.Get("カードの選択");
	DiceColorSelectTitle = I2.Loc.ScriptLocalization.Get("ダイス色の選択");
	ChoicesSelectTitle = I2.Loc.ScriptLocalization.Get("捨て札の選択");
	// The result is used as a string.Format pattern with two slots. For example,
	// string.Format(SelectedCount, 2, 5) gives "2/5" if the lookup returns the key text unchanged.
	SelectedCount = I2.Loc.ScriptLocalization.Get("{0}/{1}");
	
	CardWatchTitle = I2.Loc.ScriptLocalization.Get("カードの確認");
	NumOwned = I2.Loc.ScriptLocalization.Get("所持数");
	MaxOfTheCardInDeck = I2.Loc.ScriptLocalization.Get("デッキ上限数");
	DeleteDeckAskMessage = I2.Loc.ScriptLocalization.Get("このデッキを削除しますか？");
	DeleteCompleted = I2.Loc.ScriptLocalization.Get("削除しました");
	SaveCompleted = I2.Loc.ScriptLocalization.Get("保存しました");
	DeckSaveAskMessage = I2.Loc.ScriptLocalization.Get("デッキの内容が変更されています。編集されたデッキを保存しますか？");

	// The text begins with the particle の, so it reads as a suffix that follows some preceding
	// text, not as a standalone title.
	HandCardWatchTitle = I2.Loc.ScriptLocalization.Get("のデッキの確認");
	HandCardWatchCaption = I2.Loc.ScriptLocalization.Get("デッキ内のカードです");
	BurryCardWatchTitle = I2.Loc.ScriptLocalization.Get("墓場の確認");
	BurryCardWatchCaption = I2.Loc.ScriptLocalization.Get("破棄されたカードです");
	UsedCardWatchTitle = I2.Loc.ScriptLocalization.Get("捨て札の確認");
	UsedCardWatchCaption = I2.Loc.ScriptLocalization.Get("使用済みカードです");
	
	NetworkDisconnect = I2.Loc.ScriptLocalization.Get("サーバーとの通信が切断されました");
	NetworkNonConnect = I2.Loc.ScriptLocalization.Get("通信ができません");
	
	CompositionTitle = I2.Loc.ScriptLocalization.Get("カードの合成");
	// The embedded \n makes the confirmation show on two lines.
	CompositionAsk = I2.Loc.ScriptLocalization.Get("混沌晶を消費してカードを合成します。\nよろしいですか？");
	DecompositionTitle = I2.Loc.ScriptLocalization.Get("カードの分解");
	DecompositionAsk = I2.Loc.ScriptLocalization.Get("カードを分解して混沌晶を生成します。\nよろしいですか？");
	
	SurplusDecompositionAlertTitle = I2.Loc.ScriptLocalization.Get("余剰カード分解");
	SurplusDecompositionNothingCards = I2.Loc.ScriptLocalization.Get("余剰カードを所持していません");
	
	// The sign is fetched with the other fields, so it changes with the language only when
	// InitializeLocalization is called again.
	CurrencySign = I2.Loc.ScriptLocalization.Get("￥");

	// This is a format pattern with one slot, {0}, for the end time. The caller must pass it
	// through string.Format to fill the slot.
	MaintenanceInfo = I2.Loc.ScriptLocalization.Get("現在メンテナンス中\n終了予定時刻 {0}");

	AvatarPartSaveAskMessage = I2.Loc.ScriptLocalization.Get("アバターが変更されています。\n変更を保存しますか？");
	// These two notices are assigned here, though their fields are declared next to the
	// decomposition title.
	DecompositionDisabledUsing = I2.Loc.ScriptLocalization.Get("※デッキ中に含まれているため分解できません");
	DecompositionDisabledPrize = I2.Loc.ScriptLocalization.Get("※分解出来ないカードです");

	// TipsTitle and Tips are filled with seven entries each, in matching order. Title i goes with
	// body i, so an entry added or removed in one array must be mirrored in the other.
	TipsTitle = new[] {
		I2.Loc.ScriptLocalization.Get("TIPS:HPについて"),
		I2.Loc.ScriptLocalization.Get("TIPS:キャラクターの色について"),
		I2.Loc.ScriptLocalization.Get("TIPS:ダイスについて"),
		I2.Loc.ScriptLocalization.Get("TIPS:モンスターの能力について"),
		I2.Loc.ScriptLocalization.Get("TIPS:デッキ構築について"),
		I2.Loc.ScriptLocalization.Get("TIPS:攻撃、購買の解決順について"),
		I2.Loc.ScriptLocalization.Get("TIPS:同数値の解決について"),
	};
	// The bodies are in the same order as TipsTitle. Some contain \n for line breaks and <sprite
	// index=...> tags inside the text.
	Tips = new[] {
		I2.Loc.ScriptLocalization.Get("モンスターに攻撃した際、プレイヤーはモンスターの攻撃力分ダメージを受ける。\nHPが0になった時点で敗北となる。"),
		I2.Loc.ScriptLocalization.Get("各キャラクターは赤、白、青、緑、黄と色が別れており、赤は攻撃力特化、青は購買力特化など、それぞれの色ごとに特色がある。"),
		I2.Loc.ScriptLocalization.Get("毎ターン振られるダイスの色は各キャラクターに対応する色5色と、ワイルドの計6種存在する。ワイルドダイスは全ての色に対応する。"),
		I2.Loc.ScriptLocalization.Get("モンスターの能力は、モンスターカードの左側に表示されている\nダイスが振られた時に発動する。\n効果が発動している時は、モンスターにオーラのようなエフェクトが表示される。"),
		I2.Loc.ScriptLocalization.Get("デッキは三人のキャラクターそれぞれにアクション及びアーティファクトカードを積んで構築する。カード群は各キャラクターに組み入れた順に、ゲーム中のサプライに現れる。"),
		I2.Loc.ScriptLocalization.Get("解決フェイズ時、攻撃と購買の解決はシェードポイントの少ないプレイヤーから順に行われる。"),
		I2.Loc.ScriptLocalization.Get("討伐及び購買成功時に、与えたダメージや支払った購買コストが同数のプレイヤーがいた場合はシェードポイントの少ないプレイヤーが、討伐及び購買の成功者となる。"),
	};
}

/// <summary>
/// Returns the prompt for powerID, formatted with args. SelectPhrases must be set first: before
/// InitializeLocalization runs it is null, and the ContainsKey call throws.
/// </summary>
public static string GetSelectPhrase(int powerID, params int[] args){
	// An unknown ID gives back a fixed placeholder text rather than throwing, so callers always
	// receive a string.
	if(!SelectPhrases.ContainsKey(powerID)){
		return "＊＊＊たいおうしたテキストがない＊＊＊";
	}
	Debugger.LogRed("args", args, "powerID", powerID, SelectPhrases[powerID]);
	// Some entries contain no {n} slots, and for those string.Format returns the text unchanged
	// whatever args holds.
	return (string.Format(SelectPhrases[powerID], args));
}

//チュートリアル専用
public static string[] TutorialCharaNames = { "YOU", "OTHER" };
/// <summary>
/// Holds the tutorial dialogue as ordered phrase lists keyed by Timing. The constructor builds the
/// whole script. SetTiming then picks a list, and each GetNextTutorialPhrase call returns that
/// list's next phrase, or null once it is used up.
/// </summary>
public class TutorialPhraseManager {
	/// <summary>
	/// Timings are only keys. Many of them, such as Timing1_10, Timing2_8 and Timing4_3, get no
	/// phrases in the constructor, so their first GetNextTutorialPhrase call returns null.
	/// </summary>
	public enum Timing{
		Non,
		Timing1_1,
		Timing1_2,
		Timing1_2_,
		Timing1_2__,
		Timing1_3,
		Timing1_4,
		Timing1_5,
		Timing1_6,
		Timing1_7,
		Timing1_8,
		Timing1_9,
		Timing1_10,
		Timing2_1,
		Timing2_2,
		Timing2_3,
		Timing2_4,
		Timing2_5,
		Timing2_6,
		Timing2_7,
		Timing2_7_,
		Timing2_8,
		Timing2_9,
		Timing2_10,
		Timing3_1,
		Timing3_2,
		Timing3_2_,
		Timing3_3,
		Timing3_4,
		Timing3_5,
		Timing3_6,
		Timing3_7,
		Timing3_8,
		Timing3_9,
		Timing3_10,
		Timing4_1,
		Timing4_2,
		Timing4_3,
		Timing4_4,
		Timing4_5,
		Timing4_6,
		Timing4_7,
		Timing4_8,
		Timing4_9,
		Timing4_10,
		Timing5_1,
		Timing5_2,
		Timing5_3,
		Timing5_4,
		Timing5_5,
		Timing5_6,
		Timing5_6_,
		Timing5_6__,
		Timing5_7,
		Timing5_8,
		Timing5_9,
		Timing5_10,
		/// <summary>
		/// Count is the last member, so its integer value equals the number of members before it,
		/// starting with Non at 0.
		/// </summary>
		Count,
	}
	/// <summary>
	/// Pairs a message with an integer index. Every phrase added in the constructor uses 0 or 1,
	/// matching the two entries of TutorialCharaNames.
	/// </summary>
	public class TutorialPhrase{
		public int Idx;
		public string Msg;
		public TutorialPhrase(int i, string s){
			Idx = i;
			Msg = s;
		}
	}

	/// <summary>
	/// This dictionary is per instance, so each manager builds and walks its own copy of the
	/// script.
	/// </summary>
	Dictionary<Timing, List<TutorialPhrase>> tutorialPhraseSets = new Dictionary<Timing, List<TutorialPhrase>>();
	/// <summary>
	/// The position in the current timing's list. Only SetTiming resets it.
	/// </summary>
	int counter;
	/// <summary>
	/// It starts at Non, the enum default. Non has no phrases, so GetNextTutorialPhrase returns
	/// null until SetTiming picks another timing.
	/// </summary>
	Timing timing;

	public static string[] DeckSelectTitle;
	public static string[] DeckSelectInfo;

	/// <summary>
	/// Assigning the static DeckSelectTitle and DeckSelectInfo here means each new instance
	/// overwrites them for every user. They stay null until the first instance is built.
	/// </summary>
	public TutorialPhraseManager(){
		DeckSelectTitle = new[] {
			I2.Loc.ScriptLocalization.Get("攻撃タイプ"),
			I2.Loc.ScriptLocalization.Get("購買タイプ"),
			I2.Loc.ScriptLocalization.Get("バランスタイプ"),
		};
		DeckSelectInfo = new[] {
			I2.Loc.ScriptLocalization.Get("攻撃力を上げやすいデッキです。こちらを初期デッキとして選択しますか？"),
			I2.Loc.ScriptLocalization.Get("購買力を上げやすいデッキです。こちらを初期デッキとして選択しますか？"),
			I2.Loc.ScriptLocalization.Get("攻撃と購買のバランスがとれたデッキです。こちらを初期デッキとして選択しますか？"),
		};
		// Phrases for one timing play back in the order they are added here. Calls with index 1
		// fall between index 0 calls and are not grouped apart. For example, Timing1_1 gets five
		// entries: four with index 0, then one with index 1.
		SetTutorialPhrase(Timing.Timing1_1, 0, I2.Loc.ScriptLocalization.Get("ようこそ\n「アンライト：スキゾ\nクロニクル」の世界へ"));
		SetTutorialPhrase(Timing.Timing1_1, 0, I2.Loc.ScriptLocalization.Get("この世界でのあなたの目的は「シェードポイント<sprite index=31>」を集めることです。"));
		SetTutorialPhrase(Timing.Timing1_1, 0, I2.Loc.ScriptLocalization.Get("勿論、急にそう言われても状況が掴めないかと思います。"));
		SetTutorialPhrase(Timing.Timing1_1, 0, I2.Loc.ScriptLocalization.Get("ですので少しばかり、私メレンがゲームの案内役を務めさせて頂きます。"));

		SetTutorialPhrase(Timing.Timing1_1, 1, I2.Loc.ScriptLocalization.Get("俺もいるぜ。キキッ。"));


		SetTutorialPhrase(Timing.Timing1_2, 0, I2.Loc.ScriptLocalization.Get("<sprite index=31>はモンスターを討伐することなどで手に入ります。"));
		SetTutorialPhrase(Timing.Timing1_2, 0, I2.Loc.ScriptLocalization.Get("その為に、まず全体のゲームの進め方を説明しましょう。"));


		SetTutorialPhrase(Timing.Timing1_2_, 0, I2.Loc.ScriptLocalization.Get("「スキゾクロニクル」はデッキをリアルタイムで構築していくゲームです。"));


		SetTutorialPhrase(Timing.Timing1_2__, 0, I2.Loc.ScriptLocalization.Get("カードを購入しデッキをパワーアップさせ、モンスターたちを討伐してくことが重要になります。"));
		SetTutorialPhrase(Timing.Timing1_2__, 0, I2.Loc.ScriptLocalization.Get("それでは実際にゲームをプレイしてみましょう"));


		SetTutorialPhrase(Timing.Timing1_3, 0, I2.Loc.ScriptLocalization.Get("ターンの開始時にダイスが振られます。"));
		SetTutorialPhrase(Timing.Timing1_3, 0, I2.Loc.ScriptLocalization.Get("このダイスは、それぞれの色ごとにゲームの状況へ様々な影響を及ぼします。"));
		SetTutorialPhrase(Timing.Timing1_3, 0, I2.Loc.ScriptLocalization.Get("詳しいダイスの効果は後々わかるかと思いますので、ここは先に進みましょう。"));
		SetTutorialPhrase(Timing.Timing1_3, 0, I2.Loc.ScriptLocalization.Get("手元の「山札」からカードを5枚ひきましょう。"));
		SetTutorialPhrase(Timing.Timing1_3, 0, I2.Loc.ScriptLocalization.Get("それが、あなたの「手札」になります。"));


		SetTutorialPhrase(Timing.Timing1_4, 0, I2.Loc.ScriptLocalization.Get("手札を引き終えましたら、「攻撃・購買フェイズ」に移ります。"));
		SetTutorialPhrase(Timing.Timing1_4, 0, I2.Loc.ScriptLocalization.Get("まずは「購買フェイズ」でデッキの強化を行います。"));
		SetTutorialPhrase(Timing.Timing1_4, 0, I2.Loc.ScriptLocalization.Get("フィールドにある\n「ロングソード」を手に入れましょう。"));
		SetTutorialPhrase(Timing.Timing1_4, 0, I2.Loc.ScriptLocalization.Get("「ロングソード」を購入するためには3コスト分の購買<sprite index=32>カードが必要です。"));
		SetTutorialPhrase(Timing.Timing1_4, 0, I2.Loc.ScriptLocalization.Get("「ロングソード」に\n「クリスタル」を3枚ドロップしてください。"));


		SetTutorialPhrase(Timing.Timing1_5, 0, I2.Loc.ScriptLocalization.Get("続いて、\n「攻撃フェイズ」です。"));
		SetTutorialPhrase(Timing.Timing1_5, 0, I2.Loc.ScriptLocalization.Get("モンスターに攻撃 <sprite index=33>カードをドロップして攻撃力を決定します。"));
		SetTutorialPhrase(Timing.Timing1_5, 0, I2.Loc.ScriptLocalization.Get("ナイフを2枚、森の小人へドロップしましょう。"));


		SetTutorialPhrase(Timing.Timing1_6, 0, I2.Loc.ScriptLocalization.Get("このターンに出来ることはもうありません。"));
		SetTutorialPhrase(Timing.Timing1_6, 0, I2.Loc.ScriptLocalization.Get("「ENDTURN」ボタンを押してターンを終了しましょう。"));


		SetTutorialPhrase(Timing.Timing1_7, 0, I2.Loc.ScriptLocalization.Get("ターンを終了しましたら、「解決フェイズ」に移ります。"));
		SetTutorialPhrase(Timing.Timing1_7, 0, I2.Loc.ScriptLocalization.Get("まずは購買の解決を行います。"));


		SetTutorialPhrase(Timing.Timing1_8, 0, I2.Loc.ScriptLocalization.Get("「ロングソード」を購入出来ました。"));
		SetTutorialPhrase(Timing.Timing1_8, 0, I2.Loc.ScriptLocalization.Get("獲得したカードはターン終了時に捨て札に送られます。"));
		SetTutorialPhrase(Timing.Timing1_8, 0, I2.Loc.ScriptLocalization.Get("続いて攻撃の解決です。"));


		SetTutorialPhrase(Timing.Timing1_9, 0, I2.Loc.ScriptLocalization.Get("こちらの攻撃力分、モンスターのHPが削られます。"));
		SetTutorialPhrase(Timing.Timing1_9, 0, I2.Loc.ScriptLocalization.Get("「森の小人」の討伐に成功し、<sprite index=31>を獲得出来ました。"));
		SetTutorialPhrase(Timing.Timing1_9, 0, I2.Loc.ScriptLocalization.Get("以上で、1ターン終了です。次のターンが始まります。"));

		SetTutorialPhrase(Timing.Timing2_1, 0, I2.Loc.ScriptLocalization.Get("毎ターン、空になったフィールドに新しくモンスターやアーティファクトが出現します。"));

		SetTutorialPhrase(Timing.Timing2_2, 0, I2.Loc.ScriptLocalization.Get("黄のダイス効果で「鬼火」の能力が発動し、毒カードが配られてしまいました。"));
		SetTutorialPhrase(Timing.Timing2_2, 0, I2.Loc.ScriptLocalization.Get("この世界には、振られたダイスによって能力を発動するモンスターが多数存在します。"));

		SetTutorialPhrase(Timing.Timing2_2, 1, I2.Loc.ScriptLocalization.Get("敵の能力には注意しな。キキッ"));
		
		//購買フェイズ
		SetTutorialPhrase(Timing.Timing2_3, 0, I2.Loc.ScriptLocalization.Get("山札がなくなると、捨て札がシャッフルされもう一度山札が作られます。"));
		// Timing2_3 gets four phrases in total, including the preceding one about reshuffling. Its
		// list is therefore read over four GetNextTutorialPhrase calls.
		SetTutorialPhrase(Timing.Timing2_3, 0, I2.Loc.ScriptLocalization.Get("前回のターンと同様、\n購買フェイズです。"));
		SetTutorialPhrase(Timing.Timing2_3, 0, I2.Loc.ScriptLocalization.Get("今回は「サプライ」の「アクションカード」、「バッシュ」を手に入れてみましょう。"));
		SetTutorialPhrase(Timing.Timing2_3, 0, I2.Loc.ScriptLocalization.Get("「バッシュ」に<sprite index=32>カードをドロップしてください。"));

		SetTutorialPhrase(Timing.Timing2_4, 0, I2.Loc.ScriptLocalization.Get("続いて、ロングソードとナイフを「蝙蝠」にドロップしましょう。"));
		SetTutorialPhrase(Timing.Timing2_4, 0, I2.Loc.ScriptLocalization.Get("これで「蝙蝠」は倒せそうです。"));

		SetTutorialPhrase(Timing.Timing2_5, 0, I2.Loc.ScriptLocalization.Get("「鬼火」の能力も放っては置けません。"));
		SetTutorialPhrase(Timing.Timing2_5, 0, I2.Loc.ScriptLocalization.Get("残りのナイフを「鬼火」にドロップしてダメージを与えておきましょう。"));

		SetTutorialPhrase(Timing.Timing2_6, 0, I2.Loc.ScriptLocalization.Get("「ENDTURN」ボタンを押してターンを終了して下さい。"));

		SetTutorialPhrase(Timing.Timing2_7, 0, I2.Loc.ScriptLocalization.Get("「蝙蝠」の討伐に成功しました。"));
		SetTutorialPhrase(Timing.Timing2_7, 0, I2.Loc.ScriptLocalization.Get("これでこのターンは終了になります。"));

		SetTutorialPhrase(Timing.Timing2_7_, 0, I2.Loc.ScriptLocalization.Get("ここで今までの流れを1度まとめておきましょう。"));
		SetTutorialPhrase(Timing.Timing2_7_, 0, I2.Loc.ScriptLocalization.Get("毎ターンカードの購入および、モンスターへの攻撃を行います。"));
		SetTutorialPhrase(Timing.Timing2_7_, 0, I2.Loc.ScriptLocalization.Get("カードの購入をすればデッキが強化され、モンスターを討伐すれば<sprite index=31>が手に入ります。"));
		SetTutorialPhrase(Timing.Timing2_7_, 0, I2.Loc.ScriptLocalization.Get("それでは引き続きゲームを進めましょう。"));



		SetTutorialPhrase(Timing.Timing3_1, 0, I2.Loc.ScriptLocalization.Get("「幽霊騎士」を倒せば多くの<sprite index=31>を獲得出来るでしょう。"));

		SetTutorialPhrase(Timing.Timing3_2, 0, I2.Loc.ScriptLocalization.Get("ですが、<sprite index=31>を集めているのはあなただけではないようです。"));
		SetTutorialPhrase(Timing.Timing3_2, 0, I2.Loc.ScriptLocalization.Get("彼女より先に「幽霊騎士」の討伐を目指しましょう。"));
		
		SetTutorialPhrase(Timing.Timing3_2, 1, I2.Loc.ScriptLocalization.Get("ここからは対戦プレイの説明だぜ。キキッ。"));

		// This timing starts with an index 1 phrase, so an index 0 phrase does not always come
		// first.
		SetTutorialPhrase(Timing.Timing3_2_, 1, I2.Loc.ScriptLocalization.Get("対戦プレイの勝利条件は右の通りだ、頭にいれときな。"));
		SetTutorialPhrase(Timing.Timing3_2_, 0, I2.Loc.ScriptLocalization.Get("実際にプレイしてみましょう。"));


		SetTutorialPhrase(Timing.Timing3_3, 0, I2.Loc.ScriptLocalization.Get("このターンはロングソードの獲得と、鬼火の討伐を目指します。"));
		SetTutorialPhrase(Timing.Timing3_3, 0, I2.Loc.ScriptLocalization.Get("バッシュはダイスの色を参照して攻撃力が変動します。"));
		SetTutorialPhrase(Timing.Timing3_3, 0, I2.Loc.ScriptLocalization.Get("今回はダイスに白が存在しませんので攻撃力が0ですが、ドローの能力は使えます。"));
		SetTutorialPhrase(Timing.Timing3_3, 0, I2.Loc.ScriptLocalization.Get("バッシュを鬼火にドロップし、カードをドローしましょう。"));

		SetTutorialPhrase(Timing.Timing3_4, 0, I2.Loc.ScriptLocalization.Get("毒はドロップするとHPを1削られてしまいますが、一時カードなのでその場で消滅します。"));
		SetTutorialPhrase(Timing.Timing3_4, 0, I2.Loc.ScriptLocalization.Get("デッキにあると邪魔なカードですので、サプライにドロップしておきましょう。"));

		SetTutorialPhrase(Timing.Timing3_5, 0, I2.Loc.ScriptLocalization.Get("残りの<sprite index=33>カードを鬼火に、<sprite index=32>カードをロングソードにドロップしましょう。"));

		SetTutorialPhrase(Timing.Timing3_6, 0, I2.Loc.ScriptLocalization.Get("「ENDTURN」ボタンを押して下さい。"));

		SetTutorialPhrase(Timing.Timing3_7, 0, I2.Loc.ScriptLocalization.Get("続きまして、対戦プレイ時の解決フェイズの説明です。"));
		SetTutorialPhrase(Timing.Timing3_7, 0, I2.Loc.ScriptLocalization.Get("アーティファクトカードは、そのコスト以上の<sprite index=32>カードをドロップしたプレイヤーの中で、"));
		SetTutorialPhrase(Timing.Timing3_7, 0, I2.Loc.ScriptLocalization.Get("最も多くのコストを支払ったプレイヤーが獲得することになります。"));

		SetTutorialPhrase(Timing.Timing3_8, 0, I2.Loc.ScriptLocalization.Get("どうやら相手プレイヤーも同額のコストを支払ったようですね。"));
		SetTutorialPhrase(Timing.Timing3_8, 0, I2.Loc.ScriptLocalization.Get("このような場合は、<sprite index=31>の少ないプレイヤーがアーティファクトを獲得します。"));

		SetTutorialPhrase(Timing.Timing3_8, 1, I2.Loc.ScriptLocalization.Get("ロングソードは相手のもんってことだ。キキッ。"));

		SetTutorialPhrase(Timing.Timing3_9, 0, I2.Loc.ScriptLocalization.Get("ただし、購入に失敗したプレイヤーは"));
		SetTutorialPhrase(Timing.Timing3_9, 0, I2.Loc.ScriptLocalization.Get("支払った<sprite index=32>カードの半額分のGEMカードを次ターンに得ることが出来ます。"));

		SetTutorialPhrase(Timing.Timing3_9, 0, I2.Loc.ScriptLocalization.Get("続いて、攻撃の解決です。"));
		SetTutorialPhrase(Timing.Timing3_9, 0, I2.Loc.ScriptLocalization.Get("対戦プレイ時はモンスターのHPが0になった時点で"));
		SetTutorialPhrase(Timing.Timing3_9, 0, I2.Loc.ScriptLocalization.Get("そのターン中、最もダメージを与えていたプレイヤーが討伐成功者となります。"));


		SetTutorialPhrase(Timing.Timing3_10, 0, I2.Loc.ScriptLocalization.Get("鬼火も相手プレイヤーに討伐されてしまいました。"));
		SetTutorialPhrase(Timing.Timing3_10, 0, I2.Loc.ScriptLocalization.Get("従って、<sprite index=31>も相手プレイヤーが獲得します。"));

		SetTutorialPhrase(Timing.Timing3_10, 1, I2.Loc.ScriptLocalization.Get("残念だったな。キキッ。"));

		SetTutorialPhrase(Timing.Timing4_1, 0, I2.Loc.ScriptLocalization.Get("このターンはダイスの効果によって幽霊騎士の攻撃力が増大していて危険です。"));
		SetTutorialPhrase(Timing.Timing4_1, 0, I2.Loc.ScriptLocalization.Get("ここはシェリの「スーサイダル・T」を購入してターンを終えましょう。"));

		SetTutorialPhrase(Timing.Timing4_2, 0, I2.Loc.ScriptLocalization.Get("そのターンに使用しなかったカードは全て捨て札になります。"));

		SetTutorialPhrase(Timing.Timing5_1, 0, I2.Loc.ScriptLocalization.Get("デッキが次第に強くなってきましたね。"));
		SetTutorialPhrase(Timing.Timing5_1, 0, I2.Loc.ScriptLocalization.Get("ここはまず、「スーサイダル・T」の能力でHPを消費してカードをドローしましょう。"));
		SetTutorialPhrase(Timing.Timing5_1, 0, I2.Loc.ScriptLocalization.Get("「スーサイダル・T」をサプライにドロップしてください。"));

		SetTutorialPhrase(Timing.Timing5_2, 0, I2.Loc.ScriptLocalization.Get("白ダイスの効果によりバッシュの攻撃力が上がっています。"));
		SetTutorialPhrase(Timing.Timing5_2, 0, I2.Loc.ScriptLocalization.Get("バッシュを幽霊騎士にドロップしましょう。"));

		SetTutorialPhrase(Timing.Timing5_3, 0, I2.Loc.ScriptLocalization.Get("このターンは、かなりの攻撃力が出せそうですね。"));
		SetTutorialPhrase(Timing.Timing5_3, 0, I2.Loc.ScriptLocalization.Get("相手プレイヤーも幽霊騎士に攻撃を試みているようです。"));
		SetTutorialPhrase(Timing.Timing5_3, 0, I2.Loc.ScriptLocalization.Get("ここは手札内の<sprite index=33>カードを全て幽霊騎士にドロップしましょう。"));

		SetTutorialPhrase(Timing.Timing5_4, 0, I2.Loc.ScriptLocalization.Get("購入出来るものは何もありませんので、「ENDTURN」ボタンを押して下さい。"));

		SetTutorialPhrase(Timing.Timing5_5, 0, I2.Loc.ScriptLocalization.Get("おめでとうございます。幽霊騎士の討伐に成功しました。"));
		SetTutorialPhrase(Timing.Timing5_5, 0, I2.Loc.ScriptLocalization.Get("以上でチュートリアルステージは終了です。それではリザルトに移りましょう。"));

		SetTutorialPhrase(Timing.Timing5_6, 0, I2.Loc.ScriptLocalization.Get("このステージで最も多くの<sprite index=31>を集めたプレイヤーはあなたとなりました。"));
		SetTutorialPhrase(Timing.Timing5_6, 0, I2.Loc.ScriptLocalization.Get("したがって、勝者はあなたです。おめでとうございます。"));

		SetTutorialPhrase(Timing.Timing5_6_, 0, I2.Loc.ScriptLocalization.Get("ここで私の方からささやかながらプレゼントがございます。"));
		SetTutorialPhrase(Timing.Timing5_6_, 0, I2.Loc.ScriptLocalization.Get("初期デッキをこの中から1つ選んでください。"));

		SetTutorialPhrase(Timing.Timing5_6__, 0, I2.Loc.ScriptLocalization.Get("それでは私の役目はこれで終わりとなります。"));
		SetTutorialPhrase(Timing.Timing5_6__, 0, I2.Loc.ScriptLocalization.Get("幸運を祈っております。"));

		SetTutorialPhrase(Timing.Timing5_6__, 1, I2.Loc.ScriptLocalization.Get("キキッ。またな！"));
	}

	/// <summary>
	/// Creates the list for a timing on first use, then appends to it. Adding the same text twice
	/// stores it twice and plays it twice.
	/// </summary>
	void SetTutorialPhrase(Timing timing, int idx, string msg){
		if(!tutorialPhraseSets.ContainsKey(timing)){
			tutorialPhraseSets.Add(timing, new List<TutorialPhrase>());
		}
		tutorialPhraseSets[timing].Add(new TutorialPhrase(idx, msg));
	}

	/// <summary>
	/// Resets the counter so that playback starts from the first phrase of the new timing. Calling
	/// it with the current timing restarts that timing's list.
	/// </summary>
	public void SetTiming(Timing timing){
		counter = 0;
		this.timing = timing;
	}

	/// <summary>
	/// Hands back the phrase at the counter and then moves the counter on by one.
	/// </summary>
	public TutorialPhrase GetNextTutorialPhrase(){
		TutorialPhrase ret = null;
		// A timing with no list yields null rather than throwing.
		if(tutorialPhraseSets.ContainsKey(timing)){
			// The bounds check makes any call past the end return null. For example, with
			// Timing1_1's five phrases, calls one to five return them, and the sixth returns null.
			if(tutorialPhraseSets[timing].Count > counter){
				ret = tutorialPhraseSets[timing][counter];
			}
		}
		// The counter advances even when null is returned, so later calls keep returning null
		// until SetTiming is called again.
		counter++;
		return ret;
	}
}
//チュートリアル専用ここまで








//ヒントシステム
public static string[] TipsTitle;
/// <summary>
/// Bodies for the tip titles. Index i here belongs with TipsTitle[i], and both stay null until
/// InitializeLocalization runs.
/// </summary>
public static string[] Tips;

}
