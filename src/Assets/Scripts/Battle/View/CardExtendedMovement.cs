/// <summary>
/// カードの移動先 (墓地 Bury は8: 場のモデルと表示がこの値で墓地を判定する)
/// </summary>
public enum CardExtendedMovement
{
    NowPlay = 1,
    Deck = 2,
    Trash = 3,
    Table = 4,
    Supply = 5,
    Hand = 6,
    Got = 7,
    Bury = 8,
    NextGot = 9,
}
