/*
 * Declares plain data classes with public fields that Unity's serializer can read and write. Each
 * record type has a matching ParamSet that holds a Version number and an Array of those records.
 * NoticeParam and ItemParam are the records consumed by Notice.UpdateParam and Item.UpdateParam.
 * Param itself is a MonoBehaviour whose Start and Update are empty.
 */
using UnityEngine;

public class Param : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}

/// <summary>
/// Field names are the serialized names, so renaming one stops existing data from filling it.
/// </summary>
[System.Serializable]
public class AvatarPartParam
{
    public int id;
    public string name;
    public int offset_x;
    public int offset_y;
    public float offset_scale;
    public string image;
    public int parts_type;
    public int color;
    public int power_type;
    public int power;
    public int duration;
    public string caption;
    public string material;
}

[System.Serializable]
public class AvatarPartParamSet
{
    public int Version;
    public AvatarPartParam[] Array;
}


[System.Serializable]
public class CardParam
{
    public int id;
    public string name;
    public string abName;
    public int color;
    public int affiliation;
    public int color_condition;
    public int price;
    public int hp;
    public int charactor_id;
    public int kind;
    public int max;
    public int point;
    public int rarity;
    public int power_id;
    public string card_image;
    public string caption;
    public bool tmp;
    public int drop_type;
    public int bp;
    public int gp;
    public int rev;
    public int speed;
    public int base_size;
    public int card_uid;
    public bool is_rare;
    public bool craftable;
    public bool decomposable;
}

[System.Serializable]
public class CardParamSet
{
    public int Version;
    public CardParam[] Array;
}

[System.Serializable]
public class PowerParam
{
    public int id;
    public string effect_image;
    public string caption;
    public bool effect_other;
}

[System.Serializable]
public class PowerParamSet
{
    public int Version;
    public PowerParam[] Array;
}

/// <summary>
/// Strings default to empty rather than null, which Notice relies on: an empty args yields no
/// treasures, and an empty date fails to parse, so the matching valid flag is false.
/// </summary>
[System.Serializable]
public class NoticeParam
{
    public int id;
    public int inv_id;
    public int kind;
    public int readed;
    public string title = string.Empty;
    public string img = string.Empty;
    public string html = string.Empty;
    /// <summary>
    /// Read by Notice as type+id+count groups joined by '|', each part an integer.
    /// </summary>
    public string args = string.Empty;
    /// <summary>
    /// May include the text UTC, which Notice strips before parsing; dates without an offset are
    /// read as UTC.
    /// </summary>
    public string publish_date = string.Empty;
    public string expire_date = string.Empty;
}

[System.Serializable]
public class NoticeParamSet
{
    public int Version;
    public NoticeParam[] Array;
}

[System.Serializable]
public class AchievementParam
{
    public int id;
    public int kind;
    public int group;
    public int progress;
    public int progressDefalt;
    public bool isAlways;
    public string name = string.Empty;
    public string caption = string.Empty;
    public string appearCond = string.Empty;
    public string finishCond = string.Empty;
    public string vanishCond = string.Empty;
    public string treasure = string.Empty;
    public string nextIdSet = string.Empty;
}

[System.Serializable]
public class AchievementParamSet
{
    public int Version;
    public AchievementParam[] Array;
}

/// <summary>
/// Item.UpdateParam copies every field here onto the cached Item keyed by id.
/// </summary>
[System.Serializable]
public class ItemParam
{
    public int id;
    public int inv_id;
    public string name = string.Empty;
    public string caption = string.Empty;
    public int kind;
    public int effect_no;
    public string args = string.Empty;
    public System.DateTime expire_date = default(System.DateTime);
    public int used;
}

[System.Serializable]
public class ItemParamSet
{
    public int Version;
    public ItemParam[] Array;
}


[System.Serializable]
public class TalkParam
{
    public int id;
    public int character_id;
    public int kind;
    public string content = string.Empty;
    public string args = string.Empty;
}

[System.Serializable]
public class TalkParamSet
{
    public int Version;
    public TalkParam[] Array;
}
