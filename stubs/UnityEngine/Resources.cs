// Stand-in for the Unity engine (UnityEngine.dll): Resources.Load from the host's prefabs and the files of
// Host.ResourcesPath (text, PNG, WAV/OGG, OBJ), and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    // Done at once: nothing loads in the background.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }

    public static class Resources
    {
        // A path loads the same asset each time, as in Unity.
        internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            Object asset;
            string key = type.Name + ":" + path;
            if (loaded.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            Func<GameObject> build;
            if (Host.Prefabs != null && Host.Prefabs.TryGetValue(path, out build) && type.IsAssignableFrom(typeof(GameObject)))
            {
                asset = BuildPrefab(build);
            }
            else
            {
                asset = LoadFile(path, type);
            }
            if (asset != null)
            {
                loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// Does nothing and returns an operation that is already done, unlike Unity, which frees
        /// unreferenced assets in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        // A prefab lives outside the scene: no messages, not found by Find; Instantiate brings copies into the scene.
        internal static GameObject BuildPrefab(Func<GameObject> build)
        {
            bool outer = GameObject.buildingPrefab;
            GameObject.buildingPrefab = true;
            try
            {
                return build();
            }
            finally
            {
                GameObject.buildingPrefab = outer;
            }
        }

        private static Object LoadFile(string path, Type type)
        {
            string folder = Path.Combine(Host.ResourcesPath ?? "", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            // An untyped load of a name that a texture and its atlas XML share gives the texture.
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => Path.GetExtension(f) == ".xml"))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path))
                {
                    continue;
                }
                Object asset = Read(file, type);
                if (asset != null && type.IsInstanceOfType(asset))
                {
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        private static Object Read(string file, Type type)
        {
            byte[] data = File.ReadAllBytes(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml":
                case ".txt":
                case ".json":
                case ".csv":
                case ".bytes":
                    return new TextAsset { data = data };
                case ".png":
                    // Only the width and height are read from the PNG header and no pixels are
                    // decoded, unlike Unity, which loads the image data.
                    return new Texture2D(data.Length >= 24 ? BigEndian(data, 16) : 0, data.Length >= 24 ? BigEndian(data, 20) : 0);
                case ".wav":
                case ".ogg":
                    return ReadClip(data);
                case ".obj":
                    Mesh mesh = ReadObj(Encoding.UTF8.GetString(data));
                    if (type == typeof(Mesh))
                    {
                        return mesh;
                    }
                    return BuildPrefab(() =>
                    {
                        GameObject go = new GameObject(Path.GetFileNameWithoutExtension(file));
                        go.AddComponent<MeshFilter>().sharedMesh = mesh;
                        go.AddComponent<MeshRenderer>();
                        return go;
                    });
            }
            return null;
        }

        private static int BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        // The length from a WAV's "fmt " and "data" chunks, or from an OGG's sample rate and its last page's granule position.
        private static AudioClip ReadClip(byte[] data)
        {
            // Only the length is set and no samples are loaded, unlike Unity, whose clips carry
            // the audio data.
            AudioClip clip = new AudioClip();
            string text = Encoding.ASCII.GetString(data);
            int format = text.IndexOf("fmt ", StringComparison.Ordinal), samples = text.IndexOf("data", StringComparison.Ordinal);
            if (text.StartsWith("RIFF") && format > 0 && samples > 0 && data.Length >= samples + 8)
            {
                clip.length = (float)BitConverter.ToInt32(data, samples + 4) / BitConverter.ToInt32(data, format + 16);
            }
            else if (text.StartsWith("OggS") && data.Length > 44)
            {
                long granule = BitConverter.ToInt64(data, text.LastIndexOf("OggS", StringComparison.Ordinal) + 6);
                clip.length = (float)granule / BitConverter.ToInt32(data, 40);
            }
            return clip;
        }

        // "v x y z" and "vt u v" lines and "f" faces (fans of "v", "v/vt" or "v/vt/vn" corners, 1-based).
        private static Mesh ReadObj(string text)
        {
            List<Vector3> positions = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> vertexUvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                if (parts[0] == "v" && parts.Length >= 4)
                {
                    positions.Add(new Vector3(Number(parts[1]), Number(parts[2]), Number(parts[3])));
                }
                else if (parts[0] == "vt" && parts.Length >= 3)
                {
                    uvs.Add(new Vector2(Number(parts[1]), Number(parts[2])));
                }
                else if (parts[0] == "f")
                {
                    int first = vertices.Count;
                    for (int i = 1; i < parts.Length; i++)
                    {
                        string[] corner = parts[i].Split('/');
                        int p = int.Parse(corner[0], CultureInfo.InvariantCulture);
                        vertices.Add(positions[p > 0 ? p - 1 : positions.Count + p]);
                        // The third "v/vt/vn" field is never read, so any normals in the file are
                        // dropped and recomputed below.
                        int t = corner.Length > 1 && corner[1] != "" ? int.Parse(corner[1], CultureInfo.InvariantCulture) : 0;
                        vertexUvs.Add(t != 0 ? uvs[t > 0 ? t - 1 : uvs.Count + t] : Vector2.zero);
                        if (i >= 3)
                        {
                            triangles.AddRange(new[] { first, first + i - 2, first + i - 1 });
                        }
                    }
                }
            }
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.uv = vertexUvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
            return mesh;
        }

        private static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
