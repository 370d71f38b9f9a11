/*
 * Holds one avatar's progress record for an achievement. The constructor copies the param fields,
 * resolves the definition through Achievement.ID, and registers itself in a static map by Id,
 * replacing any earlier record with the same Id. If definitions are not loaded yet, Achievement
 * falls back to the id 0 entry or null.
 */
using System;
using System.Collections.Generic;

namespace Unlight.Models
{
	[System.SerializableAttribute]
	public class AchievementInventory : BaseModel
	{
		private static Dictionary<int, AchievementInventory> __achievementInventories = new Dictionary<int, AchievementInventory>();

		public int Id { get; set; }
		public int AvatarId { get; set; }
		public int AchievementId { get; set; }
		public int State { get; set; }
		public int Progress { get; set; }
		public DateTime EndAt { get; set; }

		public Achievement Achievement { get; set; }

		public AchievementInventory (Unlight.Models.AchievementInventoryParam param)
		{
			this.Id = param.Id;
			this.AvatarId = param.AvatarId;
			this.AchievementId = param.AchievementId;
			this.State = param.State;
			this.Progress = param.Progress;
			this.EndAt = param.EndAt;
			this.Achievement = Unlight.Models.Achievement.ID (this.AchievementId);

			__achievementInventories[param.Id] = this;
		}

		/// <summary>
		/// Returns the shared dictionary itself, so changes made to it affect the registry.
		/// </summary>
		public static Dictionary<int, AchievementInventory> GetAchivementInventories(){
			return __achievementInventories;
		}
	}
}
