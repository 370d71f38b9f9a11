/*
 * Lazily created singleton of display constants: a fixed color table indexed by color number, a
 * character-name lookup built from library master data, and a formatter that turns a color number
 * into an RRGGBB hex string.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unlight.Models;

/// <summary>
/// 表示用の定数 (色とキャラクター名)
/// </summary>
public class ULConstant
{
    private static ULConstant instance;

    public static ULConstant Instance
    {
        get { return instance ?? (instance = new ULConstant()); }
    }

    /// <summary>
    /// 色番号ごとの色 (0:無色 1:白 2:緑 3:青 4:赤 5:黄 6:黒)
    /// </summary>
    public List<Color> ColorSet = new List<Color>
    {
        new Color(0.6f, 0.6f, 0.6f),
        new Color(1f, 1f, 1f),
        new Color(0.3f, 0.8f, 0.3f),
        new Color(0.3f, 0.5f, 1f),
        new Color(0.9f, 0.25f, 0.25f),
        new Color(1f, 0.85f, 0.2f),
        new Color(0.2f, 0.2f, 0.2f),
    };

    /// <summary>
    /// キャラクターIDごとの名前 (ライブラリのマスターデータから)
    /// </summary>
    public Dictionary<int, string> CharacterNameSet
    {
        get
        {
            var set = new Dictionary<int, string> { { 0, string.Empty } }; // モンスターやアーティファクト (キャラクター無し)
            // The dictionary is rebuilt on each get, so it always reflects the current library
            // data; names are localized, and a repeated CharactorId keeps the last entry's name.
            foreach (var lib in Library.All().Where(l => l.CharactorId != 0))
            {
                set[lib.CharactorId] = I2.Loc.ScriptLocalization.Get(lib.Name);
            }
            return set;
        }
    }

    /// <summary>
    /// 色番号の色を16進 (RRGGBB) で返す
    /// </summary>
    public string GetColorHex(int color)
    {
        // Out-of-range numbers clamp to the ends, so -1 gives the first color and 9 the last;
        // Color32 turns each channel into a byte, e.g. white gives FFFFFF.
        Color32 c = ColorSet[Mathf.Clamp(color, 0, ColorSet.Count - 1)];
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }
}
