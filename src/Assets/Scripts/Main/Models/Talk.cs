/*
 * Keeps dialogue lines in a static dictionary keyed by talk id and groups them per character in
 * TalkKindSet objects. InitData seeds a blank Talk and an empty TalkKindSet under id 0, then sends
 * each param to UpdateParam. UpdateParam fills the talk, parses its args string into a TalkArgs
 * according to kind, and registers the talk with its character's set. ID and GetKindSet return the
 * entry for an id, else the id-0 entry, else null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Unlight.Models
{
  [Serializable]
  public class Talk : BaseModel
  {
    static private Dictionary<int, Talk> __talks = new Dictionary<int, Talk>();
    static private Dictionary<int, TalkKindSet> __talksKindSet = new Dictionary<int, TalkKindSet>();

    private int id;
    private int characterID;
    private string content = string.Empty;
    private int kind = 0;
    private string args = string.Empty;
    private TalkArgs talkArgs;

    public int CharacterID
    {
      get { return characterID; }
    }

    public string Content
    {
      get { return content; }
    }

    public int Kind
    {
      get { return kind; }
    }

    public TalkArgs TalkArgs
    {
      get { return talkArgs; }
    }

    /// <summary>
    /// Sets kind before calling CreateTalkArgs because the parse reads the kind field; characterID
    /// is left as it was.
    /// </summary>
    public Talk SetTalk (int _id, string _content, int _kind, string _args)
    {
      id = _id;
      content = _content;
      kind = _kind;
      args = _args;
      CreateTalkArgs(_args);
      return this;
    }

    public static Talk ID (int id)
    {
      if (__talks.ContainsKey(id))
      {
        return __talks[id];
      }

      if (__talks.ContainsKey(0))
      {
        return __talks[0];
      }
      return null;
	}

    public static TalkKindSet GetKindSet(int id)
    {
      if (__talksKindSet.ContainsKey(id))
      {
        return __talksKindSet[id];
      }

      if (__talksKindSet.ContainsKey(0))
      {
        return __talksKindSet[0];
      }
      return null;
    }

    public void CreateTalkArgs(String args)
    {
      // Pieces are separated by '|' and empty pieces are skipped, so an empty args string leaves
      // talkArgs unchanged. Each non-empty piece builds a new TalkArgs with only the slot chosen
      // by kind set and -1 elsewhere, so the last piece wins. Example: kind 2 with args "|5|"
      // gives TalkArgs(-1, -1, 5, -1, -1, -1, -1) and DamageNum 5. A piece that is not an integer
      // makes int.Parse throw FormatException.
      string[] splitArgs = args.Split(new char[] { '|' });
      for (int i = 0; i < splitArgs.Length; i++)
      {
        if (splitArgs[i] != string.Empty)
        {
          // Kinds 4, 6 and 9, and any value outside 0 to 9, build nothing. talkArgs is not cleared
          // beforehand, so it keeps whatever it held before.
          switch (kind)
          {
            case 0:
              talkArgs = new TalkArgs(int.Parse(splitArgs[i]), -1, -1, -1, -1, -1, -1);
              break;
            case 1:
              talkArgs = new TalkArgs(-1, int.Parse(splitArgs[i]), -1, -1, -1, -1, -1);
              break;
            case 2:
              talkArgs = new TalkArgs(-1, -1, int.Parse(splitArgs[i]), -1, -1, -1, -1);
              break;
            case 3:
              talkArgs = new TalkArgs(-1, -1, -1, int.Parse(splitArgs[i]), -1, -1, -1);
              break;
            case 4:
              // 特に引数を必要としないので何も用いない
              break;
            case 5:
              talkArgs = new TalkArgs(-1, -1, -1, -1, int.Parse(splitArgs[i]), -1, -1);
              break;
            case 6:
              // 特に引数を必要としないので何も用いない
              break;
            case 7:
              talkArgs = new TalkArgs(-1, -1, -1, -1, -1, int.Parse(splitArgs[i]), -1);
              break;
            case 8:
              talkArgs = new TalkArgs(-1, -1, -1, -1, -1, -1, int.Parse(splitArgs[i]));
              break;
            case 9:
              // 特に引数を必要としないので何も用いない
              break;
          }
        }
      }
    }

    public static void InitData(TalkParam[] data)
    {
      Debugger.LogBlue("InitData:", data);
      __talks[0] = new Talk();
      __talksKindSet[0] = new TalkKindSet(0);
      foreach (TalkParam t in data)
      {
        UpdateParam(t);
      }
    }


    public static void UpdateParam(TalkParam param)
    {
      if (!__talks.ContainsKey(param.id))
      {
        __talks[param.id] = new Talk();
      }
      __talks[param.id].id = param.id;
      __talks[param.id].characterID = param.character_id;
      __talks[param.id].content = param.content;
      // kind must be stored before CreateTalkArgs runs, since the parse picks its slot from it.
      __talks[param.id].kind = param.kind;
      __talks[param.id].CreateTalkArgs(param.args);

      if (!__talksKindSet.ContainsKey(param.character_id))
      {
        __talksKindSet[param.character_id] = new TalkKindSet(param.character_id);
      }

      // Talks with character id 0 are not added to any kind set.
      if (param.character_id != 0)
      {
        __talksKindSet[param.character_id].SetTalk(__talks[param.id]);
      }
    }
  }

  /// <summary>
  /// Holds a talk's single numeric argument in the slot that matches its kind; when CreateTalkArgs
  /// builds it, the unused slots hold -1.
  /// </summary>
  public class TalkArgs
  {
    private int tableCardID;
    private int gotCardID;
    private int damageNum;
    private int attackNum;
    private int resultType;
    private int defeatID;
    private int buffID;

    public TalkArgs(int tableCard, int gotCard, int damage, int attack, int result, int defeat, int buff)
    {
      tableCardID = tableCard;
      gotCardID = gotCard;
      damageNum = damage;
      attackNum = attack;
      resultType = result;
      defeatID = defeat;
      buffID = buff;
    }

    public int TableCardID
    {
      get { return tableCardID; }
    }

    public int GotCardID
    {
      get { return gotCardID; }
    }

    public int DamageNum
    {
      get { return damageNum; }
    }

    public int AttackNum
    {
      get { return attackNum; }
    }

    public int ResultType
    {
      get { return resultType; }
    }

    public int DefeatID
    {
      get { return defeatID; }
    }

    public int BuffID
    {
      get { return buffID; }
    }
  }

}
