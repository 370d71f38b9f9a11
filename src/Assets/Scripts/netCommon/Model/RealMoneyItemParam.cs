/*
 * Plain serializable records: RealMoneyItemParam holds one item's name, texts, prices, type, ids,
 * count, tab, order and state. RealMoneyItemParamSet pairs an array of them with a Version number.
 */
using System;
using UnityEngine;


[Serializable]
public class RealMoneyItemParam {
  public int id;
  public string name = string.Empty;
  public string image_url = string.Empty;
  public string description = string.Empty;
  public int price;
  public int apple_price;
  public int rm_item_type;
  public int item_id;
  public int num;
  public int tab;
  public int order;
  public int state;
}

[Serializable]
public class RealMoneyItemParamSet {
  // バージョン管理用
  public int Version;

  public RealMoneyItemParam[] Array;
}
