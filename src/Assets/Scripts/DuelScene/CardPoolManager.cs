using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// 各種オブジェクト群を管理するコンポーネント
/// </summary>
/// <remarks>
/// 機能としては、各種オブジェクトを生成/格納を行うものになっている。
/// </remarks>
public class CardPoolManager : MonoBehaviour
{
	/// <summary>
	/// カードのレイヤー
	/// </summary>
	public const string LayerNameCard = "Card";
	/// <summary>
	/// ui のレイヤー
	/// </summary>
	public const string LayerNameUI = "UI";
	/// <summary>
	/// ダイスのレイヤー
	/// </summary>
	public const string LayerNameDice = "Dice";
	/// <summary>
	/// インスタンスのシングルトン
	/// </summary>
	private static CardPoolManager instance;

	/// <summary>
	/// キャッシュ用のカードのプレハブ
	/// </summary>
	private Card cardPrefab;
	/// <summary>
	/// キャッシュ用の吹き出しのプレハブ
	/// </summary>
	private DamageNum damagePrefab;
	/// <summary>
	/// キャッシュ用のテーブルに配置するカードのプレハブ
	/// </summary>
	private Figure figurePrefab;
	/// <summary>
	/// カードを格納するリスト
	/// </summary>
	private List<Card> poolCards = new List<Card>();
	/// <summary>
	/// 吹き出しを格納するリスト
	/// </summary>
	private List<DamageNum> poolDamages = new List<DamageNum>();
	/// <summary>
	/// テーブルに配置するカードを格納するリスト
	/// </summary>
	private List<Figure> poolFigures = new List<Figure>();

	/// <summary>
	/// このコードのインスタンスを持っておくメソッド
	/// </summary>
	/// <remarks>
	/// シングルトンで宣言されているため、メソッドの名前の割にはこれ自身の持っている変数の値を返す
	/// </remarks>
	public static CardPoolManager Instance
	{
		get
		{
			// `??` bypasses Unity's destroyed-object check, so OnDestroy must clear this field.
			// Otherwise a destroyed manager would keep being returned.
			return instance ?? (instance = GetInstance());
		}
	}

	/// <summary>
	/// カードのプレハブを取得するメソッド
	/// </summary>
	private Card CardPrefab
	{
		get
		{
			// If the load returns null, it is retried on every access.
			return cardPrefab ?? (cardPrefab = Resources.Load<Card>("Prefabs/Card"));
		}
	}

	/// <summary>
	/// プールマネージャーをインスタンス化するメソッド
	/// </summary>
	/// <returns> CardPoolManager型 </returns>
	private static CardPoolManager GetInstance()
	{
		// GameObject.Find sees only active objects, so once this is deactivated, only the cached
		// instance keeps it reachable.
		GameObject go = GameObject.Find("CardPool") ?? new GameObject("CardPool");
		CardPoolManager manager = go.GetComponent<CardPoolManager>();
		if (manager == null) manager = go.AddComponent<CardPoolManager>();
		// The pool object is inactive, so every pooled item parented under it is inactive in the
		// hierarchy. Callers must reparent what they take out.
		go.SetActive(false);
		return manager;
	}

	/// <summary>
	/// 空のカードを取得するメソッド
	/// </summary>
	public Card GetFreeCard(bool ui = false)
	{
		// The pool grows on demand and never shrinks. Items are handed out from the front.
		if (poolCards.Count == 0) poolCards.Add(createCard());
		Card retC = poolCards[0];
		poolCards.RemoveAt(0);
		retC = CleanCard(retC);
		retC.enabled = true;
		// The UI layer is applied after cleaning, because CleanCard always sets the Card layer.
		if (ui) retC.ChangeLayerUI();

		return retC;
	}

	/// <summary>
	/// カードを新しくインスタンス化するメソッド
	/// </summary>
	/// <returns> Card型 </returns>
	private Card createCard()
	{
		Card card = Instantiate(CardPrefab);
		return card;
	}
	/// <summary>
	/// カードを破棄するのではなくて格納するメソッド
	/// </summary>
	/// <param name="card"> カードのコンポーネントそのもの </param>
	public void RestitutionCard(Card card)
	{
		// Returning the same card twice puts it in the list twice. Two later GetFreeCard calls
		// would then hand out the same object.
		poolCards.Add(card);
		CleanCard(card);
	}

