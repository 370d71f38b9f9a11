/*
 * Draws an avatar from a set of parts, either as separate UI images or as one captured sprite.
 * Each SetAvatar call first runs ClearAvatar, which replaces the avatarView container. AddParts
 * then creates hidden sprite renderers under it, and SpriteRendererToImage copies them into Image
 * components in sorting order. When merging, the UImerge coroutine waits for MergeUI, captures the
 * container into one sprite, and fades it in. OK turns true once either path has finished, and
 * GetFaceIcon crops from the merged sprite.
 */
#region
using System.Collections;
using DG.Tweening;
using Unlight;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
#endregion

public class AvatarImage : MonoBehaviour
{
	#region constants
	/// <summary>
	/// avatarView is scaled up by this factor once its parts have become UI images.
	/// </summary>
	private static readonly float ImageScale = 100;
	#endregion

	#region inspector fields
	[SerializeField]
	private Vector3 avatarOffset = Vector3.zero;
	/// <summary>
	/// When false, the merged result is shown through a SpriteRenderer added in UImerge instead of
	/// through the Image.
	/// </summary>
	[SerializeField, Tooltip("UI上で表示してるか、ワールド座標上で表示してるか")]
	private bool UI = true;
	#endregion

	#region 古いシステムで使われてる変数
	/// <summary>
	/// True once the current avatar is fully built. After merging, that is when the capture has
	/// finished.
	/// </summary>
	public bool OK
	{
		get { return ok; }
	}

	public Sprite AvatarSprite
	{
		get { return avatarMergeImage.sprite; }
	}
	#endregion
	#region fields
	private Transform avatarView;
	private RectTransform rect;
	private bool ok;
	private Image avatarMergeImage;
	#endregion

	#region overriden methods
	// Use this for initialization
	void Start()
	{
	}
	#endregion

	#region public explicit methods

	/// <summary>
	/// スプライト指定アバターセット
	/// </summary>
	/// <param name="avatarSprite"></param>
	public void SetAvatar(Sprite avatarSprite)
	{
		// The supplied sprite goes into a new merge image at its native size, with no parts or
		// capture involved.
		ClearAvatar();
		CreateAvatarMergeImage();
		avatarMergeImage.sprite = avatarSprite;
		avatarMergeImage.SetNativeSize();
	}

	/// <summary>
	/// アバターセット
	/// </summary>
	/// <param name="avatar"></param>
	public void SetAvatar(IAvatarParts avatar)
	{
		ClearAvatar();
		if (avatar != null) AddParts(avatar.GetEquipedParts().ToArray());
		SpriteRendererToImage();
	}

	public void SetAvatarNoMerge(IAvatarParts avatar)
	{
		ClearAvatar();
		if (avatar != null) AddParts(avatar.GetEquipedParts().ToArray());
		SpriteRendererToImage(false);
	}

	public void ImageEnable(bool b)
	{
		avatarMergeImage.enabled = b;
	}

	/// <summary>
	/// アバターセット
	/// </summary>
	/// <param name="idSet"></param>
	public void SetAvatar(int[] idSet)
	{
		ClearAvatar();
		foreach (int id in idSet)
		{
			AddParts(id);
		}
		SpriteRendererToImage();
	}

	/// <summary>
	/// アバター消去
	/// </summary>
	public void ClearAvatar()
	{
		// A capture still in progress for the old container detects the destroyed objects and
		// stops.
		if (avatarView != null)
		{
			Destroy(avatarView.gameObject);
		}
		if (avatarMergeImage != null)
		{
			Destroy(avatarMergeImage.gameObject);
		}
		//アバター位置初期化
		avatarView = new GameObject("avatarView", typeof(RectTransform)).transform;
		avatarView.SetParent(transform, false);
		avatarView.localPosition = avatarOffset;
	}
	#endregion

	#region private methods

	/// <summary>
	/// スプライトレンダラーをイメージに変換する。
	/// </summary>
	private void SpriteRendererToImage(bool bMerge = true)
	{
		//矩形調整
		var spRenderers = avatarView.GetComponentsInChildren<SpriteRenderer>();
		//order順
		spRenderers = spRenderers.OrderBy(s => -s.sortingOrder).ToArray();
		// OK stays false while conversion or merging is pending.
		ok = false;
		for (int i = 0; i < spRenderers.Length; ++i)
		{
			var current = spRenderers[i];
			var image = current.gameObject.AddComponent<Image>();
			image.sprite = current.sprite;
			image.color = current.color;
			image.material = current.material;
			current.enabled = false;
			//描画対象から外すが・・・
			image.raycastTarget = false;
			// Parts are visited from the highest sortingOrder down, and each is moved to the front
			// of the siblings. With orders 3 and 1, part 1 ends up first, so it is drawn under
			// part 3.
			current.transform.SetSiblingIndex(0);
		}
		//スケーリング
		avatarView.localScale = Vector3.one*ImageScale;
		if (bMerge)
			//UIを結合させる
			SteadMonoBehaviour.StartSteadCoroutine(UImerge());
		else
			ok = true;
	}

	private void CreateAvatarMergeImage()
	{
		//UI↓に移動
		avatarMergeImage = new GameObject("RenderAvatarImage", typeof(RectTransform)).AddComponent<Image>();
		avatarMergeImage.raycastTarget = false;
		// Parented without worldPositionStays false, so the local position and scale are set
		// explicitly afterwards.
		avatarMergeImage.transform.SetParent(transform);
		avatarMergeImage.transform.localPosition = Vector3.zero;
		avatarMergeImage.transform.localScale = Vector3.one;

		if (avatarView != null)
		{
			avatarMergeImage.transform.localPosition = avatarView.transform.localPosition;
		}
	}

