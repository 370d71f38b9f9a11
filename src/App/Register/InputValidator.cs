/// <summary>
/// 入力文字の検証
/// </summary>
public static class InputValidator
{
    public enum ValidType
    {
        AvatarName,
    }

    /// <summary>
    /// 入力できる文字ならそのまま、できない文字なら'\0'を返す
    /// </summary>
    public static char Varidate(ValidType type, char c)
    {
        switch (type)
        {
            case ValidType.AvatarName:
                // Letters and digits of any script pass, and every other character becomes '\0'.
                // Other types return the character unchanged.
                return char.IsLetterOrDigit(c) ? c : '\0';
        }
        return c;
    }
}
