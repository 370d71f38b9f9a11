/*
 * Keeps the cards sent to a discard pile as children of this object and animates each arrival.
 * Once Game.Instance.Going is true, three random yaw angles are picked. GoToTween moves a card
 * along a curved path onto the pile while turning it to one of those angles, then
 * FlashTrashCardPosition restacks the pile so only the newest three cards stay visible. ClearTrash
 * hands back every stored card and picks new angles.
 */
using System.Collections.Generic;
using DG.Tweening;
using Unlight.Models;
using UnityEngine;

public class Trash : MonoBehaviour
{
	/// <summary>
	/// Only set through SetMyIndex.
	/// </summary>
	private int myIndex;

    /// <summary>
    /// Cards in the order they arrived; the last three form the visible stack.
    /// </summary>
    private List<Card> cardList = new List<Card>();
    private readonly Quaternion q = Quaternion.Euler(0, 180, 180);

    /// <summary>
    /// Three yaw angles, chosen in turn by pile count modulo 3, so consecutive cards lie at
    /// different angles.
    /// </summary>
    public float[] trashRots = new float[3];

    void Start()
    {
        Debugger.LogYellow();
        StartCoroutine(WaitGameGo());
    }

    //ゲーム開始待ち
	private System.Collections.IEnumerator WaitGameGo()
    {
        // Polls once per second, so setup can start up to a second after the game begins.
        while (!Game.Instance.Going)
        {
            yield return new WaitForSeconds(1f);
        }

        SetUp();
    }

    private void ResetTrashRot()
    {
        for (int i = 0; i < trashRots.Length; i++)
        {
            trashRots[ i ] = UnityEngine.Random.Range(0f, 360f);
        }
    }

    private void SetUp()
    {
        ResetTrashRot();

    }

    void Update()
    {
    }

    private void StartGame()
    {
    }
    
	public void SetMyIndex(int index)
	{
		myIndex = index;
	}

    static TweenCallback yt; 

    /// <summary>
    /// Sets the card's holder and touch mode and reparents it at once; only the movement is
    /// deferred to the returned sequence.
    /// </summary>
    public Tween GoToTween( Card c )
    {
        c.ResetEffect();
        c.Holder = Card.CardHolder.Trash;
        c.TouchMode = Card.CardTouchMode.ListUp;

        c.transform.SetParent(transform);

        // Read before the card is added and capped at two thicknesses, e.g. with 5 cards already
        // here the card lands 2 * Thickness above the pile.
        float starty = Mathf.Min(cardList.Count, 2) * Card.Thickness;
        cardList.Add(c);

        Sequence s = DOTween.Sequence();
        s.AppendCallback(() => Sound.PlaySe(Sound.SE.CardDealShort2));
        s.Append(c.transform.DOPath(
            new[] {
                c.transform.position,
                ((c.transform.position + transform.position) / 2) + Vector3.up * (starty + 1),
                transform.position + (starty * Vector3.up )},
            0.15f, PathType.CatmullRom, PathMode.Full3D, 10));
        // Uses the count after the add, so the 4th card takes trashRots[1].
        s.Join(c.transform.DORotate(
            new Vector3(0, trashRots[ cardList.Count %3 ], 0), 0.15f));

        s.AppendCallback(c.SetBasePosition);
        s.Append(FlashTrashCardPosition(cardList.Count));

        return s;
    }


    /// <summary>
    /// Each card's offset is i - (count - 3), e.g. count 5 gives -2 and -1 for the hidden oldest
    /// two, then 0, 1 and 2 thicknesses for the visible top three.
    /// </summary>
    private Tween FlashTrashCardPosition(int count)
    {
        Sequence s = DOTween.Sequence();

        for (int i = 0; i < count; i++)
        {
            Card item = cardList[i];
            int index = i;
            index -= count - 3;
            if (index >= 0)
            {
                float y = (index % 3) * Card.Thickness;

                Vector3 v = transform.position;
                v.y = transform.position.y + y;

                s.Append(item.transform.DOMove(v, 0.01f));
            }
            else
            {
                // Runs as a callback so the hiding happens at this point in playback, not when the
                // sequence is built.
                s.AppendCallback(() => {
                    if (item.gameObject.activeSelf)
                    {
                        item.cardObject.SetActive(false);
                    }
                });
            }

        }
        return s;
    }

    
    /// <summary>
    /// Returns the cards in arrival order and empties the pile; the cards stay parented here.
    /// </summary>
    public Card[] ClearTrash()
    {
        ResetTrashRot();

        Card[] rt = cardList.ToArray();
        cardList.Clear();

        return rt;
    }


    public void UpdateCardView()
    {
        foreach (var card in cardList)
        {
            // Queues each card's update on the battle controller rather than running it now.
            BattleController.Instance.AddFunc( card.UpdateAppPoint );
        }
    }
}
