/*
 * Holds one achievement reward: a type, an id and an amount. The constructor picks the icon: type
 * 4 gets the gem icon, and type 1 gets card art chosen by whether Card.ID(id) is rare. Any other
 * type leaves the sprite null.
 */
namespace Unlight.Models
{
	public class AchievementReward
	{
		private int tgType;
		private int id;
		private int num;
		private UnityEngine.Sprite sprite;

		public AchievementReward(int tgType, int id, int num)
		{
			this.tgType = tgType;
			this.id = id;
			this.num = num;
			if (tgType == 4) {
				sprite = SpriteManager.Instance.GetSprite ("UI_item_gem");
			} else if (tgType == 1) {
				if (Card.ID (id).IsRare) {
					sprite = SpriteManager.Instance.GetSprite ("UI_item_card_a");
				} else {
					sprite = SpriteManager.Instance.GetSprite ("UI_item_card_b");
				}
			}
		}

		public int TGType
		{
			get{
				return tgType;
			}
		}

		public int ID
		{
			get{
				return id;
			}
		}

		public int NUM
		{
			get{
				return num;
			}
		}

		public UnityEngine.Sprite Sprite
		{
			get{
				return sprite;
			}
		}
	}
}
