// Stand-in for the Unity engine (UnityEngine.dll): Camera, orthographic over the 1280x800 screen (screen y bottom-up).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;

        // The enabled camera of an object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
        public float far { get { return farClipPlane; } set { farClipPlane = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // World units per screen pixel: the orthographic size is half the view's height.
        private float UnitsPerPixel { get { return orthographicSize / (Screen.height / 2f); } }

        /// <summary>
        /// Maps orthographically and ignores the camera's rotation even when orthographic is false,
        /// unlike Unity, which projects by perspective then.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        // From the camera's plane straight into the scene (+z).
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 origin = ScreenToWorldPoint(p);
            origin.z = transform.position.z;
            // The ray always points along +z, unlike Unity, where it follows the way the camera
            // faces.
            return new Ray(origin, Vector3.forward);
        }
    }
}
