/*
 * Plain serializable records. Stage.UpdateParam copies each StageParam field into the matching
 * Stage field, and StageParamSet pairs an array of them with a Version number.
 */
using System;
using UnityEngine;


[Serializable]
public class StageParam {
  public int id;
  public string name = string.Empty;
  public string ab_name = string.Empty;
  public string stage_image = string.Empty;
  public string caption = string.Empty;
  public int max_turn;
  public int win_cond;
  public string win_cond_text = string.Empty;
  public int lose_cond;
  public string lose_cond_text = string.Empty;
  public int player_num;
  public string tips = string.Empty;
}

[Serializable]
public class StageParamSet {
  // バージョン管理用
  public int Version;

  public StageParam[] Array;
}
