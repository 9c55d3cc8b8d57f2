/*
 * Keeps the footer bar and its health strip fitted to the width of the main camera's view and
 * pinned to the bottom of the screen. Start loads both frames, stretches the footer to
 * STAGE_WIDTH, gives the health strip a left-middle pivot and parents the object to the camera.
 * Update rebuilds both sprites and the position only when the camera's orthographic size has
 * changed. SetHealthProgress crops the health frame, and that cropped frame is reused on later
 * rescales.
 */
using UnityEngine;
using Bravelio.Utils;

/// <summary>
/// Level interface behavoir.
/// </summary>
class FooterBehaviour : MonoBehaviour {
    private const float HEALTH_X = 181.0f;
    private const float HEALTH_Y = 53.5f;
	/// <summary>
	/// Back sprite.
	/// </summary>
	[SerializeField]
	private SpriteBehaviour backScript = null;
	/// <summary>
	/// Health sprite.
	/// </summary>
    [SerializeField]
    private SpriteBehaviour healthScript = null;
    /// <summary>
    /// Previous orthographic size.
    /// </summary>
    private float prevOrthoSize;
    private Rect healthFrame = new Rect();
    private Rect progressHealthFrame = new Rect();
    private Rect backFrame = new Rect();
    /// <summary>
    /// Horizontal factor that maps the footer frame to STAGE_WIDTH; the footer's final horizontal
    /// scale is this times backScale.
    /// </summary>
    private float backFrameScale = 0f;
    Camera mainCamera;
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
        mainCamera = Camera.main;

		BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/main");
		backFrame = atlas.GetFrame("images/mainscene/footer");

        backFrameScale = MainSceneBehaviour.STAGE_WIDTH / backFrame.width;
		backScript.Initialize(backFrame, backFrameScale, 1f);

		atlas = BitmapAtlases.Instance.Get("images/main");
        progressHealthFrame = healthFrame = atlas.GetFrame("images/mainscene/health");

		healthScript.Initialize(healthFrame, 1.0f, 1.0f);
		healthScript.SetCenterPoint (new Vector2 (0.0f, 0.5f));

		transform.parent = mainCamera.transform;
	}

    /// <summary>
    /// Reads mainCamera through backScale, so it needs Start to have run; inProgress 0.5 keeps the
    /// left half of the health frame, which the left pivot keeps anchored.
    /// </summary>
    public void SetHealthProgress(float inProgress) {
        float scale = backScale;

        progressHealthFrame = new Rect(healthFrame.x, healthFrame.y, healthFrame.width * inProgress, healthFrame.height);
        healthScript.Initialize(progressHealthFrame, scale, scale);
    }

    private float backScale {
        get {
            // Visible world width (orthographic size times aspect times 2) divided by the footer's
            // stage width.
            return mainCamera.orthographicSize * mainCamera.aspect * 2 / (backFrame.width * backFrameScale);
        }
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
        // prevOrthoSize starts at 0, so the first Update after Start does the layout, unless the
        // camera's size is 0.
        if (mainCamera.orthographicSize == prevOrthoSize || backScript == null || healthScript == null) { return; }

        float scale = backScale;
        
        backScript.Initialize(backFrame, scale * backFrameScale, scale);
        healthScript.Initialize(progressHealthFrame, scale, scale);
        healthScript.transform.localPosition = new Vector3(HEALTH_X * scale, HEALTH_Y * scale, -0.1f);

        prevOrthoSize = mainCamera.orthographicSize;
        // The view is 2*orthographicSize tall, so this viewport y equals half the scaled footer
        // height as a fraction of the screen height; z puts the footer 51 units past the near
        // plane.
        transform.position = mainCamera.ViewportToWorldPoint(new Vector3(0.5f, backFrame.height * scale / (mainCamera.orthographicSize * 4), mainCamera.near + 51f));
	}
	
    private void OnDestroy() {
        healthScript = null;
        backScript = null;
    }
}
