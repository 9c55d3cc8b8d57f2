/*
 * Spawns a poison cloud sized by damage area, plus a skull-textured plane that fades in and
 * wobbles. SetProperties must run first. It reads the Gas skill duration, builds the objects
 * through initialize, parents them and sizes the trigger. It also starts the coroutine that stops
 * particle emission. Update then deforms the plane each frame through doWave and updateValue,
 * which share the per-vertex direction array built in initialize.
 */
using System.Collections;
using Bravelio.Entities.Skills;
using Bravelio.Enums;
using UnityEngine;

internal class CloudBehaviour : BulletResultBehaviour {
    private const float CLOUD_WIDTH = 200;
    private const float CLOUD_HEIGHT = 120;
    private const float CLOUD_DEPTH = 400;
    private const float MAX_ALPHA = 0.5f;
    private const float ALPHA_STEP = 0.002f;

    [SerializeField]
    private GameObject bigCloudPrefab;
    [SerializeField]
    private GameObject mediumCloudPrefab;
    [SerializeField]
    private GameObject smallCloudPrefab;
    [SerializeField]
    private GameObject wavePlanePrefab;

    private GameObject cloud;
    private MeshRenderer waveRenderer;
    private Mesh waveMesh;

    private float attackPower;
    private float cloudLifeTime;
    private Vector3[] vertDirections;
    private float alpha;

    /// <summary>
    /// Damage spread over the cloud's life, e.g. 300 power over 5 s gives 60 per second.
    /// </summary>
    public float AttackPerSecond {
        get {
            return attackPower / cloudLifeTime;
        }
    }

    //==============================================================================
    //		PUBLIC METHODS
    //==============================================================================
    public override void SetProperties(float inDamageArea, float inAttackPower) {
        SkillInfo skill = Skills.GetSkill(Skill.Gas);
        // Must be set before initialize, which schedules destruction of this object after
        // cloudLifeTime.
        cloudLifeTime = skill.Duration;
        attackPower = inAttackPower;
        // Area above 200 picks the big cloud, above 80 up to 200 the medium one, 80 or less the
        // small one; e.g. 150 gives medium.
        if (inDamageArea > CLOUD_WIDTH) {
            initialize(bigCloudPrefab);
        }
        else if (inDamageArea <= CLOUD_WIDTH && inDamageArea > 80) {
            initialize(mediumCloudPrefab);
        }
        else {
            initialize(smallCloudPrefab);
        }
        cloud.transform.parent = transform;
        waveRenderer.transform.parent = transform;
        BoxCollider box = collider as BoxCollider;
        // Center z of 200 with depth 400 makes the trigger span z from 0 to 400.
        box.center = new Vector3(0, 0, CLOUD_WIDTH);
        box.size = new Vector3(CLOUD_WIDTH, CLOUD_HEIGHT, CLOUD_DEPTH);
        gameObject.name = "CloudTrigger";
        StartCoroutine(destroyAfter(cloudLifeTime));
    }

    //==============================================================================
    //		PRIVATE CALLBACKS
    //==============================================================================
    private void Update() {
        if(waveMesh != null) {
            // Alpha rises 0.002 per frame, not per second, so the fade from 0 to 0.5 takes about
            // 250 frames and then stops.
            if (alpha + ALPHA_STEP <= MAX_ALPHA) {
                alpha += ALPHA_STEP;
                waveRenderer.material.SetColor("_Color", new Color(1, 1, 1, alpha));
            }
            // Only z has a nonzero step, so vertices drift 0.1 per frame along z between -3 and 3;
            // x and y are only clamped to plus or minus 50.
            doWave(waveMesh, new Vector3(50, 50, 3), new Vector3(0, 0, 0.1f));
        }
    }

