/*
 * Carries one achievement inventory record and turns the end time text into a DateTime. An empty
 * string means no end and becomes DateTime.MaxValue. Otherwise the text, with any UTC marker
 * removed, is parsed as universal time, and text that fails to parse leaves EndAt at
 * DateTime.MinValue.
 */
using System;

namespace Unlight.Models
{
	public class AchievementInventoryParam
	{
		public int Id;
		public int AvatarId;
		public int AchievementId;
		public int State;
		public int Progress;
		public DateTime EndAt;
		public Achievement Achievement;

		public AchievementInventoryParam(int id, int avatarId, int achievementId, int state, int progress, String endAt, Achievement a)
		{
			this.Id = id;
			this.AvatarId = avatarId;
			this.AchievementId = achievementId;
			this.State = state;
			this.Progress = progress;

			if (endAt == string.Empty)
				this.EndAt = DateTime.MaxValue;
			else
				StringToDatetime(endAt, out EndAt);

			this.Achievement = a;
		}

		static bool StringToDatetime(string utcDatestring, out DateTime dateTime)
		{
			utcDatestring = utcDatestring.Replace ("UTC", string.Empty);
			return DateTime.TryParse(utcDatestring.Replace ("UTC", string.Empty), null, System.Globalization.DateTimeStyles.AssumeUniversal, out dateTime);
		}
	}

}