	private IEnumerator UImerge()
	{
		avatarView.gameObject.SetActive(false);
		CreateAvatarMergeImage();
		// Local copies let the coroutine notice if ClearAvatar destroys or replaces these objects
		// during the waits.
		var view = avatarView;
		var mergeImage = avatarMergeImage;
		//結合対象
		var c = mergeImage.color;
		c.a = 0;
		mergeImage.color = c;
		// The merge image starts fully transparent and is faded in after capture.
		yield return 0;

		while (MergeUI.Instance.IsBusy)
		{
			//暇になるまで待つ
			yield return 0;
		}
		if (view == null || mergeImage == null) yield break;
		//サイズ調整
		var pos = view.transform.localPosition;

		MergeUI.Instance.SetTextureSize(600);
		//キャプチャ開始
		yield return StartCoroutine(MergeUI.Instance.UICapture(view.gameObject));
		yield return 0;

		//MergeUI.Instance用のアバターを破棄
		Destroy(view.gameObject);
		// The field is cleared only if no newer avatar has replaced this container.
		if (avatarView == view) avatarView = null;

		//キャプチャ結果取得
		mergeImage.sprite = MergeUI.Instance.GetSprite();
		mergeImage.SetNativeSize();
		//それに応じて座標を調整
		mergeImage.transform.localPosition = pos;
		mergeImage.transform.localScale = Vector3.one;

		c.a = 1;

		if (!UI)
		{
			//UI上で表示してるのでワールド座標上での表示に使うものを生成
			//結合したイメージをスプライトレンダラにして表示
			var renderer = mergeImage.gameObject.AddComponent<SpriteRenderer>();
			renderer.sprite = mergeImage.sprite;
			mergeImage.enabled = false;
			renderer.DOColor(c, 0.2f);
		}
		else
		{
			mergeImage.DOColor(c, 0.2f);
		}

		ok = true;
	}

	/// <summary>
	/// 部品追加
	/// </summary>
	/// <param name="ap"></param>
	private void AddParts(AvatarPart ap)
	{
		//画像指定のエラー修正
		string bodyAtr = "", partsName = "";
		// "a|b+c" gives the prefix "a" and pieces "b" and "c", each created as its own renderer. A
		// string without "|" is used whole as the piece list.
		string[] imageName = ap.Image.Split('|');
		try
		{
			if (imageName.Length > 1)
			{
				bodyAtr = imageName[0];
				partsName = imageName[1];
			}
			else
			{
				partsName = imageName[0];
			}

			string[] equipparts = partsName.Split('+');
			for (int i = 0; i < equipparts.Length; i++)
			{
				var createSprParts =AvatarPartsManager.Instance.CreateAvatarParts(equipparts[i]);
				if (createSprParts != null)
				{
					createSprParts.transform.SetParent(avatarView, false);
					createSprParts.color = ap.Color;
					// Renderers stay disabled; SpriteRendererToImage shows the parts as Image
					// components instead.
					createSprParts.enabled = false;
				}
				else
				{
					//エラーログ
					Debugger.LogFatalError(equipparts[i] + " don't exist!!");
				}
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			Debugger.LogFatal("parts data error,atlas none. パーツ画像指定のエラー");
		}
	}

	/// <summary>
	/// パーツ追加
	/// </summary>
	/// <param name="id"></param>
	private void AddParts(int id)
	{
		AvatarPart ap = AvatarPart.ID(id);
		AddParts(ap);
	}
	/// <summary>
	/// パーツ追加
	/// </summary>
	/// <param name="parts"></param>
	private void AddParts(AvatarPart[] parts)
	{
		for (int i = 0; i < parts.Length; ++i)
			AddParts(parts[i]);
	}

	public void SetDeadFace()
	{
		// Gray tint on the merged image; it needs a merge image to exist.
		avatarMergeImage.color = Color.gray;
	}

	Texture2D resizeTexture(Texture2D src, float sf)
	{
		int width = (int)(src.width * sf);
		int height = (int)(src.height * sf);
		Texture2D newTexture = new Texture2D(width, height, src.format, false);
		// Bilinear sampling over normalized coordinates. With sf 0.5, a 400×200 source becomes
		// 200×100, sampled in steps of 1/200 and 1/100.
		float i = 1.0f / width;
		float j = 1.0f / height;

		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				newTexture.SetPixel(x, y, src.GetPixelBilinear(x * i, y * j));
			}
		}
		newTexture.Apply();
		return (newTexture);
	}

	public Sprite GetFaceIcon(float sf = 1.0f)
	{
		// Returns null when no merge image exists.
		if (avatarMergeImage == null)
		{
			return null;
		}

		var tex = AvatarSprite.texture;
		if (sf != 1.0f)
			tex = resizeTexture(tex, sf);

		// The crop rectangle is scaled by the same factor as the texture. With sf 0.5 it becomes x
		// 117, y 165 and size 67×67.
		return Sprite.Create(tex, new Rect((int)(235.0f * sf), (int)(330.0f * sf), (int)(134.0f * sf), (int)(134.0f * sf)), new Vector2(0.5f, 0.5f));
	}
	#endregion
}