	/// <summary>
	/// カードを未使用時のものに戻す
	/// </summary>
	/// <remarks>
	/// ここでは主に、座標等を元にして戻して、諸プロパティの値を初期化する処理を行います。
	/// </remarks>
	/// <param name="card"> 削除するカードのコンポーネントが入ったもの </param>
	public Card CleanCard(Card card)
	{
		// Tweens are killed first so that a running tween cannot move the card after it has been
		// reset.
		card.transform.DOKill();
		card.enabled = false;
		card.Holder = Card.CardHolder.Ignore;
		card.transform.parent = transform;
		card.transform.position = Vector3.zero;
		card.transform.rotation = Quaternion.identity;
		// After reparenting, local values are set too, so the card sits exactly at the pool's
		// origin.
		card.transform.localPosition = Vector3.zero;
		card.transform.localRotation = Quaternion.identity;
		card.ResetScale();
		card.SetCard(0);
		card.SetHomeLocation(Vector3.zero, Quaternion.identity);
		card.ResetEffect();
		card.name = "Cleaned";
		card.ChangeLayerCard();
		card.SetShowParamNon();
		return card;
	}

	/// <summary>
	/// 吹き出しプレハブを取得するメソッド
	/// </summary>
	private DamageNum DamagePrefab
	{
		get { return damagePrefab ?? (damagePrefab = Resources.Load<DamageNum>("Prefabs/DamageNum")); }
	}

	/// <summary>
	/// 吹き出しを取得するメソッド
	/// </summary>
	public DamageNum GetFreeDamage()
	{
		if (poolDamages.Count == 0) poolDamages.Add(createDamage());
		DamageNum retC = poolDamages[0];
		poolDamages.RemoveAt(0);
		retC = CleanDamage(retC);
		retC.enabled = true;

		return retC;
	}

	/// <summary>
	/// 吹き出しを新しくインスタンス化するメソッド
	/// </summary>
	private DamageNum createDamage()
	{
		DamageNum damageNum = Instantiate(DamagePrefab);
		return damageNum;
	}

	/// <summary>
	/// 吹き出しを破棄するメソッド
	/// </summary>
	public void RestitutionDamage(DamageNum damage)
	{
		poolDamages.Add(damage);
		CleanDamage(damage);
	}

	/// <summary>
	/// 吹き出しを未使用時のものに戻す
	/// </summary>
	public DamageNum CleanDamage(DamageNum damage)
	{
		damage.enabled = false;
		damage.transform.parent = transform;
		damage.transform.position = Vector3.zero;
		damage.transform.rotation = Quaternion.identity;
		damage.transform.localPosition = Vector3.zero;
		damage.transform.localRotation = Quaternion.identity;
		return damage;
	}

	/// <summary>
	/// テーブルに配置されるカードのプレハブを取得するメソッド
	/// </summary>
	private Figure FigurePrefab
	{
		get
		{
			return figurePrefab ?? (figurePrefab = Resources.Load<Figure>("Prefabs/TableFigure"));
		}
	}

	/// <summary>
	/// テーブルに配置されるカードを取得するメソッド
	/// </summary>
	public Figure GetFreeFigure()
	{
		if (poolFigures.Count == 0) poolFigures.Add(createFigure());
		Figure retC = poolFigures[0];
		poolFigures.RemoveAt(0);
		retC = CleanFigure(retC);
		retC.enabled = true;

		return retC;
	}
	/// <summary>
	/// フィギュアUGUIを新しくインスタンス化するメソッド
	/// </summary>
	private Figure createFigure()
	{
		Figure figure = Instantiate(FigurePrefab);
		return figure;
	}

	/// <summary>
	/// テーブルに配置されるカードを破棄するメソッド
	/// </summary>
	public void RestitutionFigure(Figure figure)
	{
		poolFigures.Add(figure);
		CleanFigure(figure);
	}

	/// <summary>
	/// テーブル用のフィギュアを未使用時のものに戻すメソッド
	/// </summary>
	public Figure CleanFigure(Figure figure)
	{
		figure.transform.DOKill();
		figure.enabled = false;
		figure.Holder = Card.CardHolder.Ignore;
		figure.AttachedCard = null;
		figure.ClearParam();
		figure.MonsterHP = -1;
		// `false` keeps the local transform values instead of preserving the world pose. They are
		// zeroed right after anyway.
		figure.transform.SetParent(transform, false);
		figure.transform.position = Vector3.zero;
		figure.transform.rotation = Quaternion.identity;
		figure.transform.localPosition = Vector3.zero;
		figure.transform.localRotation = Quaternion.identity;
		figure.ResetEffect();
		figure.Show();
		return figure;
	}

	/// <summary>
	/// このオブジェクトが削除された時の処理
	/// </summary>
	private void OnDestroy()
	{
		// The static field is cleared so the next Instance call finds or creates a fresh manager.
		instance = null;
	}
}
