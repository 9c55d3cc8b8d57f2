/*
 * Places a sprite obstacle tagged "Blocker" on the ground. Initialize sizes its sprite and box
 * collider from an atlas frame, then drops it onto the front collider's surface. After
 * WaitOnDestroy has named another object, Update destroys the blocker once that object is gone.
 */
using Bravelio.Collections;
using Bravelio.Enums;
using Bravelio.Entities.Blockers;
using Bravelio.Utils;
using UnityEngine;

public class BlockerBehaviour : MonoBehaviour
{
	#region Fields

    private Blocker blocker;

    private GameObject waitingObject;
    private bool isWaiting;

    private Vector2 textureOffset;
    private Vector2 textureScale;

    #endregion

    public void Initialize(BlockerInfo inBlocker, float inSizeZ)
    {
        blocker = inBlocker.Blocker;

        var atlas = BitmapAtlases.Instance.Get("images/units");
        var frame = atlas.GetFrame(inBlocker.Src);

        var colliderSize = new Vector3(frame.width, frame.height, inSizeZ);

        var sprite = gameObject.GetComponent<SpriteBehaviour>();
        sprite.Initialize(frame);

        var collider = (BoxCollider)this.collider;
        collider.size = colliderSize;

        // Moving the centre by half the depth makes the box run from z 0 to inSizeZ instead of
        // straddling the pivot.
        collider.center = new Vector3(0, 0, colliderSize.z / 2);

        name = "BlockerTrigger";
        tag = "Blocker";

        // This call must follow the collider setup, because the ground offset is read from the
        // collider's bounds.
        initializePositionAndRotation();
    }

    #region Properties

    public Blocker Blocker
    {
        get
        {
            return blocker;
        }
    }

    public GameObject WaitingObject
    {
        get
        {
            return waitingObject;
        }
    }

    #endregion

    public void WaitOnDestroy(GameObject inGameObject)
    {
        waitingObject = inGameObject;

        isWaiting = true;
    }   

    #region Privates

    private void initializePositionAndRotation()
    {
        RaycastHit hit;

        var ray = new Ray(transform.position, Vector3.down);

        // The ray starts at the blocker and reaches at most the front collider's height. On a
        // miss, position and rotation stay as they were.
        if (GameObjectCollection.FrontCollider.Raycast(ray, out hit, GameObjectCollection.FrontCollider.bounds.size.y))
        {
            // Lifts the pivot by its height above the collider's bottom, so the box rests on the
            // hit point.
            transform.position = hit.point + new Vector3(0, collider.transform.position.y - collider.bounds.min.y);
            transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
        }
    }

    private void Update()
    {
        // Unity's equality makes a destroyed object compare equal to null, so this fires once the
        // watched object is destroyed. isWaiting is never cleared.
        if (isWaiting && waitingObject == null)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        waitingObject = null;
    }

    #endregion
}
