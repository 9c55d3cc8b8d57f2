using System;
using System.Collections.Generic;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Utils;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class FrontBehaviour : MonoBehaviour {
    [SerializeField]
    private Material surfaceMaterial;
    [SerializeField]
    private GameObject backElementPrefab;
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    [SerializeField]
    private float MIN_ELEMENT_SCALE = 0.5f;
    [SerializeField]
    private float MAX_ELEMENT_SCALE = 1.0f;
    private List<float> positions = new List<float>();

    //==============================================================================
    //		PUBLIC METHODS
    //==============================================================================
    private void Awake() {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Loads the front prefab, copies its mesh, adds a grass strip, and builds an extruded collider
    /// 200 deep and 1000 along z.
    /// </summary>
    public void Initialize(string inFrontSrc, Rect inSurfaceFrame) {
        GameObject front = Instantiate(Resources.Load(inFrontSrc, typeof(GameObject))) as GameObject;
        // The copy keeps later changes off the shared mesh asset.
        Mesh frontMesh = Instantiate(front.GetComponent<MeshFilter>().sharedMesh) as Mesh;
        meshFilter.mesh = frontMesh;
        attachGrass(frontMesh, inSurfaceFrame);
        var col = collider as MeshCollider;
        col.mesh = MeshUtils.AddSidesAndExtrudeMesh(frontMesh, 200, new Vector3(0, 0, 1000));
        // The loaded template is only needed for its mesh, so it is removed right away.
        DestroyImmediate(front);
        renderer.material.color = Color.black;
    }

    public void AttachBackElements(Dictionary<string, int> inElements) {
        string atlasSrc = Armies.GetArmySceneAtlas(PlayerInfo.Instance.CurrentLevel.EnemyArmy);
        GameObject firstBack = GameObject.Find("FirstBack");
        var atlas = BitmapAtlases.Instance.Get(atlasSrc);
        positions = new List<float>();
        foreach(var pair in inElements) {
            var frame = atlas.GetFrame(pair.Key);
            var frontBounds = renderer.bounds;
            // Element counts are given per stage width. For example, 10 on a front half the stage
            // width gives 5.
            int amount = (int)((pair.Value * frontBounds.size.x) / MainSceneBehaviour.STAGE_WIDTH);
            for (int i = 0; i < amount; i++) {
                float position = getPosition(frontBounds, frame.width);
                float scale = UnityEngine.Random.Range(MIN_ELEMENT_SCALE, MAX_ELEMENT_SCALE);
                // Casts down from the top of the front. Positions that miss within 500 units are
                // skipped, so fewer than amount may appear.
                Ray ray = new Ray(new Vector3(position, frontBounds.max.y, 0), Vector3.down);
                RaycastHit hit;
                if (collider.Raycast(ray, out hit, 500.0f)) {
                    GameObject element = Instantiate(backElementPrefab) as GameObject;
                    var script = element.GetComponent<SpriteBehaviour>();
                    // About half the elements are mirrored horizontally.
                    script.Initialize(new Rect(frame.x, frame.y, frame.width, frame.height), UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f ? scale : -scale, scale);
                    // Raising by half the scaled height puts the sprite's bottom on the surface.
                    // The position is set before parenting, so it is in world space.
                    element.transform.localPosition = new Vector3(hit.point.x, hit.point.y + frame.height * scale / 2, firstBack.transform.position.z);
                    element.transform.parent = transform;
                }
            }
        }
    }

    /// <summary>
    /// Makes up to 100 tries for a spot at least half an element width from earlier ones. If all
    /// fail, the last try is used anyway, and it is recorded either way.
    /// </summary>
    private float getPosition(Bounds inFrontBounds, float inElementWidth) {
        float randomPosition = 0;
        for (int j = 0; j < 100; j++) {
            bool collapsed = false;
            float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
            randomPosition = inFrontBounds.min.x + inFrontBounds.size.x * randomValue;
            foreach(float position in positions) {
                if(Mathf.Abs(position - randomPosition) < inElementWidth / 2) {
                    collapsed = true;
                    break;
                }
            }
            if (!collapsed) {
                break;
            }
        }
        positions.Add(randomPosition);
        return randomPosition;
    }

    //==============================================================================
    //		PRIVATE METHODS
    //==============================================================================
    private void OnDestroy() {
        surfaceMaterial = null;
        meshFilter = null;
        meshRenderer = null;
    }

    private void attachGrass(Mesh inMesh, Rect inSurfaceFrame) {
        GameObject surface = new GameObject("Surface");
        MeshRenderer renderer = surface.AddComponent<MeshRenderer>();
        var tex = surfaceMaterial.mainTexture;
        renderer.sharedMaterial = surfaceMaterial;
        renderer.castShadows = false;
        renderer.receiveShadows = false;

        MeshFilter filter = surface.AddComponent<MeshFilter>();
        // The surface is raised by half the frame height. UV width and height are normalized by
        // the texture size, while x and y pass through unchanged.
        filter.mesh = MeshUtils.ExtrudeMeshWithKnockout(inMesh, new Vector3(0, inSurfaceFrame.height / 2, 0), new Rect(inSurfaceFrame.x, inSurfaceFrame.y, inSurfaceFrame.width / tex.width, inSurfaceFrame.height / tex.height));

        surface.transform.parent = gameObject.transform;
        surface.transform.localPosition = new Vector3(0, 0, 0);
    }
}
