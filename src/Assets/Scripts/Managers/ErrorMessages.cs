/*
 * Maps numeric error codes to messages translated through I2 Localization. InitializeLocalization
 * builds the table and must run before Get, because SelectPhrases stays unset until then; running
 * it again rebuilds the texts in the current language.
 */
using System.Collections.Generic;

public static class ErrorMessages
{
    static Dictionary<int, string> SelectPhrases;
    /// <summary>
    /// Unknown codes, including the gaps such as 15 to 20, 22 and 23, give an empty string instead
    /// of throwing.
    /// </summary>
    public static string Get(int no)
    {
        string s = string.Empty;

        if (SelectPhrases.ContainsKey(no))
        {
            s = SelectPhrases[no];
        }

        return s;
    }

    /// <summary>
    /// Each Add throws on a duplicate key, so every code may appear only once.
    /// </summary>
    public static void InitializeLocalization()
    {
        var Phrases = new Dictionary<int, string>();
        Phrases.Add(0, I2.Loc.ScriptLocalization.Get("サーバが応答しません。しばらくしてからゲームを再起動してください"));

        Phrases.Add(1, I2.Loc.ScriptLocalization.Get("APが足りません"));
        Phrases.Add(2, I2.Loc.ScriptLocalization.Get("デッキに入れたカードが規定枚数に達していません。この状態のままデュエルで使用することはできません。保存しますか？"));
        Phrases.Add(3, I2.Loc.ScriptLocalization.Get("デッキ中のキャラクターが規定数に達していません。この状態のままデュエルで使用することはできません。保存しますか？"));
        Phrases.Add(4, I2.Loc.ScriptLocalization.Get("デッキの名前が長すぎます"));
        Phrases.Add(5, I2.Loc.ScriptLocalization.Get("最大デッキ数を超えています"));
        Phrases.Add(6, I2.Loc.ScriptLocalization.Get("デッキに入れたカードの枚数が規定数を超えています"));
        Phrases.Add(7, I2.Loc.ScriptLocalization.Get("デッキ中のキャラクター数が規定数を超えています"));
        Phrases.Add(8, I2.Loc.ScriptLocalization.Get("キャラクターが混在するサプライが存在しています"));
        Phrases.Add(9, I2.Loc.ScriptLocalization.Get("デッキ中に枚数の上限を超えているカードがあります"));
        Phrases.Add(10, I2.Loc.ScriptLocalization.Get("デッキに所持していないカードが含まれています"));
        Phrases.Add(11, I2.Loc.ScriptLocalization.Get("デッキの削除に失敗しました"));
        Phrases.Add(12, I2.Loc.ScriptLocalization.Get("デッキエラー"));
        Phrases.Add(13, I2.Loc.ScriptLocalization.Get("同期コードエラー"));
        Phrases.Add(14, I2.Loc.ScriptLocalization.Get("多重ログインが検出されました。\nアプリを終了します"));
        Phrases.Add(21, I2.Loc.ScriptLocalization.Get("前回のマッチが終了していません"));
        Phrases.Add(24, I2.Loc.ScriptLocalization.Get("通信が切断されました"));
        Phrases.Add(25, I2.Loc.ScriptLocalization.Get("プロモコードはすでに消費されたか、存在しません"));

        // The table is filled in a local first and swapped in at the end, so Get never sees a
        // half-built dictionary.
        SelectPhrases = Phrases;
    }
}
