/*
 * Holds avatar clothing parts from master data in a static table keyed by part ID. InitData
 * rebuilds the table, and ID looks a part up, falling back to a blank part 0. Each part derives
 * its color from a packed RGB integer and its clothing layers from its type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unlight.Models
{
    /// <summary>
    /// アバターの着せ替えパーツ (マスターデータ)
    /// </summary>
    public class AvatarPart
    {
        private static readonly Dictionary<int, AvatarPart> __parts = new Dictionary<int, AvatarPart>();

        /// <summary>
        /// パーツ種別: 10 トップス、11 ボトムス、12 ワンピース (トップスとボトムスの層を占める)
        /// </summary>
        private const int Tops = 10, Bottoms = 11, Onepiece = 12;

        public int PartsID { get; private set; }
        public string Name { get; private set; }
        public int Type { get; private set; }

        /// <summary>
        /// 画像名 ("体の属性|部品名+部品名")
        /// </summary>
        public string Image { get; private set; }

        public Color Color { get; private set; }

        /// <summary>
        /// このパーツが占める着衣の層 (同じ層のパーツは同時に着られない)
        /// </summary>
        public List<int> EquipLayers { get; private set; }

        private AvatarPart(AvatarPartParam p)
        {
            PartsID = p.id;
            Name = p.name ?? string.Empty;
            Type = p.parts_type;
            Image = p.image ?? string.Empty;
            // The color is packed as 0xRRGGBB, so 0xFF8000 gives (255, 128, 0) with full alpha. A
            // value of 0 means white.
            Color = p.color == 0 ? Color.white : (Color)new Color32((byte)(p.color >> 16), (byte)(p.color >> 8), (byte)p.color, 255);
            // A one-piece fills both the tops and bottoms layers, so it conflicts with either.
            EquipLayers = Type == Onepiece ? new List<int> { Tops, Bottoms } : new List<int> { Type };
        }

        public static void InitData(AvatarPartParam[] data)
        {
            __parts.Clear();
            // Part 0 is added first, so a data row with id 0 replaces it.
            __parts[0] = new AvatarPart(new AvatarPartParam());
            foreach (var p in data)
            {
                __parts[p.id] = new AvatarPart(p);
            }
        }

        /// <summary>
        /// IDのパーツ (無ければパーツ0)
        /// </summary>
        public static AvatarPart ID(int id)
        {
            AvatarPart p;
            if (__parts.TryGetValue(id, out p))
            {
                return p;
            }
            // Part 0 is created here too, so ID works before InitData has run.
            if (!__parts.ContainsKey(0))
            {
                __parts[0] = new AvatarPart(new AvatarPartParam());
            }
            return __parts[0];
        }
    }
}
