/*
 * Stores a character's scripted lines grouped by event kind and picks one to show when a game
 * event happens. SetTalk files each Talk into one of twelve lists by its Kind. The Get…Talk
 * methods either scan one list for talks whose arguments fit the event or pick one at random.
 * Every candidate goes through GetTalkContent, which checks a history shared by all instances, so
 * a line said recently by any character comes back as an empty string. An empty return means no
 * line fits or the fitting one was said recently.
 */
using System;
using System.Runtime;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace Unlight.Models
{
	public class TalkKindSet
	{
		private int characterID;
		/// <summary>
		/// Index i holds the list for Talk.Kind i, in the constructor's order: 0 openCard, 1
		/// getCard, 2 updateEnemyHP, 3 updateAvatarHP, and so on up to 11 game_info.
		/// </summary>
		private List<Talk>[] kindSet;
		/// <summary>
		/// Static, so the recent-line history is shared by every character's set, not kept per
		/// character.
		/// </summary>
		private static List<Talk> __history = new List<Talk>();
		/// <summary>
		/// Trimming happens only once the history holds more than this, so it caps at six entries:
		/// at six, the oldest is dropped and the new one added.
		/// </summary>
		private static int __historySize = 5;
		private System.Random rand;
		
		private List<Talk> openCard = new List<Talk>();
		private List<Talk> getCard = new List<Talk>();
		private List<Talk> updateEnemyHP = new List<Talk>();
		private List<Talk> updateAvatarHP = new List<Talk>();
		private List<Talk> updateTurn = new List<Talk>();
		private List<Talk> result = new List<Talk>();
		private List<Talk> login = new List<Talk>();
		private List<Talk> defeat = new List<Talk>();
		private List<Talk> buff = new List<Talk>();
		private List<Talk> start = new List<Talk>();
		private List<Talk> turn_alert = new List<Talk>();
		private List<Talk> game_info = new List<Talk>();
		
		
		public TalkKindSet(int cid)
		{
			this.characterID = cid;
			this.kindSet = new List<Talk>[] {openCard, getCard, updateEnemyHP, updateAvatarHP, updateTurn, result, login, defeat, buff, start, turn_alert, game_info};
			this.rand = new System.Random();
		}
		
		public void SetTalk(Talk t)
		{
			// A Kind of 12 or more has no list, so the talk is dropped without notice.
			if (t.Kind < 12)
			this.kindSet[t.Kind].Add(t);
		}
		
		/// <summary>
		/// OpenCard
		/// </summary>
		/// <returns> Argument = TableCardID </returns>
		public string GetOpenCardTalk(int cid)
		{
			string result = String.Empty;
			// Every matching talk goes through GetTalkContent in turn, so the last match decides
			// the result, and earlier matches are still written to the history.
			for (int i=0; i<openCard.Count; i++)
			{
				if (openCard[i].TalkArgs == null) Debugger.LogFatalError("Talk Data Error. Argument Invalid.");
				else if (openCard[i].TalkArgs.TableCardID == cid)
				{
					result = this.GetTalkContent(openCard[i]);
				}
			}
			return result;
		}
		
		/// <summary>
		/// GetCard
		/// </summary>
		public string GetGotCardTalk(int cid)
		{
			string result = string.Empty;
			for (int i=0; i<getCard.Count; i++)
			{
				if (getCard[i].TalkArgs == null) Debugger.LogFatalError("Talk Data Error. Argument Invalid.ID:", getCard[i].Content);
				else if (getCard[i].TalkArgs.GotCardID == cid)
				{
					result =  this.GetTalkContent(getCard[i]);
				}
			}
			return result;
		}
		
		/// <summary>
		/// UpdateEnemyHP
		/// </summary>
		public string GetUpdateEnemyHPTalk(int hpDelta, int hpRemain)
		{
			string result = string.Empty;
			for (int i=0; i<updateEnemyHP.Count; i++)
			{
			  // The sign of DamageNum picks the rule: positive means a minimum damage dealt (5
			  // matches hpDelta 5 or more), zero or negative means a remaining-HP ceiling (-3
			  // matches hpRemain 3 or less).
			  if (updateEnemyHP[i].TalkArgs.DamageNum > 0)
			  {
			    if (updateEnemyHP[i].TalkArgs.DamageNum <= hpDelta)
			      result =  this.GetTalkContent(updateEnemyHP[i]);
			  }
				else if (-updateEnemyHP[i].TalkArgs.DamageNum >= hpRemain)
				{
					result =  this.GetTalkContent(updateEnemyHP[i]);
				}
			}
			return result;
		}
		
		
		/// <summary>
		/// UpdateAvatarHP
		/// </summary>
		public string GetUpdateAvatarDamageTalk(int attack)
		{
			string result = string.Empty;
			for (int i=0; i<updateAvatarHP.Count; i++)
			{
				if (updateAvatarHP[i].TalkArgs == null) Debugger.LogFatalError("Talk Data Error. Argument Invalid.ID:", updateAvatarHP[i].Content);
				else if (updateAvatarHP[i].TalkArgs.AttackNum > 0 && updateAvatarHP[i].TalkArgs.AttackNum <= attack)
				{
					result =  this.GetTalkContent(updateAvatarHP[i]);
				}
			}
			return result;
		}
		
		/// <summary>
		/// UpdateAvatarHP
		/// </summary>
		public string GetUpdateAvatarHPTalk(int hpRemain)
		{
			string result = string.Empty;
			for (int i=0; i<updateAvatarHP.Count; i++)
			{
				if (updateAvatarHP[i].TalkArgs == null) Debugger.LogFatalError("Talk Data Error. Argument Invalid.ID:", updateAvatarHP[i].Content);
				else if (updateAvatarHP[i].TalkArgs.AttackNum <= 0 && -updateAvatarHP[i].TalkArgs.AttackNum >= hpRemain)
				{
					result =  this.GetTalkContent(updateAvatarHP[i]);
				}
			}
			return result;
		}
		/// <summary>
		/// Result
		/// </summary>
		public string GetResultTalk(int r)
		{
			string result = string.Empty;
			for (int i=0; i<this.result.Count; i++)
			{
				if (this.result[i].TalkArgs.ResultType == r)
				{
					result =  this.GetTalkContent(this.result[i]);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Login
		/// </summary>
		public string GetLoginTalk(int cid)
		{
			string result = string.Empty;
			if (this.login.Count > 0)
			{
				// The random choice happens before the history check, so a recently said line
				// gives an empty string rather than another try.
				result = this.GetTalkContent(this.login[rand.Next(this.login.Count)]);
			}
			return result;
		
		}
		
		public string GetDefeatTalk(int cid)
		{
			string result = string.Empty;
			for (int i=0; i<this.defeat.Count; i++)
			{
				if (this.defeat[i].TalkArgs == null) Debugger.LogFatalError("Talk Data Error. Argument Invalid.ID:", this.defeat[i].Content);
				else{
					// DefeatID 0 is a generic fallback, and it is taken only while nothing has
					// matched yet.
					if (this.defeat[i].TalkArgs.DefeatID == 0 && result == string.Empty)
					{
						result = this.GetTalkContent(this.defeat[i]);
					}
					// A talk for this exact defeat ID replaces the fallback, but only if it passes
					// the history check and so is not empty.
					if (this.defeat[i].TalkArgs.DefeatID == cid)
					{
						string cached = this.GetTalkContent(this.defeat[i]);
						if (cached != string.Empty) result = cached;
					}
				}
			}
			return result;
		}
		
		
		public string GetBuffTalk(int r)
		{
			string result = string.Empty;
			for (int i=0; i<this.buff.Count; i++)
			{
				if (this.buff[i].TalkArgs.BuffID == r)
				{
					result =  this.GetTalkContent(this.buff[i]);
				}
			}
			return result;
		}
		
		public string GetStartTalk()
		{
			string result = string.Empty;
			if (this.start.Count > 0)
			{
				result = this.GetTalkContent(this.start[rand.Next(this.start.Count)]);
			}
			return result;
		}
		
		private string GetTalkContent(Talk t)
		{
			
			return this.CheckHistory(t) ? t.Content : String.Empty;
		}
		
		private bool CheckHistory(Talk t)
		{
			
			// IndexOf compares by Talk's equality, and a talk already in the history is neither
			// said again nor added again.
			bool result = __history.IndexOf(t) < 0;
			if (result)
			{
				if (__history.Count > __historySize) __history.RemoveAt(0);
				__history.Add(t);
			}
			return result;
		}
		
	}
}
