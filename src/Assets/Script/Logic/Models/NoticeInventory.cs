/*
 * Tracks notice inventory entries in a static dictionary keyed by inventory id. A
 * NoticeInventoryParam parses the raw expiry string, and the NoticeInventory constructor copies
 * the parameter's values and registers itself, replacing any earlier entry with the same id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unlight.Models
{
	[Serializable]
	public class NoticeInventory : BaseModel
	{
		public NoticeInventory (NoticeInventoryParam param)
		{
			this.InventoryID = param.InventoryID;
			this.NoticeID = param.NoticeID;
			this.Readed = param.Readed;
			this.BeforeAvatarID = param.BeforeAvatarID;
			this.ExpireDate = param.ExpireDate;
			this.Notice = param.Notice;
			__noticeInventories [param.InventoryID] = this;

		}

		private static Dictionary<int, NoticeInventory> __noticeInventories = new Dictionary<int, NoticeInventory> ();
		public int InventoryID { get; set; }

		public int NoticeID { get; set; }

		public int Readed { get; set; }

		public int BeforeAvatarID { get; set; }

		public DateTime ExpireDate { get; set; }

		public Notice Notice{ get; set; }

		public static Dictionary<int, NoticeInventory> GetNoticeInventories ()
		{
			// Returns the live dictionary, not a copy, so callers see later registrations and can
			// change its contents.
			return __noticeInventories;
		}

		public void UpdateNoticeReaded(int readed = 1) {
			this.Readed = readed;
		}
	}

	public class NoticeInventoryParam
	{
		public int InventoryID;

		public int NoticeID;

		public int Readed;

		public int BeforeAvatarID;

		public DateTime ExpireDate;

		public Notice Notice;

		public  NoticeInventoryParam (int invId, int noticeId, int readed, string expireDate, int beforeAvatarId, Notice n)
		{
			this.InventoryID = invId;
			this.NoticeID = noticeId;
			this.Notice = n;
			this.Readed = readed;
			// The parse result is ignored, so an unparsable string leaves ExpireDate at
			// DateTime.MinValue; a string without an offset is read as UTC and converted to local
			// time.
			StringToDatetime (expireDate, out this.ExpireDate);
			this.BeforeAvatarID = beforeAvatarId;
			this.Notice = n;
		}

		private static bool StringToDatetime (string utcDatestring, out DateTime dateTime)
		{
			utcDatestring = utcDatestring.Replace ("UTC", string.Empty);
			return DateTime.TryParse (utcDatestring.Replace ("UTC", string.Empty), null, System.Globalization.DateTimeStyles.AssumeUniversal, out dateTime);
		}
	}
}
