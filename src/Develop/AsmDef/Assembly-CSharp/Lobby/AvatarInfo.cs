/*
 * Shows the avatar's name, rank and two gem counts in UI Text fields, converting the numbers to
 * strings. Start only waits until Player reports AvatarReady and then ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Unlight.Models;
using System.Collections;
namespace View
{
    namespace Lobby
    {
        public class AvatarInfo : MonoBehaviour
        {
            [SerializeField]
            Text Name;
            [SerializeField]
            Text RankNum;
            [SerializeField]
            private Text Gems;

            [SerializeField]
            private Text Rgems;

            /// <summary>
            /// The loop yields one frame at a time while polling the player state. It does nothing
            /// after the state is reached.
            /// </summary>
            IEnumerator Start()
            {
                while (Player.Instance.GetState() != PlayerState.AvatarReady)
                {
                    yield return null;
                }
            }

            public void SetAvatarInfo(string name, int rank)
            {
                Name.text = name;
                RankNum.text = rank.ToString();
            }
            public void SetGems(int gems)
            {
                Gems.text = gems.ToString();
            }

            public void SetRGems(int rgems)
            {
                Rgems.text =rgems.ToString();
            }
        }
    }
}
