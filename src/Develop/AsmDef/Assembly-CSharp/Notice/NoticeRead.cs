/*
 * Shows a news image loaded from a URL with WWW, or hides the image when the URL is empty. Either
 * way it scrolls the view back to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NoticeRead : MonoBehaviour {

	[SerializeField]
	public GameObject LoadingIndicator;

	[SerializeField]
	public Image NewsImage;

	[SerializeField]
	public ScrollRect scrollRect;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void LoadWWWImage(string url){
		// An empty URL skips the download; a null URL would throw on Length.
		if(0 < url.Length){
			StartCoroutine(LoadStart(url));
		}else{
			NewsImage.gameObject.SetActive(false);

			// A vertical normalized position of 1 is the top of the scroll view.
			scrollRect.verticalNormalizedPosition = 1f;
		}
	}

	IEnumerator LoadStart(string url){
		WWW www = new WWW(url);
		// Yielding the WWW object pauses the coroutine until the download finishes.
		yield return www;
		var texture = www.textureNonReadable;
		// The sprite covers the whole texture, with its pivot at the bottom-left corner
		// (Vector2.zero).
		NewsImage.sprite = UnityEngine.Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), Vector2.zero);
		NewsImage.gameObject.SetActive(true);

		scrollRect.verticalNormalizedPosition = 1f;
	}
}
