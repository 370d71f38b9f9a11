/*
 * Builds the DOTween animations that throw, rethrow and recolor a die, and makes the die a touch
 * target. Each animation turns the die to the X and Z angles its color index selects from the
 * Rotation table. The first throw and the vector throw also snap the die's yaw to a multiple of 90
 * degrees. GetRerollColorSequence lifts the die and then starts the vector overload of
 * GetRollSequence. Setting Tachable registers or unregisters the die with InputGestureManager, and
 * a release while touchable passes the die to SelectCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Dice : MonoBehaviour, IInputGesture
{
    //持ち上げがたかさ
    private readonly double JunpHeight;

    /// <summary>
    /// 移動時間
    /// </summary>
    private readonly double MoveTime = 0.5;

    private readonly float Scale = 0.5f;
    private List<float> diceXList;

    /// <summary>
    /// Pairs of X and Z Euler angles, one pair per color index, read as Rotation[color*2] and
    /// Rotation[color*2+1]; six pairs means color must be 0 to 5.
    /// </summary>
    private readonly int[] Rotation = new int[]
        {
            0, 90,
            0, 0,
            90, 0,
            -90, 0,
            180, 0,
            0, -90
        };

    /// <summary>
    /// Called from OnGestureUp with this die; it can be set from outside but only read here.
    /// </summary>
    public System.Action<Dice> SelectCallback { private get; set; }

    private bool tachable;
    
    private int color = -1;

    public int Color
    {
        get { return color; }
        set { color = value; }
    }

    private int index = -1;

    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    /// <summary>
    /// Public fields are serialized by Unity, so scene values can replace these defaults; Height is
    /// the Y that the first throw and the recolor leave the die at.
    /// </summary>
    public float WidthSpace = 0.6f;
    public float Height = 5;
    public float DistZPosition = -12;

    /// <summary>
    /// 最初にダイスを投げたときの挙動を設定
    /// </summary>
    /// <param name="color"></param>
    /// <param name="length"></param>
    /// <param name="i"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public Sequence GetRollSequence(int color, int length, int i, int size)
    {
        Color = color;
        Sequence sequence = DOTween.Sequence();

        diceXList = AlignCenter.GetXSet(WidthSpace, size);

        // Random jitter of ±0.45 plus a column term from length % 4; for length 5 the column term
        // is 0, so x lands between -1.3 and -0.4.
        sequence.Append(
            transform.DOLocalMoveX((UnityEngine.Random.value - 0.5f) * Scale*1.8f+(length % 4 - 1) * Scale * 2.6f-0.85f, 0.1f)
                .SetEase(Ease.Linear));
        // length / 4f is float division, so depth grows smoothly with length instead of stepping
        // per row; length 5 gives -5, so z lands between -16.5 and -14.5.
        sequence.Join(
            transform.DOLocalMoveZ(
                - (UnityEngine.Random.value - 0.5f) * Scale * 4 - (length / 4f) * Scale * 8-10.5f, 0.1f)
                .SetEase(Ease.Linear));
        sequence.Join( 
            transform.DOLocalMoveY(Height, 0.1f)
                .SetEase(Ease.OutBounce));//ダイス持ち上げ

        float rand = UnityEngine.Random.Range(0, 360f);//たまたま生み出した乱数
        sequence.Join(transform.DOLocalRotate(new Vector3(Rotation[color * 2], rand, Rotation[color * 2 + 1]), 0.1f));

        sequence.AppendInterval(1f);//ダイスが手前に入るための調整
        sequence.Append(transform.DOLocalMove(new Vector3(diceXList[i], Height, DistZPosition), 0.08f));//手前に入るダイスの再度の位置調整
        // C# % keeps the dividend's sign, so diff falls in (-90, 0], and values below -45 are
        // moved up by 90, giving -45 to 45. For rand 170: -170 % 90 = -80, which becomes 10, and
        // 170 + 10 = 180, the nearest multiple of 90.
        float diff = (-rand) % 90;
        diff = diff < -45 ? diff + 90 : diff;
        sequence.Join(transform.DORotate(new Vector3(0, diff, 0), 0.08f, RotateMode.WorldAxisAdd)
            .SetEase(Ease.OutQuad));//ダイス加速してから、減速を実装

        // The sequence runs for 0.1 + 1 + 0.08 = 1.18 seconds.
        return sequence;
    }

    /// <summary>
    /// ダイス交換の演出 初投げでないので、投げるアニメーションが変わるべき。
    /// </summary>
    /// <param name="color"></param>
    /// <param name="start"></param>
    /// <param name="drop"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public Sequence GetRollSequence(int color, Vector3 start, Vector3 drop, Vector3 end)
    {
        Color = color;
        Sequence sequence = DOTween.Sequence();

        // The die is hidden while its position and rotation are reset, so the jump to start is
        // applied while it is not shown.
        gameObject.SetActive(false);
        transform.localPosition = start;
        int randColor = (int)Mathf.Repeat((float)color + 3f, 6f);
        SetFrontFaceColor(randColor);
        Color = color;
        transform.eulerAngles = new Vector3(UnityEngine.Random.value * 3600f, UnityEngine.Random.value * 3600f, UnityEngine.Random.value * 3600f);
        gameObject.SetActive(true);

        sequence.Append(
            transform.DOLocalMoveX(drop.x, 0.1f)
                .SetEase(Ease.Linear));//投げ始めるX軸を移動
        sequence.Join(
            transform.DOLocalMoveZ(drop.z, 0.1f)
                .SetEase(Ease.Linear));//投げ始めるZ軸を移動

        sequence.Join(
            transform.DOLocalMoveY(drop.y, 0.1f)
                .SetEase(Ease.OutBounce));// 投げ初めるY軸を移動

        float rand = UnityEngine.Random.Range(0, 360f);
        sequence.Join(transform.DOLocalRotate(new Vector3(Rotation[color * 2], rand, Rotation[color * 2 + 1]), 0.1f));//回転させる

        sequence.AppendInterval(1f);//ダイスが手前に入れられるための調整
        // end is the final local position; in GetRerollColorSequence it is where the die sat
        // before the reroll.
        sequence.Append(transform.DOLocalMove(end, 0.08f));//最終的な位置を設置
        float diff = -rand % 90;
        diff = diff < -45 ? diff + 90 : diff;
        sequence.Join(transform.DOLocalRotate(new Vector3(0, diff, 0), 0.08f, RotateMode.WorldAxisAdd)
            .SetEase(Ease.OutQuad));//滑らかに移動する実装

        // A final -35 degree tilt about world X; the whole sequence lasts 0.1 + 1 + 0.08 + 0.03 =
        // 1.21 seconds.
        sequence.Append(transform.DOLocalRotate(new Vector3(-35, 0, 0), 0.03f, RotateMode.WorldAxisAdd)
            .SetEase(Ease.OutQuad));
        return sequence;
    }

    /// <summary>
    /// ダイス交換をする場合の挙動を設定
    /// </summary>
    /// <param name="color"></param>
    /// <param name="start"></param>
    /// <param name="drop"></param>
    /// <returns></returns>
    public Sequence GetRerollColorSequence(int color, Vector3 start, Vector3 drop)
    {
        // Captured before the lift, so the rethrow lands back in the die's current spot.
        Vector3 end = transform.localPosition;
        Color = color;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOMoveY(transform.position.y + 2, 0.09f));//持ち上げる挙動
        // The inner sequence is built when the lift ends and is not added to this one; the
        // interval below equals its 1.21 seconds, so this sequence finishes with that throw.
        sequence.AppendCallback(()=> {
            GetRollSequence(color, start, drop, end);//移動先を再設定する
        });
        sequence.AppendInterval(0.1f + 1f + 0.08f + 0.03f);//GetRollSequenceの投げ直しが終わるまで待つ

        return sequence;
    }

    /// <summary>
    /// ダイスカラーを返る挙動を設定 デブフによる変化
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public Sequence GetChangeColorSequence(int color)
    {
        Color = color;
        Sequence sequence = DOTween.Sequence();
        // Random.Range(1, 3) on ints returns 1 or 2. For yaw 95: 95 / 90 + 1 ≈ 2.06, truncated to
        // 2, gives 180; with 2 the result is 270.
        float diff = (int)((transform.localEulerAngles.y / 90) + UnityEngine.Random.Range(1, 3)) * 90;
        sequence.Append(transform.DOLocalMoveY(Height + 3, 0.07f)
            .SetEase(Ease.OutSine));
        sequence.Join(transform.DOLocalRotate(new Vector3(Rotation[color * 2], diff, Rotation[color * 2 + 1]), 0.07f)
            .SetEase(Ease.InOutBack));
        // The lift and drop take 0.07 seconds each, 0.14 seconds in total.
        sequence.Append(transform.DOLocalMoveY(Height, 0.07f)
            .SetEase(Ease.InSine));
        return sequence;
    }

    /// <summary>
    /// ダイスの色 を受け取る処理
    /// </summary>
    /// <param name="color"></param>
    public void SetFrontFaceColor(int color)
    {
        Color = color;
        // Yaw is reset to 0, while the rolls keep the yaw at a multiple of 90.
        transform.localEulerAngles = new Vector3(Rotation[color * 2], 0, Rotation[color * 2 + 1]);
    }


    /// <summary>
    /// ダイス押して選択中 
    /// </summary>
    public bool Tachable//set中はタッチできるかのフラグがtrue　
    {
        get
        {
            return tachable;
        }
        set
        {
            tachable = value;
            // Every assignment re-registers or unregisters the die. If
            // InputGestureManager.Instance is null nothing happens, and only a later assignment
            // tries again.
            CheckGesture();
        }
    }

    /// <summary>
    /// フラグ管理の処理
    /// </summary>
    private void CheckGesture()
    {
        if (InputGestureManager.Instance != null)
        {
            if (tachable)
            {
                InputGestureManager.Instance.RegisterGesture(this);
            }
            else
            {
                InputGestureManager.Instance.UnregisterGesture(this);
            }
        }
    }

    /// <summary>
    /// ダイス選択順処理
    /// </summary>
    public int Order
    {
        get
        {
            return 100;
        }
    }

    /// <summary>
    /// タッチ処理ができるかの判定
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public bool IsGestureProcess(GestureInfo info)
    {
        // Every gesture is accepted while the die is touchable, whatever info holds.
        return tachable;
    }

    /// <summary>
    /// ダイスを押したときの処理
    /// </summary>
    /// <param name="info"></param>
    public void OnGestureDown(GestureInfo info)
    {
    }

    /// <summary>
    /// ダイスから指が離れた瞬間処理をする
    /// </summary>
    /// <param name="info"></param>
    public void OnGestureUp(GestureInfo info)
    {
        // Selection happens on release, not on press, and only while touchable with a callback
        // set.
        if (tachable && SelectCallback != null)//ダイスがタッチできる状態であれば、処理を実行する
            SelectCallback(this);
    }

    /// <summary>
    /// ダイスを押しているときにドラッグが検出された処理
    /// </summary>
    /// <param name="info"></param>
    public void OnGestureDrag(GestureInfo info)
    {
    }

    /// <summary>
    /// ダイスを何かフリックしたかしたとき
    /// </summary>
    /// <param name="info"></param>
    public void OnGestureFlick(GestureInfo info)
    {
    }

    /// <summary>
    /// The explicit interface member returns this component's own GameObject.
    /// </summary>
    GameObject IInputGesture.gameObject
    {
        get
        {
            return gameObject;
        }
    }
}
