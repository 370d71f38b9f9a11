/*
 * Keeps a static registry of stage records keyed by id, built from StageParam objects. InitData
 * puts a blank Stage(0) in place and hands each param to UpdateParam. UpdateParam creates the
 * record the first time an id appears and then copies all eleven data fields over it. ID returns
 * the stage for an id, or the id-0 stage for unknown ids; if id 0 was never stored, that fallback
 * throws KeyNotFoundException.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Unlight.Models {
[Serializable]
public class Stage : BaseModel
{
  // Stageの辞書(idをkeyにStageを返す)
  static private Dictionary<int, Stage> __stages = new Dictionary<int, Stage>();

  public Stage(int i)
  {
    id = i;
  }

  private int id;
  private string name = string.Empty;
  private string caption = string.Empty;
  private string abName = string.Empty;
  private string stageImage = string.Empty;
  private int maxTurn = 0;
  private int winCond;
  private string winCondText = string.Empty;
  private int loseCond;
  private string loseCondText = string.Empty;
  private int playerNum = 0;
  private string tips = string.Empty;

  public string Name
  {
    set { name = value; }
    get { return name; }
  }

  public string Caption
  {
    set { caption = value; }
    get { return caption; }
  }

  public string AbName
  {
    set { abName = value; }
    get { return abName; }
  }

  public string StageImage
  {
    set { stageImage = value; }
    get { return stageImage; }
  }

  public int MaxTurn
  {
    set { maxTurn = value; }
    get { return maxTurn; }
  }

  public int WinCond
  {
    set { winCond = value; }
    get { return winCond; }
  }

  public string WinCondText
  {
    set { winCondText = value; }
    get { return winCondText; }
  }

  public int LoseCond
  {
    set { loseCond = value; }
    get { return loseCond; }
  }

  public string LoseCondText
  {
    set { loseCondText = value; }
    get { return loseCondText; }
  }

  public int PlayerNum
  {
    set { playerNum = value; }
    get { return playerNum; }
  }

  public string Tips
  {
    set { tips = value; }
    get { return tips; }
  }

  public static void UpdateParam(StageParam param)
  {
    // An existing Stage is reused, so callers holding it see the new values. Every field is
    // overwritten, so a param's empty strings or zeros replace earlier data.
    if (!__stages.ContainsKey(param.id))
    {
      __stages[param.id] = new Stage(param.id);
    }
    __stages[param.id].name = param.name;
    __stages[param.id].caption = param.caption;
    __stages[param.id].abName = param.ab_name;
    __stages[param.id].stageImage = param.stage_image;
    __stages[param.id].maxTurn = param.max_turn;
    __stages[param.id].winCond = param.win_cond;
    __stages[param.id].winCondText = param.win_cond_text;
    __stages[param.id].loseCond = param.lose_cond;
    __stages[param.id].loseCondText = param.lose_cond_text;
    __stages[param.id].playerNum = param.player_num;
    __stages[param.id].tips = param.tips;
  }

  public static void InitData(StageParam[] data)
  {
    // Replaces any earlier id-0 entry with a blank one but leaves other ids from previous calls in
    // place.
    __stages[0] = new Stage(0);
    foreach (StageParam s in data)
    {
      UpdateParam(s);
    }
  }

  public static Stage ID(int id)
  {
    // Example: after InitData with params for ids 3 and 5, ID(4) returns the blank Stage(0).
    if (!__stages.ContainsKey(id))
    {
      return __stages[0];
    }
    return __stages[id];
  }
}

}
