/*
 * Turns mouse button input into down, drag, flick and up calls on one registered gesture per
 * press. On press it raycasts from the camera and picks the highest-Order active gesture whose
 * object or a child was hit and that accepts the press. That gesture then gets every later event
 * until release. A flick is reported before up when the pointer moved at least FlickSpeed pixels
 * per second over roughly the last FlickTime seconds. AllOff blocks new presses and drops the
 * current target, and the latest Awake sets the static instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ポインタ入力をジェスチャー(押下・ドラッグ・フリック・離す)に変換し、
/// ポインタの下にある登録済みジェスチャーへ送る
/// </summary>
public class InputGestureManager : MonoBehaviour
{
    private static InputGestureManager instance;

    /// <summary>
    /// フリックとみなす速さ (ピクセル/秒)
    /// </summary>
    private const float FlickSpeed = 1500f;

    /// <summary>
    /// フリックの判定に使う直近の時間 (秒)
    /// </summary>
    private const float FlickTime = 0.15f;

    /// <summary>
    /// Registration order doesn't affect selection, which sorts by Order; a gesture already present
    /// is not added again.
    /// </summary>
    private readonly List<IInputGesture> gestures = new List<IInputGesture>();
    /// <summary>
    /// Gesture that took the current press; null means events until the next press are ignored.
    /// </summary>
    private IInputGesture current;
    private Vector3 startPosition;
    private Vector3 lastPosition;
    /// <summary>
    /// Start of the flick measuring window, moved forward while the button is held.
    /// </summary>
    private Vector3 flickPosition;
    private float flickTime;
    private bool allOff;

    /// <summary>
    /// ジェスチャーの当たり判定に使うカメラ (未設定ならメインカメラ)
    /// </summary>
    public Camera CurrentCamera;

    public static InputGestureManager Instance
    {
        get { return instance; }
    }

    public bool IsAllOff
    {
        get { return allOff; }
    }

    void Awake()
    {
        instance = this;
    }

    public void RegisterGesture(IInputGesture gesture)
    {
        if (!gestures.Contains(gesture))
        {
            gestures.Add(gesture);
        }
    }

    public void UnregisterGesture(IInputGesture gesture)
    {
        gestures.Remove(gesture);
        // Dropping the current target stops further events reaching a gesture removed mid-press.
        if (current == gesture)
        {
            current = null;
        }
    }

    public void AllOn(string reason = "")
    {
        Debugger.Log("InputGesture AllOn", reason);
        allOff = false;
    }

    public void AllOff(string reason = "")
    {
        Debugger.Log("InputGesture AllOff", reason);
        allOff = true;
        current = null;
    }

    void Update()
    {
        Vector3 pos = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            // While all off, the press gets no target, so everything up to its release is ignored
            // even if AllOn is called before release.
            current = allOff ? null : Hit(pos);
            startPosition = lastPosition = flickPosition = pos;
            flickTime = Time.time;
            if (current != null)
            {
                current.OnGestureDown(new GestureInfo(pos, startPosition));
            }
            return;
        }
        if (current == null)
        {
            return;
        }
        if (Input.GetMouseButton(0) && pos != lastPosition)
        {
            current.OnGestureDrag(new GestureInfo(pos, startPosition));
        }
        // Every FlickTime seconds the window restarts at the previous frame's position, so the
        // release speed covers at most about FlickTime plus a frame.
        if (Time.time - flickTime > FlickTime)
        {
            flickPosition = lastPosition;
            flickTime = Time.time;
        }
        lastPosition = pos;
        if (Input.GetMouseButtonUp(0))
        {
            var gesture = current;
            current = null;
            var info = new GestureInfo(pos, startPosition);
            // The deltaTime floor keeps elapsed above zero when the window restarted this frame;
            // e.g. 300 px over 0.1 s is 3000 px/s, which counts as a flick.
            float elapsed = Mathf.Max(Time.time - flickTime, Time.deltaTime);
            if (elapsed > 0 && (pos - flickPosition).magnitude / elapsed >= FlickSpeed)
            {
                gesture.OnGestureFlick(info);
            }
            // Up always follows, including after a flick.
            gesture.OnGestureUp(info);
        }
    }

    /// <summary>
    /// ポインタの下にあるジェスチャーのうち、優先度の高い順に処理するものを探す
    /// </summary>
    private IInputGesture Hit(Vector3 pos)
    {
        Camera cam = CurrentCamera != null ? CurrentCamera : Camera.main;
        if (cam == null)
        {
            return null;
        }
        var hits = Physics.RaycastAll(cam.ScreenPointToRay(pos));
        var info = new GestureInfo(pos, pos);
        // Inactive or destroyed gesture objects are skipped, and candidates are tried from highest
        // Order down.
        foreach (var g in gestures.Where(g => g.gameObject != null && g.gameObject.activeInHierarchy).OrderByDescending(g => g.Order).ToList())
        {
            // A hit on the object or any child counts, and the first candidate in Order that is
            // hit and accepts wins, whichever hit is nearest.
            bool hit = hits.Any(h => h.transform == g.gameObject.transform || h.transform.IsChildOf(g.gameObject.transform));
            if (hit && g.IsGestureProcess(info))
            {
                return g;
            }
        }
        return null;
    }
}