    //==============================================================================
    //		PRIVATE METHODS
    //==============================================================================
    private IEnumerator destroyAfter(float inEmitTime) {
        ParticleEmitter emitter = cloud.GetComponent<ParticleEmitter>();
        // Emission stops minEnergy seconds before the lifetime ends, e.g. 5 s life and 1.5 s
        // minEnergy stops it at 3.5 s, so the last particles get time to live out.
        yield return new WaitForSeconds(inEmitTime - emitter.minEnergy);
        if (emitter != null) {
            emitter.emit = false;
        }
    }

    private void initialize(GameObject inCloudPrefab) {
        cloud = Instantiate(inCloudPrefab) as GameObject;

        GameObject cloudWavePlane = Instantiate(wavePlanePrefab) as GameObject;
        waveRenderer = cloudWavePlane.renderer as MeshRenderer;
        var atlas = Bravelio.Utils.BitmapAtlases.Instance.Get("images/units");
        var skullFrame = atlas.GetFrame("images/skills/skull");
        var size = waveRenderer.bounds.size;
        // Sizes the plane so its world size matches the skull frame's width and height; the -1 z
        // scale mirrors it.
        var scale = new Vector3(skullFrame.width / size.x, skullFrame.height / size.y, -1);
        cloudWavePlane.transform.localScale = scale;
        // Since scale times mesh size equals the frame size, tiling reduces to frame size over
        // atlas size, so only the skull region is sampled.
        waveRenderer.material.SetTextureScale("_MainTex", new Vector2(scale.x * size.x / atlas.TotalWidth, scale.y * size.y / atlas.TotalHeight));
        waveRenderer.material.SetTextureOffset("_MainTex", new Vector2(skullFrame.x, 1 - skullFrame.y - scale.y * size.y / atlas.TotalHeight));
        waveRenderer.material.SetColor("_Color", new Color(1, 1, 1, 0));
        MeshFilter filter = cloudWavePlane.GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this plane its own mesh instance, so doWave's vertex edits affect
        // only this plane.
        waveMesh = filter.mesh;
        vertDirections = new Vector3[waveMesh.vertexCount];
        cloudWavePlane.transform.Rotate(new Vector3(30, 0, 0));
        cloudWavePlane.transform.Translate(Vector3.up * size.y / 2);
        for (int i = 0; i < waveMesh.vertexCount; i++) {
            vertDirections[i] = Vector3.one;
        }
        Destroy(gameObject, cloudLifeTime);
    }

    private void OnDestroy() {
        cloud = null;
        waveRenderer = null;
        waveMesh = null;
        bigCloudPrefab = null;
    }

    private void doWave(Mesh inMesh, Vector3 inAmplitude, Vector3 inStep) {
        Vector3[] verts = inMesh.vertices;
        for (int i = 0; i < verts.Length; ++i) {
            Vector3 point = verts[i];
            Vector3 direction = vertDirections[i];
            Vector3 newPoint = point + new Vector3(direction.x * inStep.x, direction.y * inStep.y, direction.z * inStep.z);
            float dirX, dirY, dirZ = 0;
            verts[i].x = updateValue(inAmplitude.x, newPoint.x, direction.x, out dirX);
            verts[i].y = updateValue(inAmplitude.y, newPoint.y, direction.y, out dirY);
            verts[i].z = updateValue(inAmplitude.z, newPoint.z, direction.z, out dirZ);
            vertDirections[i] = new Vector3(dirX, dirY, dirZ);
        }

        inMesh.vertices = verts;
    }

    /// <summary>
    /// Clamps a coordinate to plus or minus the amplitude and reverses direction at a bound: with
    /// amplitude 3, 3.05 returns 3 and direction -1; values inside keep the old direction.
    /// </summary>
    private float updateValue(float inAmplitude, float inNewValue, float inDirection, out float inUpdatedDirection) {
        inUpdatedDirection = inDirection;
        float updatedValue = inNewValue;
        if (updatedValue > inAmplitude) {
            updatedValue = inAmplitude;
            inUpdatedDirection = -1;
        }
        else if (updatedValue < -inAmplitude) {
            updatedValue = -inAmplitude;
            inUpdatedDirection = 1;
        }
        return updatedValue;
    }
}
