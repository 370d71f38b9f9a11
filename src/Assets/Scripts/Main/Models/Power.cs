/*
 * Keeps a static registry of power records keyed by id, filled from PowerParam objects. InitData
 * seeds a blank record for id 0 and passes each param to UpdateParam. UpdateParam creates a record
 * the first time an id appears and on later calls overwrites its effect image, caption and
 * effect-other flag. ID returns the record for an id, or the id-0 record on a miss; if id 0 was
 * never stored, a miss throws KeyNotFoundException, so InitData must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using Unlight;

namespace Unlight.Models
{
	/// <summary>
	/// パワー用エフェクトの説明等を備えたパワーのモデル
	/// </summary>
	public class Power
	{
		/// <summary>
		/// パワーのIdからPowerモデルへのマッピングを保持する辞書
		/// </summary>
		static private Dictionary<int, Power> __powers = new Dictionary<int, Power>();
		
		public Power(int i)
    {
      id = i;
    }

    private int id;
    private bool effectOther = false;
    private string effectImage = string.Empty;
    private string caption = string.Empty;


    public string EffectImage
    {
      set { effectImage = value; }
      get { return effectImage; }
    }


    public string Caption
    {
      set { caption = value; }
      get { return caption; }
    }

    public bool EffectOther
    {
      get { return effectOther; }
      private set { effectOther = value; }
    }

		/// <summary>
		/// 一つのパラメーターを用いて、パワーのフィールドを書き換える
		/// </summary>
		/// <param name='param'>
		/// Parameter.
		/// </param>
		public static void UpdateParam(PowerParam param)
    {
      if (!__powers.ContainsKey(param.id))
      {
        __powers[param.id] = new Power(param.id);
      }
      __powers[param.id].effectImage = param.effect_image;
      __powers[param.id].caption = param.caption;
      __powers[param.id].effectOther = param.effect_other;
    }
		
		/// <summary>
		/// パラメーター群を用いて初期化
		/// </summary>
		/// <param name='data'>
		/// Data.
		/// </param>
    public static void InitData(PowerParam[] data)
    {
      // The dictionary is not cleared, so records from earlier data survive, and a param with id 0
      // overwrites this blank record's fields.
      __powers[0] = new Power(0);
      foreach (PowerParam p in data)
      {
        UpdateParam(p);
      }
    }
    
		/// <summary>
		/// idに対応するPowerを返却する。存在しない場合はid 0のPowerを返す
		/// </summary>
		/// <returns>
		/// Power.
		/// </returns>
		/// <param name='id'>
		/// Identifier.
		/// </param>
    public static Power ID(int id)
    {
      if (!__powers.ContainsKey(id))
      {
        return __powers[0];
      }
      return __powers[id];
    }
  }
}
