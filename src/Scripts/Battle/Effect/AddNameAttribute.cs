/*
 * Attribute allowed only on fields that carries a name string given where the attribute is
 * applied.
 */
using System;

/// <summary>
/// エフェクトのプレハブ欄に添える名前 (エディタでの表示名)
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AddNameAttribute : Attribute
{
    public readonly string Name;

    public AddNameAttribute(string name)
    {
        Name = name;
    }
}
