/*
 * Keeps a static registry of achievement definitions keyed by id. InitData and UpdateParam create
 * or overwrite entries from AchievementParam and rebuild each entry's NoticeTreasure list from its
 * treasure code. ID looks an entry up, falling back to the id 0 entry or null. Caption returns the
 * stored caption with the day reset time filled in.
 */
using System;
using System.Collections.Generic;

namespace Unlight.Models
{
	[System.SerializableAttribute]
	public class Achievement : BaseModel
	{
		
		/// <summary>
		/// Shared by every caller; entries are updated in place and never removed, so references
		/// already handed out stay current.
		/// </summary>
		private static Dictionary<int, Achievement> __achievements = new Dictionary<int, Achievement>();

		private int id = 0;
		private int kind = 0;
		private int group = 0;
		private string name = string.Empty;
		private int progress = 0;
		private int progressDefalt = 0;
		private bool isAlways = false;
		private string caption = string.Empty;
		private string appearCond = string.Empty;
		private string finishCond = string.Empty;
		private string vanishCond = string.Empty;
		private string treasureCode = string.Empty;
		private string nextIdSet = string.Empty;
		private List<NoticeTreasure> treasures = new List<NoticeTreasure>();
		const string DateFormat = @"yyyy\/MM\/dd HH: mm";

		public List<NoticeTreasure> Treasures
		{
			get { 
				return treasures;
			}
		}

		public int Id
		{
			get{
				return id;
			}
		}

		public int Kind
		{
			get{
				return kind;
			}
		}

		public int Group
		{
			get{
				return group;
			}
		}

		public string Name
		{
			get{
				return name;
			}
		}
		public int Pogress
		{
			get{
				return progress;
			}
		}
		public int PogressDefalt
		{
			get{
				return progressDefalt;
			}
		}
		public bool IsAlways
		{
			get{
				return isAlways;
			}
		}
		/// <summary>
		/// 表示用のメッセージ
		/// </summary>
		public string Caption
		{
			get{
				return getCaption();
			}
		}
		public string AppearCond
		{
			get{
				return appearCond;
			}
		}
		public string FinishCond
		{
			get{
				return finishCond;
			}
		}
		public string VanishCond
		{
			get{
				return vanishCond;
			}
		}
		public string TreasureCode
		{
			get{
				return treasureCode;
			}
		}
		public string NextIdSet
		{
			get{
				return nextIdSet;
			}
		}

		/// <summary>
		/// IDをもとに実績を得る。無ければID 0の実績を返す
		/// </summary>
		/// <param name="id">Id.</param>
		public static Achievement ID(int id)
		{
			if (__achievements.ContainsKey(id))
				return __achievements[id];
			// Unknown ids give the id 0 entry if one exists, otherwise null.
			return __achievements.ContainsKey(0)? __achievements[0] : null;
		}

		private string getCaption()
		{
			DateTime dt;
			// The time string is read as UTC on the current day and converted to local time, so
			// 19:00 UTC shows as 04: 00 under UTC+9.
			DateTime.TryParse("19:00:00 UTC".Replace("UTC", string.Empty), null, System.Globalization.DateTimeStyles.AssumeUniversal, out dt);
			string timeStr = dt.ToString(DateFormat);
			return caption.Replace("__DAY_RESET_TIME__", timeStr);
		}

		/// <summary>
		/// The tCode argument is not read; this parses the treasureCode field, so that field must
		/// be set first. Entries are split by '|' and fields by '+', so "1+5+2|4+0+10" gives two
		/// treasures. Entries with fewer than three fields are skipped, and non-numeric fields make
		/// int.Parse throw.
		/// </summary>
		private void setTresure(string tCode)
		{
			treasures.Clear();
			string[] temp = treasureCode.Split('|');
			for (int i = 0; i < temp.Length; i++) 
			{
				string[] idpair = temp [i].Split ('+');
				if (idpair.Length >= 3) {
					NoticeTreasure treasure = new NoticeTreasure (int.Parse (idpair [0]), int.Parse (idpair [1]), int.Parse (idpair [2]));
					treasures.Add (treasure);
				}
			}
		}


		public static void InitData(AchievementParam[] data)
		{
			Debugger.LogBlue ("InitData:", data);
			foreach (AchievementParam param in data) {
				UpdateParam (param);
			}
		}


		public static void UpdateParam(AchievementParam param)
		{
			
			// Existing entries are reused, so a repeated id overwrites its fields instead of
			// adding a duplicate.
			if (!__achievements.ContainsKey (param.id)) {
				__achievements [param.id] = new Achievement ();
			}

			__achievements [param.id].id = param.id;
			__achievements [param.id].kind = param.kind;
			__achievements [param.id].group = param.group;
			__achievements [param.id].progress = param.progress;
			__achievements [param.id].progressDefalt = param.progressDefalt;
			__achievements [param.id].isAlways = param.isAlways;
			__achievements [param.id].name = param.name;
			__achievements [param.id].caption = param.caption;
			__achievements [param.id].appearCond = param.appearCond;
			__achievements [param.id].finishCond = param.finishCond;
			__achievements [param.id].vanishCond = param.vanishCond;
			__achievements [param.id].treasureCode = param.treasure;
			__achievements [param.id].setTresure(param.treasure);
			__achievements [param.id].nextIdSet = param.nextIdSet;

		}

	}
}
