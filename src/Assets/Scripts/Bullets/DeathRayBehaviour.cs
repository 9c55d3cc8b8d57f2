/*
 * Drives a death ray that slides sideways and deals damage through a screen-tall box trigger.
 * Initialize stores lifetime and power, sizes the trigger, schedules destruction, and builds the
 * background sprite. It also builds two mirrored columns of flare sprites. It then sets
 * isInitialized so Update can move the ray and step every flare through a 23-frame strip in the
 * units atlas.
 */
using Bravelio.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeathRayBehaviour : MonoBehaviour {
    #region constants
    private const float RAY_VELOCITY = 0.1f;
    private const float RAY_DEPTH = 300.0f;
    private const int RAY_SEQUENCE_FRAMES = 23;
    private const float FPS = 6;
    #endregion

    [SerializeField]
    private SpriteBehaviour back;
    [SerializeField]
    private GameObject flares;
    [SerializeField]
    private Material material;

    /// <summary>
    /// Total power spread over the lifetime, e.g. 200 over 4 s is 50 per second.
    /// </summary>
    public float AttackPerSecond {
        get {
            return totalPower / lifeTime;
        }
    }

    private bool isInitialized;
    private float lifeTime;
    private float totalPower;
    private System.Random randomizer = new System.Random();
    private SpriteBehaviour[] leftFlares;
    private SpriteBehaviour[] rightFlares;
    private int[] leftFlaresInitFrames;
    private int[] rightFlaresInitFrames;
    private Rect flaresSequence;
    private int flareHeight;
    private int flaresAmount;
    private float flareStep;
    private int framesCounter;
    private int fpsCounter;

    //==============================================================================
    //		PUBLIC METHODS
    //==============================================================================
    public void Initialize(float inLifetime, float inTotalAttackPower) {
        lifeTime = inLifetime;
        totalPower = inTotalAttackPower;
        var box = collider as BoxCollider;
        // A column 10 wide and one screen high; a center y of minus half the screen height makes
        // it hang down from the object's origin, and z spans 0 to 300.
        box.size = new Vector3(10, Screen.height, RAY_DEPTH);
        box.center = new Vector3(0, -Screen.height / 2f, 150.0f);
        Destroy(gameObject, inLifetime);
        gameObject.name = "DeathRayTrigger";
        setupBack();
        setupFlares();
        isInitialized = true;
    }

    //==============================================================================
    //		PRIVATE CALLBACKS
    //==============================================================================
    private void Update() {
        if (isInitialized) {
            transform.Translate(RAY_VELOCITY, 0, 0);
            // The counter must pass 6, so flares advance one frame every 7 Update calls, tied to
            // frame rate rather than time.
            if (++fpsCounter > FPS) {
                fpsCounter = 0;
                for (int i = 0; i < flaresAmount; i++) {
                    // Each flare shows frame (start + counter) mod 23, e.g. start 20 and counter 5
                    // give frame 2, offset 2 * flareStep; random starts keep flares out of step.
                    rightFlares[i].TextureOffset = new Vector2(0, (rightFlaresInitFrames[i] + framesCounter) % RAY_SEQUENCE_FRAMES * flareStep);
                    leftFlares[i].TextureOffset = new Vector2(0, (leftFlaresInitFrames[i] + framesCounter) % RAY_SEQUENCE_FRAMES * flareStep);
                }
                framesCounter = (framesCounter + 1) % RAY_SEQUENCE_FRAMES;
            }
        }
    }

    //==============================================================================
    //		PRIVATE METHODS
    //==============================================================================
    private void OnDestroy() {
        back = null;
        flares = null;
        randomizer = null;
        leftFlares = null;
        rightFlares = null;
    }

    private void setupBack() {
        Texture texture = back.renderer.material.GetTexture("_MainTex");
        back.Initialize(new Rect(0, 0, Screen.height, texture.height), 1, 1);
        back.SetCenterPoint(new Vector2(0, 0.5f));
    }

    private void setupFlares() {
        List<SpriteBehaviour> leftFlaresContainer = new List<SpriteBehaviour>();
        List<SpriteBehaviour> rightFlaresContainer = new List<SpriteBehaviour>();
        List<int> leftFlaresInitialContainer = new List<int>();
        List<int> rightFlaresInitialContainer = new List<int>();

        var atlas = BitmapAtlases.Instance.Get("images/units");
        flaresSequence = atlas.GetFrame("images/skills/deathray");
        // Integer height of one frame in the strip, e.g. a 460-pixel strip gives 20; flaresAmount
        // then fills the screen height, so 600 / 20 gives 30 flares per side.
        flareHeight = (int)flaresSequence.height / RAY_SEQUENCE_FRAMES;
        flaresAmount = Screen.height / flareHeight;
        // Texture offset that moves a flare from one frame of the strip to the next.
        flareStep = flareHeight / atlas.TotalHeight;
        for (int i = 0; i < flaresAmount; i++) {
            int initFrame;
            // Right and left flares share index i, so all four arrays line up row by row with
            // their start frames.
            var flare = attachFlare("RightFlare", out initFrame, i, 1);
            rightFlaresContainer.Add(flare);
            rightFlaresInitialContainer.Add(initFrame);

            flare = attachFlare("LeftFlare", out initFrame, i, -1);
            leftFlaresContainer.Add(flare);
            leftFlaresInitialContainer.Add(initFrame);
        }
        rightFlares = rightFlaresContainer.ToArray();
        leftFlares = leftFlaresContainer.ToArray();
        rightFlaresInitFrames = rightFlaresInitialContainer.ToArray();
        leftFlaresInitFrames = leftFlaresInitialContainer.ToArray();
    }

    private SpriteBehaviour attachFlare(string inName, out int inInitFrame, int inIndex, int inScale) {
        GameObject flareObject = new GameObject(inName);
        SpriteBehaviour script = flareObject.AddComponent<SpriteBehaviour>();
        inInitFrame = randomizer.Next(RAY_SEQUENCE_FRAMES);
        flareObject.renderer.castShadows = flareObject.renderer.receiveShadows = false;
        script.Material = material;
        // Right flares use scale 1 anchored at their left edge; left flares use scale -1 anchored
        // at their right edge, so the two columns mirror each other.
        script.SetCenterPoint(new Vector2(inScale > 0 ? 0 : 1, 1));
        // The source rect is only one frame tall; TextureOffset below picks which frame shows.
        script.Initialize(new Rect(flaresSequence.x, flaresSequence.y, flaresSequence.width, flareHeight), inScale, 1);
        script.TextureOffset = new Vector2(0, inInitFrame * flareStep);
        flareObject.transform.parent = flares.transform;
        // Flares stack downward one frame height apart, matching the trigger that hangs below the
        // origin.
        flareObject.transform.localPosition = new Vector3(0, -inIndex * flareHeight, 0);
        return script;
    }
}
