namespace Unlight.Models
{
    /// <summary>
    /// カードの種類 (アクション、アーティファクト、モンスター)
    /// </summary>
    public enum Kind
    {
        ACTION = 1,
        ARTIFACT = 2,
        MONSTER = 4,
    }
}
