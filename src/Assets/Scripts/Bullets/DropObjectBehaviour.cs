/*
 * A collectible drop sprite that rises, grows from 0.1 toward full size, and is collected when the
 * player presses on its collider; uncollected drops are destroyed after 10 seconds.
 */
using Bravelio.Entities;
using Bravelio.Entities.Drops;
using Bravelio.Utils;
using UnityEngine;

class DropObjectBehaviour : MonoBehaviour {
    #region constants

    private const float DESTROY_DELAY = 10.0f;
    private const float VELOCITY = 100;
    private const float START_SCALE = 0.1f;
    private const float SCALE_STEP = 0.1f;
    #endregion

    private DropInfo drop;
    private SpriteBehaviour dropScript;
    private Rect dropFrame;
    private float dropScale;

    //==============================================================================
    //		PUBLIC METHODS
    //==============================================================================
    public void Initialize(DropInfo inDrop) {
        drop = inDrop;
        var atlas = BitmapAtlases.Instance.Get("images/units");
        dropFrame = atlas.GetFrame(drop.Src);
        dropScript = gameObject.GetComponent<SpriteBehaviour>();
        dropScript.Initialize(dropFrame, START_SCALE, START_SCALE);
        dropScale = START_SCALE;
        var box = collider as BoxCollider;
        // The trigger is twice the sprite's size plus 20 extra in height, so a press near the
        // sprite still counts.
        box.size = new Vector3(dropFrame.width * 2, dropFrame.height * 2 + 20, VELOCITY);
        box.center = new Vector3(0, 0, 50);
        // Rises at 100 units per second through the rigidbody.
        rigidbody.velocity = Vector3.up * VELOCITY;
        Destroy(gameObject, DESTROY_DELAY);
    }

    //==============================================================================
    //		PRIVATE CALLBACKS
    //==============================================================================
    private void Update() {
        // Grows by 0.1 per frame and stops once another step would reach 1.
        if(dropScale + SCALE_STEP < 1) {
            dropScale += SCALE_STEP;
            dropScript.Initialize(dropFrame, dropScale, dropScale);
        }
        if (Input.GetMouseButton(0)) {
            RaycastHit hit;
            // Only a ray within 1000 units that hits this object's own collider collects it.
            if(Physics.Raycast(Camera.mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 1000) && hit.collider == collider) {
                if (drop != null) {
                    PlayerInfo.Instance.CurrentLevelStatistics.AddDrop(drop); 
                }
                // Removed within the same frame, so the drop cannot be added again on the next
                // Update while the button is held.
                GameObject.DestroyImmediate(gameObject);
            }
        }
    }

    //==============================================================================
    //		PRIVATE METHODS
    //==============================================================================
    private void OnDestroy() {
        drop = null;
        dropScript = null;
    }
}
