/*
 * Computes symmetric layouts around zero: evenly spaced x positions, the centres of packed items
 * of given widths, and the angles of a fan, each returned as a list in item order.
 */
using System.Collections.Generic;

/// <summary>
/// 中央揃えの並べ方 (0を中心とした位置と角度)
/// </summary>
public static class AlignCenter
{
    /// <summary>
    /// 間隔spaceでcount個並べたときのx座標
    /// </summary>
    public static List<float> GetXSet(float space, int count)
    {
        var xs = new List<float>();
        for (int i = 0; i < count; i++)
        {
            // Each index is offset from the middle index; e.g. count 3 and space 2 give -2, 0, 2,
            // and count 2 gives -1, 1.
            xs.Add((i - (count - 1) / 2f) * space);
        }
        return xs;
    }

    /// <summary>
    /// 幅widthsのものを隙間なく並べたときの、それぞれの中心のx座標
    /// </summary>
    public static List<float> GetXSet(float[] widths)
    {
        float total = 0;
        foreach (float w in widths) total += w;
        var xs = new List<float>();
        float left = -total / 2f;
        foreach (float w in widths)
        {
            // Each centre is the running left edge plus half its width; e.g. widths 2 and 4 give
            // total 6 and centres -2 and 1.
            xs.Add(left + w / 2f);
            left += w;
        }
        return xs;
    }

    /// <summary>
    /// count個を扇状に広げたときの角度 (全体でangle度)
    /// </summary>
    public static List<float> GetRotate(int count, float angle)
    {
        var rs = new List<float>();
        // A single item would divide by zero, so its step is 0 and its angle is 0.
        float step = count > 1 ? angle / (count - 1) : 0f;
        for (int i = 0; i < count; i++)
        {
            rs.Add((i - (count - 1) / 2f) * step);
        }
        return rs;
    }
}
