/*
 * Turns a UI object into a Sprite. An orthographic camera renders a world-space canvas into a
 * RenderTexture. UICapture clones the target onto that canvas, waits for the end of a frame,
 * copies the texture into a new Texture2D wrapped as a Sprite, then destroys the clone. GetSprite
 * returns the latest result, and IsBusy is true while a capture runs.
 */
using System.Collections;
using UnityEngine;

public class MergeUI : MonoBehaviour
{
    private static MergeUI instance;
    private Camera cam;
    private Canvas canvas;
    private GameObject targetSpace;
    private RenderTexture rt;
    private Sprite sprite;
    public int TextureSize = 512;

    public static MergeUI Instance { get { return MergeUI.instance; } }
    public bool IsBusy { get; private set; }

    private void Awake()
    {
        instance = this;
        DontDestroyObject.Set(this.gameObject);

        rt = new RenderTexture(TextureSize, TextureSize, 24);

        cam = new GameObject("RecderCam").AddComponent<Camera>();
        // A depth of -100 makes this camera render before cameras of higher depth; its output goes
        // only to rt.
        cam.depth = -100f;
        cam.orthographic = true;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.targetTexture = rt;
        cam.transform.SetParent(transform);
        cam.transform.localPosition = Vector3.zero;

        canvas = new GameObject("RecderCanvas", typeof(RectTransform)).AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.worldCamera = cam;
        canvas.transform.SetParent(transform);
        canvas.transform.localPosition = Vector3.zero;
    }

    public void SetTextureSize(int size)
    {
        TextureSize = size;
        // Later captures use the new size; the initial size comes from TextureSize as set before
        // Awake.
        rt = new RenderTexture(TextureSize, TextureSize, 24);
        cam.targetTexture = rt;
    }

    public Sprite GetSprite()
    {
        return sprite;
    }

    /// <summary>
    /// This must run through StartCoroutine, and GetSprite holds the new sprite only after it
    /// finishes or IsBusy turns false.
    /// </summary>
    public IEnumerator UICapture(GameObject targetUI, float scale = 1f)
    {
        IsBusy = true;

        yield return StartCoroutine(Copy(targetUI, scale));
        yield return StartCoroutine(Render());
        yield return StartCoroutine(Del());

        IsBusy = false;
    }

    private IEnumerator Copy(GameObject targetUI, float scale)
    {
        if (targetSpace != null)
        {
            Destroy(targetSpace);
            targetSpace = null;
        }

        targetSpace = new GameObject();
        targetSpace.transform.SetParent(canvas.transform, false);

        GameObject go = (GameObject)Instantiate(targetUI, targetSpace.transform, false);
        go.SetActive(true);
        // The clone is centered on the canvas, and scale multiplies its existing scale.
        go.transform.localPosition = Vector3.zero;
        if (scale != 1)
        {
            go.transform.localScale *= scale;
        }

        yield return 0;
    }

    private IEnumerator Render()
    {
        // Waiting for the end of the frame lets the camera draw the clone into rt before the
        // pixels are read.
        yield return new WaitForEndOfFrame();

        var tmp = RenderTexture.active;
        // ReadPixels reads from the active RenderTexture, so rt is made active here and the
        // previous one is restored afterwards.
        RenderTexture.active = rt;
        Texture2D tex2D = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        tex2D.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex2D.Apply();

        yield return 0;

        var rect = new Rect(0, 0, rt.width, rt.height);
        var pivot = new Vector2(0.5f, 0.5f);
        // Each capture creates a new Texture2D and a Sprite pivoted at its center.
        sprite = Sprite.Create(tex2D, rect, pivot);

        yield return 0;

        RenderTexture.active = tmp;

        yield return 0;
    }

    private IEnumerator Del()
    {
        if (targetSpace != null)
        {
            Destroy(targetSpace);
            targetSpace = null;
        }

        yield return 0;
    }
}
