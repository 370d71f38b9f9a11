using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unlight.Models
{
	public class OtherAvatar : IAvatarParts
	{
		/// <summary>
		/// Shared cache of every avatar seen, keyed by avatar id. Entries are never removed.
		/// </summary>
		private static Dictionary<int, OtherAvatar> __avatars = new Dictionary<int, OtherAvatar> ();

		public enum State
		{
			Ignore,
			Loading,
			Loaded,
			Error
		}

		private int id;
		public string Name { get { return this.name; } set { this.name = value; } }

		private string name;
		public int Rank { get { return this.rank; } set { this.rank = value; } }
		public int BattlePoint { get { return this.battlePoint; } set { this.battlePoint = value; } }

		bool isMyAvatar = false;
		public bool IsMyAvatar { get { return this.isMyAvatar; } set { this.isMyAvatar = value; } }
		State nowState;
		public State NowState { get { return this.nowState; } set { this.nowState = value; } }

		private int rank;
		public List<AvatarPart> PartsSet { get { return this.partsSet; } set { this.partsSet = value; } }

		private int battlePoint;

		private List<AvatarPart> partsSet = new List<AvatarPart> ();

		public bool IsLoaded { get { return this.NowState == State.Loaded; } }


		// Constructors
		public OtherAvatar (int i)
		{
			// The player or its avatar may not exist yet. In that case this avatar counts as
			// someone else's until UpdateParam matches the name.
			if (Player.Instance != null && Player.Instance.Avatar != null) {
				isMyAvatar = i == Player.Instance.Avatar.ID;
			}
			this.id = i;
		}

		// Accessors
		public static OtherAvatar GetOtherAvatar (int i)
		{
			// Unlike GetOtherAvatarInfo, this never creates an entry or sends a request.
			return __avatars.ContainsKey (i) ? __avatars [i] : null;
		}

		public static OtherAvatar GetOtherAvatarInfo (int i)
		{
			OtherAvatar oa = GetOtherAvatar (i);
			if (oa == null) {
				oa = new OtherAvatar (i);
				__avatars.Add (i, oa);

			}
			// Returns at once. Any state other than Loaded, Error included, sends a fresh request
			// on every call, and the data arrives later through UpdateParam.
			if (oa.nowState != State.Loaded) {
				oa.nowState = State.Loading;
				DataServer.Instance.getOtherAvatarInfo (i);
			}
				
			return oa;
		}

		public static void UpdateParam (int i, string name, int rank, int[] partsSet, bool cache = false)
		{
			OtherAvatar oa = GetOtherAvatar (i);
			// Data can arrive for an id that was never requested, so the entry is created here
			// too.
			if (oa == null) {
				oa = new OtherAvatar (i);
				__avatars.Add (i, oa);
			}
			oa.Name = name;
			oa.Rank = rank;
			oa.PartsSet.Clear ();
			// IsMyAvatar is only ever set to true here; it is never cleared.
			if (name == Player.Instance.Avatar.Name) {
				oa.IsMyAvatar = true;
			}
			foreach (int p in partsSet) {
				oa.PartsSet.Add(AvatarPart.ID (p));
			}
			PartsTypeComparer pc = new PartsTypeComparer ();
			oa.PartsSet.Sort (pc);
			oa.NowState = State.Loaded;
		}

		public List<AvatarPart> GetEquipedParts ()
		{
			// The player's own avatar reads its current equipment, not the cached list.
			if (isMyAvatar) {
				return Player.Instance.Avatar.GetEquipedParts ();
			} else {
				return partsSet;
			}
		}

		public List<AvatarPartInventory> GetEquipedPartInvs ()
		{
			if (isMyAvatar) {
				return Player.Instance.Avatar.GetEquipedPartInvs ();
			} else {
				// Inventory entries exist only for the player's own avatar.
				return null;
			}
		}

	}

	public class PartsTypeComparer : IComparer<AvatarPart>
	{
		public int Compare (AvatarPart x, AvatarPart y)
		{
			// Sorts descending by Type: y minus x puts larger types first.
			return y.Type - x.Type;
		}
	}

	public class PartsInventryTypeComparer : IComparer<AvatarPartInventory>
	{
		public int Compare (AvatarPartInventory x, AvatarPartInventory y)
		{
			return y.AvatarPart.Type - x.AvatarPart.Type;
		}
	}

	public class PartsInventryPartsIDComparer : IComparer<AvatarPartInventory>
	{
		public int Compare (AvatarPartInventory x, AvatarPartInventory y)
		{
			return y.AvatarPart.PartsID - x.AvatarPart.PartsID;
		}
	}
}
