/*
 * Stores one character's level, points and story progress for an avatar; the level keeps its raw
 * value when set but is clamped on every read.
 */
using UnityEngine;

namespace Unlight.Models
{
    /// <summary>
    /// キャラクター経験値管理メソッドを持つクラス
    /// </summary>
    public class CharacterLevel
    {
        int storyNum;
        int charaPoint;
        int charaLv = 1;
        public CharacterLevel()
        {
        }
        public int CharaPoint
        {
            get { return this.charaPoint; }
            set { this.charaPoint = value; }
        }
         
        public int StoryNum
        {
            get { return storyNum; }
            set { storyNum = value; }
        }
        public int CharaLv
        {
            get
            {
                // With an 11-entry table, a stored 15 reads as 10 and a 0 reads as 1; the clamped
                // value is also written back.
                charaLv = Mathf.Clamp( charaLv, 1, Const.CharaLevelExpTable.Length -1 );
                return this.charaLv;
            }
            set
            {
                this.charaLv = value;
            }
        }
    }
}
