/*
 * Caches the renderer and collider of the scene object named "Front", looked up by name on first
 * access and again whenever the cached value reads as null; Dispose drops both so the next scene
 * finds its own.
 */
using UnityEngine;

namespace Bravelio.Collections
{
    /// <summary>
    /// Components of the battle scene's objects that many scripts ask for, found once per scene.
    /// </summary>
    public static class GameObjectCollection
    {
        #region variables

        /// <summary>
        /// Name that both lookups search for; if no object has it, both properties return null.
        /// </summary>
        private const string FRONT = "Front";

        private static Renderer frontRenderer;
        private static Collider frontCollider;

        #endregion

        #region access

        public static Renderer FrontRenderer
        {
            get
            {
                // Unity's null check is also true for a destroyed component, so after a scene
                // change the object is looked up again; if none is found, the field stays null and
                // every access repeats the search.
                if (frontRenderer == null)
                {
                    GameObject front = GameObject.Find(FRONT);
                    frontRenderer = front != null ? front.renderer : null;
                }
                return frontRenderer;
            }
        }

        public static Collider FrontCollider
        {
            get
            {
                if (frontCollider == null)
                {
                    GameObject front = GameObject.Find(FRONT);
                    frontCollider = front != null ? front.collider : null;
                }
                return frontCollider;
            }
        }

        #endregion

        #region public methods

        /// <summary>Forgets the found components (the scene is left).</summary>
        public static void Dispose()
        {
            frontRenderer = null;
            frontCollider = null;
        }

        #endregion
    }
}
