using UnityEngine;

public class CharactorThumbnail : MonoBehaviour {

    Sprite[] sprites;

    static CharactorThumbnail instance;
    public static CharactorThumbnail Instance { get { return instance; } }

    int charactorId = 0;

    // Use this for initialization
    void Start () {
        // Instance stays null until this object's Start has run.
        instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// キャラ画像の取得
    /// </summary>
    public Sprite GetSprite(int charaId = 0) {
        // Ids are zero-padded to three digits: 7 gives "007", while 1234 stays "1234".
        return SpriteManager.Instance.GetSprite(string.Format("{0:D3}", charaId));
    }
}
