/*
 * Animates a sphere overlay that covers a given area for a set time: Initialize scales it to the
 * area and schedules its destruction, and each frame Update scrolls and pulses its main texture.
 */
using UnityEngine;

class BlackoutBehaviour : MonoBehaviour {
    private const float OFFSET_SCALE = .001f;
    private const float SCALE_STEP = .0005f;

    private const float MIN_SCALE = 1.45f;
    private const float MAX_SCALE = 1.55f;

    #region Fields
    [SerializeField]
    private MeshRenderer sphereRenderer;

    private Vector2 textureOffset = new Vector2();

    private float scale = (MIN_SCALE + MAX_SCALE) / 2;
    private float direction = 1f;

    #endregion

    public void Initialize(float inDuration, float inAreaSize)
    {
        // This local is the ratio of the wanted width to the renderer's current world width. An
        // area of 10 on a sphere 2 wide gives 5.
        var scale = inAreaSize / sphereRenderer.bounds.size.x;

        transform.localScale = new Vector3(scale, scale);

        Destroy(gameObject, inDuration);
    }

    void Update () {
        textureOffset += new Vector2(OFFSET_SCALE, OFFSET_SCALE);
        sphereRenderer.material.SetTextureOffset("_MainTex", textureOffset);

        scale += direction * SCALE_STEP;

        // The direction flips only after the scale has crossed a bound, so it can pass 1.45 or
        // 1.55 by up to one 0.0005 step before turning back.
        if (scale < MIN_SCALE)
        {
            direction = 1f;
        }
        if (scale > MAX_SCALE)
        {
            direction = -1f;
        }

        sphereRenderer.material.SetTextureScale("_MainTex", new Vector2(scale, scale));

    }

    private void OnDestroy()
    {
        sphereRenderer = null;
    }
}
