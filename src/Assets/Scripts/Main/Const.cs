namespace Unlight
{
    /// <summary>
    /// ゲームの数値テーブル
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// キャラクターレベルごとの次のレベルまでの経験値 (添字がレベル)
        /// </summary>
        public static readonly int[] CharaLevelExpTable = { 0, 10, 20, 40, 70, 110, 160, 220, 290, 370, 460 };

        /// <summary>
        /// ランクごとの次のランクまでのポイント (添字がランク)
        /// </summary>
        public static readonly int[] RankPointTable = { 0, 10, 20, 30, 40, 60, 80, 100, 130, 160, 200, 250, 300, 360, 430, 510, 600 };

        /// <summary>
        /// レアリティごとのカオシウム [レアリティ, 0:分解で得る量 1:合成に要る量]
        /// </summary>
        public static readonly int[,] RarityToChaosiums =
        {
            { 0, 0 },
            { 1, 5 },
            { 2, 10 },
            { 5, 25 },
            { 10, 50 },
            { 20, 100 },
        };
    }
}
