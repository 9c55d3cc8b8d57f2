/*
 * Shows an enemy health bar whose sprite is cropped to the current health fraction, then fades it
 * out and hides it. Initialize loads the full frame and hides the bar; each set of Progress
 * re-crops the sprite, makes it fully opaque and visible, and restarts the fade clock that Update
 * reads.
 */
using UnityEngine;
using Bravelio.Utils;

/// <summary>
/// Enemy health behaviour.
/// </summary>
class EnemyHealthBehaviour : SpriteBehaviour {
    private const float PIECES_AMOUNT = 24f;
    private const float FADE_DELAY_TIME = 1.0f;
    private const float FADING_DURATION = 2.0f;

    private Rect frame = new Rect();
    private float progress;
    private float timestamp = 0f;
    
    public void Initialize() {
        BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/units");

        frame = atlas.GetFrame("images/units/enemy_health");
        
        Initialize(frame, 1.0f, 1.0f);
        
        meshRenderer.enabled = false;
    }
    
    public float Progress {
    	
    	get {
    		return progress;
    	}
    	
    	set {
            progress = value;
            // Width snaps to whole 1/24 steps: a 96-wide frame gives steps of 4, so progress 0.51
            // gives 96*0.51/4 = 12.24, rounded to 12, which is 48 wide.
            float period = frame.width / PIECES_AMOUNT;
            
            Initialize(new Rect(frame.x, frame.y, period * (Mathf.Round(frame.width * progress / period)), frame.height), 1.0f, 1.0f);
            
            timestamp = Time.time;
            meshRenderer.material.color = Color.white;
            meshRenderer.enabled = true;
    	}
    }

    private void Update() {

        if (!meshRenderer.enabled) { return; }
        if (Time.time - timestamp <= FADE_DELAY_TIME) { return; }
        if (meshRenderer.material.color.a <= 0) {
            return;
        }

        float alpha = (Time.time - timestamp) / FADING_DURATION;
        // Parabola that peaks at 1 when alpha is 0.5, one second after the set, and falls to 0 at
        // two seconds; it drops to 0.1 near 1.95 s, and the bar is hidden there.
        float smoothAlpha = 1f - 4 * (alpha - 0.5f) * (alpha - 0.5f);

        if (smoothAlpha > 0.1f) {
            meshRenderer.material.color = new Color(1f, 1f, 1f, smoothAlpha);
            
        } else {
            meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Raises the Destroy event.
    /// </summary>
    private void OnDestroy() {
        meshFilter = null;
        meshRenderer = null;
    }
}
