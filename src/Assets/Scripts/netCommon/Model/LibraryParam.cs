/*
 * Plain serializable records with public fields and no behavior. LibraryParam holds one entry's
 * ids, names, image texts, caption, color, an on flag and five story id and condition pairs.
 * LibraryParamSet pairs an array of them with a Version number. String fields start as empty
 * strings.
 */
using System;
using UnityEngine;


[Serializable]
public class LibraryParam {
  public int id;
  public int charactor_id;
  public string name = string.Empty;
  public string ab_name = string.Empty;
  public string nick_name = string.Empty;
  public string image = string.Empty;
  public string mat = string.Empty;
  public string caption = string.Empty;
  public int story_1_id;
  public string story_1_cond = string.Empty;
  public int story_2_id;
  public string story_2_cond = string.Empty;
  public int story_3_id;
  public string story_3_cond = string.Empty;
  public int story_4_id;
  public string story_4_cond = string.Empty;
  public int story_5_id;
  public string story_5_cond = string.Empty;
  public int color;
  public bool on;
}

[Serializable]
public class LibraryParamSet {
  // バージョン管理用
  public int Version;

  public LibraryParam[] Array;
}
