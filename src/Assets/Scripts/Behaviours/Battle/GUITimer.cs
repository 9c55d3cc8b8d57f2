/*
 * Shows a timer frame with an elapsed-time label and an optional countdown label beneath it. Start
 * lays out the frame with a top-center pivot and puts the labels half and one frame height below
 * its top; it needs the skin and both labels to be assigned. Update adds frame time while the game
 * is not paused, writes elapsed time as mm:ss, and counts down to the fast-level limit given to
 * StartTimer. Once that limit has passed after StartTimer, the countdown label is destroyed and no
 * longer updated.
 */
using UnityEngine;
using Bravelio.Utils;

/// <summary>
/// Timer on the same position like boss lifebar.
/// </summary>
public class GUITimer : MonoBehaviour {
    [SerializeField]
    private GUISkin skin = null;
    [SerializeField]
    private SpriteBehaviour frame = null;
    [SerializeField]
    private TextBehaviour timerField = null;
    [SerializeField]
    private TextBehaviour fastLevelField = null;
    private Rect frameFrame = new Rect();
    private float time;
    /// <summary>
    /// Zero until StartTimer runs, so the countdown stays negative and is neither shown nor removed
    /// until then.
    /// </summary>
    private int fastLevelTime;
    private bool isInitialized;
    private Vector3 timeFieldPosition;
    private Vector3 fastLevelFieldPosition;

    /// <summary>
    /// Elapsed time
    /// </summary>
    public float ElapsedTime {
        get {
            return time;
        }
    }

    /// <summary>
    /// Display timer.
    /// </summary>
    public void Show(bool inShow) {
        frame.renderer.enabled = inShow;
        timerField.enabled = inShow;
        if (fastLevelField != null) {
            fastLevelField.enabled = inShow;
        }
    }

    /// <summary>
    /// Starts the timer.
    /// </summary>
    /// <param name="inFastLevelTime">Time limit for the fast level.</param>
    public void StartTimer(int inFastLevelTime) {
        // Resets the elapsed time, which has been counting since the first unpaused Update whether
        // or not StartTimer was called.
        time = 0;
        fastLevelTime = inFastLevelTime;
        isInitialized = true;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
        BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/main");
        frameFrame = atlas.GetFrame("images/mainscene/timer");

        frame.Initialize(frameFrame, 1f, 1f);
        frame.SetCenterPoint(new Vector2(0.5f, 1));

        timeFieldPosition = new Vector3(0, -frameFrame.height / 2);
        fastLevelFieldPosition = new Vector3(0, -frameFrame.height);

        setupTimerLabels();
    }

    private void setupTimerLabels() {
        timerField.Font = skin.label.font;
        fastLevelField.Font = skin.button.font;
        fastLevelField.Color = new Color(0, 0.76f, 0);

        updateLabelPosition();
    }

    private void updateLabelPosition() {
        if (timerField != null) {
            timerField.transform.localPosition = timeFieldPosition;
        }
        if (fastLevelField != null) {
            fastLevelField.transform.localPosition = fastLevelFieldPosition;
        }
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {
        // Any pause freezes both labels, since neither the time nor the text changes.
        if (!Bravelio.Entities.Game.GameCreator.Instance.Game.State.IsAnyPause) {
            time += Time.deltaTime;

            timerField.Text = getTimeString((int)time);

            if (fastLevelField != null) {
                float remaining = fastLevelTime - time;

                if (remaining > 0) {
                    fastLevelField.Text = getTimeString((int)remaining);
                } else if (isInitialized) {
                    Destroy(fastLevelField.gameObject);
                    fastLevelField = null;
                }
            }
        }
    }

    /// <summary>
    /// Whole seconds to minutes and seconds with both padded to two digits: 125 gives 2 and 5,
    /// which is "02:05"; minutes are not capped, so 6000 gives "100:00".
    /// </summary>
    private string getTimeString(int inTime) {
        int min = inTime / 60;
        int sec = inTime % 60;

        return (min < 10 ? "0" : string.Empty) + min + (sec < 10 ? ":0" : ":") + sec;
    }

    private void OnDestroy() {
        skin = null;
        frame = null;
        timerField = null;
        fastLevelField = null;
    }
}
