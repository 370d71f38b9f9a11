/*
 * Drives one result-screen panel: it fills the name, point texts and avatar face and builds
 * DOTween sequences that move the panel between its serialized start and end positions. The
 * indexed overloads place one of several entrant panels side by side by index and count and push
 * them off to the left. The plain overloads drop a single frame in with an overshoot and lift it
 * out upward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[Serializable]
public class BattleResultBoard
{
    [SerializeField]
    private Transform board;             //	결과창 자기 자신.
    [SerializeField]
    private Text name;              //	이름
    [SerializeField]
    private Text point;             //	럭셔리 포인트
    [SerializeField]
    private Text sherdPoint;        //	샤드
    [SerializeField]
    private Vector3 startPos;       //	결과창 등장 전 위치. 
    [SerializeField]
    private Vector3 endPos;         //	결과창 등장 완료 위치.
    [SerializeField]
    private AvatarImage avatar;

    /// <summary>
    /// Kills any running tweens on the board first, so an old slide cannot carry it away from
    /// startPos.
    /// </summary>
    public void Init()
    {
        board.DOKill();
        board.localPosition = startPos;
    }

    /// <summary>
    /// The name, shard and point texts are optional and skipped when null; avatar must be set. The
    /// format prints 12 as "12 pts".
    /// </summary>
    public void SetParam(string _name, AvatarInfo _aInfo,  int _sherdPoint, int _point)
    {
        board.transform.localPosition = startPos;

        if (name != null)
        {
            name.text = _name;
        }

        if (sherdPoint != null)
        {
            sherdPoint.text = _sherdPoint.ToString();
        }

        if (point != null)
        {
            point.text = _point.ToString("0 pts");
        }
        avatar.SetAvatar(_aInfo.AvatarFace.AvatarSprite);

    }

    /// <summary>
    /// Calls Init so the frame always starts from startPos with no tween left running.
    /// </summary>
    public Tween GetFrameInTween()
    {
        Sequence sequence = DOTween.Sequence();

        Init();

        sequence.Append(board.DOLocalMove(endPos, 0.3f, false).SetEase(Ease.OutBack));

        return sequence;
    }

    public Tween GetFrameInTween( int myIndex, int menberCount )
    {
        Sequence sequence = DOTween.Sequence();

        board.localPosition = startPos;
        Vector3 pos = endPos;
        // Spaces panels 128 units apart and shifts them by the entrant count: with 2 entrants x is
        // 128 and 256, and with 4 it is 0, 128, 256 and 384. Y and z stay at endPos.
        pos.x = (4 - menberCount + myIndex * 2) * 64;

        sequence.Append( board.DOLocalMove( pos, 0.3f, false ).SetEase( Ease.InCubic ) );
        sequence.Append( board.DOShakePosition( 0.2f, 20, 20 ) );

        return sequence;
    }

    public Tween GetFrameOutTween()
    {
        Sequence sequence = DOTween.Sequence();

        Vector3 pos = endPos;
        // Keeps endPos x and z and moves the frame up to y 500, with an ease that pulls back
        // before leaving.
        pos.y = 500;

        sequence.Append( board.DOLocalMove( pos, 0.3f, false ).SetEase( Ease.InBack ) );
        return sequence;
    }

    public Tween GetFrameOutTween( int myIndex, int menberCount )
    {
        Sequence sequence = DOTween.Sequence();

        Vector3 pos = endPos;

        // Every panel gets the same target, x -1600 with endPos y and z, whatever its index.
        pos.x = -1600;
        sequence.Append( board.DOLocalMove( pos, 0.3f, false ).SetEase( Ease.InCubic ) );
        sequence.Append( board.DOShakePosition( 0.2f, 20, 20 ) );

        return sequence;
    }

}
