/*
 * Animates a second camera view opening out of a point in the main scene and closing back into it.
 * Open and Close run coroutines that interpolate the camera's pixel rect between a 2-pixel rect at
 * the origin's screen point and m_openRect, moving and scaling a frame mesh to match. Meanwhile
 * the root hierarchy is moved between zoomup layers and told of progress by broadcast messages.
 * Current holds the zoomup that finished opening, which the blocker closes on release.
 * Transitioning stops a close from starting mid-animation.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Zoomup/Zoomup")]
public class Zoomup : MonoBehaviour {
    public Transform m_origin;
    public Transform m_root;
    public GameObject m_blocker;
    public MeshRenderer m_frame;

    /// <summary>
    /// Seconds taken by each open or close transition.
    /// </summary>
    public float m_zoomTime = 0.5f;
    /// <summary>
    /// Open view in pixels on a 1024x768 reference screen; the default is a centred 640x480 area,
    /// since (1024 - 640) / 2 = 192 and (768 - 480) / 2 = 144.
    /// </summary>
    public Rect m_openRect = new Rect(192.0f, 144.0f, 640.0f, 480.0f);

    /// <summary>
    /// True from the start of an open or close until its final broadcast.
    /// </summary>
    protected bool m_transitioning = false;
    public bool Transitioning { get { return m_transitioning; } }

    /// <summary>
    /// Assigned when an open completes and cleared as a close begins.
    /// </summary>
    public static Zoomup Current { get; private set; }

    [ContextMenu("Copy Open Rect to Camera")]
    public void CopyOpenRect()
    {
        // Converts the pixel rect to viewport fractions; for example, x 192 / 1024 = 0.1875 and
        // width 640 / 1024 = 0.625.
        camera.rect = new Rect( m_openRect.x / 1024.0f,
                                m_openRect.y /  768.0f,
                                m_openRect.width / 1024.0f,
                                m_openRect.height / 768.0f);
    }

    protected void Awake() {
        // Put the zoomup in its closed state.
        camera.enabled = false;
        m_frame.enabled = false;
        // A closed zoomup's blocker ignores raycasts and only takes input once opening starts.
        m_blocker.layer = Layer.IgnoreRaycast;
        // The hierarchy starts on the closed zoomup layers.
        SwitchFromZoomupLayer(m_root);

        // HARD: offset by half pixel if rendering direct3D
        if (SystemInfox.IsD3D)
        {
            transform.Translate(new Vector3(0.5f, 0.5f, 0.0f));
        }
    }

    protected void SetBlockerZ(float newZ)
    {
        Vector3 blockerPosition = m_blocker.transform.position;
        blockerPosition.z = newZ;
        m_blocker.transform.position = blockerPosition;
    }

    public void Open() {
        StartCoroutine(_Open());
    }

    protected IEnumerator _Open() {
        // Set before anything changes, so the blocker cannot close this zoomup mid-open.
        m_transitioning = true;

        // Turn everything on and switch layers.
        SwitchToZoomupLayer(m_root);
        // Receivers get this before the blocker, frame and camera are turned on; objects without a
        // handler are skipped.
        m_root.BroadcastMessage(
            "OnZoomupBeganOpening",
            null,
            SendMessageOptions.DontRequireReceiver);
        m_blocker.layer = Layer.Default;
        // The blocker sits at z -2000 during a transition and returns to -1000 once the view is
        // open.
        SetBlockerZ(-2000.0f);
        m_frame.enabled = true;
        camera.enabled = true;

        // Calculate final scale.
        float startTime = Time.time;
        // The implicit conversion to Vector2 drops the screen-space depth.
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(m_origin.position);
        Rect originRect = new Rect(screenPosition.x, screenPosition.y, 2.0f, 2.0f);
        // Both frame positions keep the frame's current z, so only x and y animate.
        Vector3 frameOriginPosition = new Vector3(m_origin.position.x, m_origin.position.y, m_frame.transform.position.z);
        Vector3 frameOpenPosition = new Vector3(0.0f, 0.0f, m_frame.transform.position.z);

        while (Time.time - startTime < m_zoomTime) {
            // Calculate 0..1 interpolator.
            float t = (Time.time - startTime) / m_zoomTime;
            t = Mathfx.SmoothStep01(t);

            // Shrink camera rect and scale the frame towards the end state.
            camera.pixelRect = Mathfx.Lerp(originRect, m_openRect, t);
            m_frame.transform.position = Vector3.Lerp(frameOriginPosition, frameOpenPosition, t);
            // The frame grows from zero scale to full size along the eased t.
            m_frame.transform.localScale = Vector3.one * t;

            // Wait for this frame to be done.
            yield return 0;
        }

        // Clamp to end value.
        camera.pixelRect = m_openRect;
        // The loop stops before t reaches 1, so the end values are set directly.
        m_frame.transform.position = frameOpenPosition;
        m_frame.transform.localScale = Vector3.one;

        // Published only once fully open, so the blocker can close only a finished zoomup.
        Current = this;

        m_root.BroadcastMessage(
            "OnZoomupFinishedOpening",
            null,
            SendMessageOptions.DontRequireReceiver);
        m_transitioning = false;
        SetBlockerZ(-1000.0f);
    }

    /// <summary>
    /// Recursively moves objects already on a zoomup layer to ZoomupOpen and every other object to
    /// ZoomupOpenIgnore. SwitchFromZoomupLayer maps onto the closed layers the same way, so the two
    /// toggle a hierarchy back and forth. An object's original non-zoomup layer is replaced and is
    /// never restored.
    /// </summary>
    protected void SwitchToZoomupLayer(Transform parent) {
        if (parent.gameObject.layer == Layer.ZoomupOpen || parent.gameObject.layer == Layer.ZoomupClosed) parent.gameObject.layer = Layer.ZoomupOpen;
        else parent.gameObject.layer = Layer.ZoomupOpenIgnore;

        foreach (Transform t in parent) {
            SwitchToZoomupLayer(t);
        }
    }

    /// <summary>
    /// Returns the coroutine so callers can yield until closing finishes.
    /// </summary>
    public Coroutine Close() {
        return StartCoroutine(_Close());
    }

    protected IEnumerator _Close() {
        SetBlockerZ(-2000.0f);
        m_transitioning = true;
        // Cleared first, so a further release on the blocker finds no current zoomup and cannot
        // start a second close.
        Current = null;

        float startTime = Time.time;
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(m_origin.position);
        Rect originRect = new Rect(screenPosition.x, screenPosition.y, 2.0f, 2.0f);
        Vector3 frameOriginPosition = new Vector3(m_origin.position.x, m_origin.position.y, m_frame.transform.position.z);
        Vector3 frameOpenPosition = new Vector3(0.0f, 0.0f, m_frame.transform.position.z);

        while (Time.time - startTime < m_zoomTime) {
            // Calculate 0..1 interpolator.
            float t = (Time.time - startTime) / m_zoomTime;
            t = Mathfx.SmoothStep01(t);

            // Expand camera rect and scale the frame towards the end state.
            camera.pixelRect = Mathfx.Lerp(m_openRect, originRect, t);
            m_frame.transform.position = Vector3.Lerp(frameOpenPosition, frameOriginPosition, t);
            // The frame shrinks from full size to zero as t rises.
            m_frame.transform.localScale = Vector3.one * (1.0f-t);

            // Wait for this frame to be done.
            yield return 0;
        }

        // Clamp to end value.
        camera.pixelRect = originRect;
        m_frame.transform.position = frameOriginPosition;
        m_frame.transform.localScale = Vector3.zero;
        m_frame.enabled = false;
        camera.enabled = false;
        // The blocker stops taking input once the view is closed.
        m_blocker.layer = Layer.IgnoreRaycast;

        SwitchFromZoomupLayer(m_root);

        // Sent after layers are restored and everything is disabled; objects without a handler are
        // skipped.
        m_root.BroadcastMessage("OnZoomupFinishedClosing", null, SendMessageOptions.DontRequireReceiver );
        m_transitioning = false;
    }

    protected void SwitchFromZoomupLayer(Transform parent) {
        if (parent.gameObject.layer == Layer.ZoomupOpen || parent.gameObject.layer == Layer.ZoomupClosed) parent.gameObject.layer = Layer.ZoomupClosed;
        else parent.gameObject.layer = Layer.ZoomupClosedIgnore;

        foreach (Transform t in parent) {
            SwitchFromZoomupLayer(t);
        }
    }
}
