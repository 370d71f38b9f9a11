namespace Unlight.Models
{
    /// <summary>
    /// 対戦 (ゲーム) のモデル
    /// </summary>
    public class Game : BaseModel
    {
        private static Game instance = new Game();

        public static Game Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 対戦のデータを初期化する
        /// </summary>
        public static void ResetData()
        {
            instance = new Game();
        }
    }
}
