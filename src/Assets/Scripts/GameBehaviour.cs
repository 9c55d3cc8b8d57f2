/*
 * Sets up and runs a Unity battle scene. Awake subscribes to the static game events and creates
 * the shared unit lists, then lays out the backgrounds, front surface, start points and edge
 * triggers from the enemy army's atlas. Start places the camera and begins a repeating coroutine
 * that groups nearby player units. Update and LateUpdate turn touch and mouse input into pinch
 * zoom, horizontal camera drags and scene clicks. The event handlers spawn units, drops, blockers,
 * bullets and skill effects, adding player units to AliveUnits[0] and enemy units to per-priority
 * lists; OnDestroy unsubscribes and clears the statics.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Bravelio.Collections;
using Bravelio.Controllers;
using Bravelio.Enums;
using Bravelio.Entities;
using Bravelio.Entities.Game;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Blockers;
using Bravelio.Entities.Bullets;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Drops;
using Bravelio.Entities.Units;
using Bravelio.Entities.Sounds;
using Bravelio.Utils;

public class GameBehaviour : MonoBehaviour
{
	/// <summary>
	/// Holds a single inner list at index 0 with the player's units. The grouping pass removes
	/// destroyed or dead units from it and sorts it by descending x.
	/// </summary>
	public static List<List<UnitBehaviour>> AliveUnits { get; private set; }
	/// <summary>
	/// One list per enemy priority, in ascending priority order. It is rebuilt from enemyUnits when
	/// a new priority appears, and its inner lists are the same objects stored there, so an add or
	/// remove through either one shows in both.
	/// </summary>
	public static List<List<UnitBehaviour>> EnemyUnits { get; private set; }

	[SerializeField]
	private GameObject front;
	[SerializeField]
	private GameObject sky;

	[SerializeField]
	private GameObject blockerPrefab;
	[SerializeField]
	private GameObject bulletPrefab;
	[SerializeField]
	private GameObject unitPrefab;
	[SerializeField]
	private GameObject deathRayPrefab;
	[SerializeField]
	private GameObject blackoutPrefab;

	[SerializeField]
	private GameObject dropObjectPrefab;
	[SerializeField]
	private GameObject enemyHealthPrefab;

	[SerializeField]
	private Material backMaterial;

	[SerializeField]
	private GameObject groupIndicatorPrefab;

	[SerializeField]
	private GameObject leftSceneEdgeTrigger;
	[SerializeField]
	private GameObject rightSceneEdgeTrigger;

	/// <summary>
	/// Z depth at which drops are placed.
	/// </summary>
	[SerializeField]
	private int DROPS_DEPTH;
	/// <summary>
	/// UNITS_DEPTH is the z of the unit start line, and UNITS_DEPTH_RANGE is the width of the
	/// random z spread around it. SCROLL_PRECISION is how far the front must be wider than the view
	/// before edge clamping applies. DRAG_PRECISION is the largest pointer travel, in pixels, that
	/// still counts as a click.
	/// </summary>
	[SerializeField]
	private int UNITS_DEPTH;
	[SerializeField]
	private int UNITS_DEPTH_RANGE;
	[SerializeField]
	private float SCROLL_PRECISION;
	[SerializeField]
	private float DRAG_PRECISION;

	/// <summary>
	/// Used both as the delay in seconds before the first grouping pass and as the largest x
	/// distance from a group's first unit to a member.
	/// </summary>
	private const float GROUP_LENGTH = 10f;

	/// <summary>
	/// Replaced in setupCamera by the front width minus the stage width; scroll adds its own left
	/// limit to get the camera's right limit.
	/// </summary>
	private float CAM_RIGHT_EDGE = 50f;
	private const float CAM_LEFT_EDGE = 0f;
	private const float CAM_Y = 0f;
	private const float CAM_Z = -100f;

	private const int DROP_RANDOM_RANGE = 100;

	private Vector3 playerUnitStartPoint;
	private Vector3 enemyUnitStartPoint;
	/// <summary>
	/// Set when each base is created and passed as the x for units spawned at Vector3.zero on that
	/// side.
	/// </summary>
	private float enemyStartAttackPoint;
	private float playerStartAttackPoint;

	private Ortho2dCamera cameraScript;
	private Renderer frontRenderer;
	private List<SpriteBehaviour> backgrounds = new List<SpriteBehaviour>();
	/// <summary>
	/// Kept parallel to backgrounds. x is the layer's horizontal offset from the left edge, y its
	/// vertical offset at setup, and z its parallax factor for texture scrolling.
	/// </summary>
	private List<Vector3> back_offsets = new List<Vector3>();
	/// <summary>
	/// Captured before the camera is resized, so scroll can keep the vertical framing relative to
	/// the first orthographic size.
	/// </summary>
	private float startViewHeightMargin;
	private System.Random randomizer;

	private IGame game;
	private Vector3 mouseDownPosition;
	private Vector3 prevMousePosition;
	private bool isDragging;
	private bool isScaling;

	/// <summary>
	/// A SortedDictionary keyed by priority, so iterating it yields the buckets in ascending
	/// priority.
	/// </summary>
	public static SortedDictionary<int, List<UnitBehaviour>> enemyUnits;

    private void Awake()
    {
		// The shared lists are created before the handlers are subscribed, because onUnitCreating
		// and onUnitDied write into them.
		AliveUnits = new List<List<UnitBehaviour>>();
		AliveUnits.Add(new List<UnitBehaviour>());
		enemyUnits = new SortedDictionary<int, List<UnitBehaviour>>();
		EnemyUnits = new List<List<UnitBehaviour>>();

		game = GameCreator.Instance.Game;
		Bravelio.Entities.Game.Game.StartLevelEvent += onStarted;
		Bravelio.Entities.Game.Game.CreateUnitEvent += onUnitCreating;
		Bravelio.Entities.Game.Game.UnitDiedEvent += onUnitDied;
		Bravelio.Entities.Game.Game.DropEvent += onDropped;
		Bravelio.Entities.Game.Game.ArtilleryEvent += onArtilleryApplying;
		Bravelio.Entities.Game.Game.MinesEvent += onMinesApplying;
		Bravelio.Entities.Game.Game.UniqueUnitEvent += onUniqueUnitApplying;
		Bravelio.Entities.Game.Game.BackupEvent += onBackupApplying;
		Bravelio.Entities.Game.Game.GasEvent += onGasApplying;
		Bravelio.Entities.Game.Game.DeathRayEvent += onDeathRayApplying;
		Bravelio.Entities.Game.Game.BlackoutStartEvent += onBlackoutStarting;
		
		randomizer = new System.Random();

		Level level = PlayerInfo.Instance.CurrentLevel;

        string armyAtlasSrc = Armies.GetArmySceneAtlas(level.EnemyArmy);
		BitmapAtlas armyAtlas = BitmapAtlases.Instance.Get(armyAtlasSrc);
        Texture texture = Resources.Load(armyAtlasSrc) as Texture;

        // Puts the army atlas texture on the shared background material.
        backMaterial.SetTexture("_MainTex", texture);
		ArmyInfo armyInfo = Armies.GetArmy(level.EnemyArmy);

        setupBackgrounds(armyInfo, armyAtlas);
		// setupFront assigns frontRenderer, which setupStartPoints and setupEdgeTriggers then
		// read, so this order must be kept.
		setupFront(level.FrontSrc, armyInfo, armyAtlas);
		setupStartPoints();
		setupEdgeTriggers();
	}

    private void Start()
    {
		// Runs in Start after Awake has set frontRenderer, which setupCamera reads.
		setupCamera();

		GameController.Instance.CheckForIntroducing();

		// The first pass waits GROUP_LENGTH (10) seconds, and each later pass waits 0.5 s.
		StartCoroutine(updateUnitGroups(GROUP_LENGTH));		
	}

	/// <summary>
	/// Groups player units greedily. Every live unit's indicator is hidden first. The unit then
	/// joins the first group whose first unit is the same unit type and is less than GROUP_LENGTH
	/// away in x, and that first unit gets an indicator, created if it has none, showing the
	/// group's count. Because the list is sorted by descending x, the first unit of each group is
	/// its rightmost. For example, soldiers at x 100, 95 and 80 form a group of two led by 100, and
	/// the unit at 80 starts its own group.
	/// </summary>
	private IEnumerator updateUnitGroups(float inDelay)
    {
		yield return new WaitForSeconds(inDelay);

		var unitGroups = new List<List<UnitBehaviour>>();

        List<UnitBehaviour> aliveUnits = AliveUnits[0];
        for (int i = 0; i < aliveUnits.Count; i++)
		{
			UnitBehaviour unit = aliveUnits[i];
			if(unit != null && unit.Health > 0)
			{
				var indicatorScript = unit.gameObject.GetComponentInChildren<GroupIndicatorBehaviour>();
				if (indicatorScript != null)
				{
					indicatorScript.Show(false);
				}

				bool isExist = false;
				foreach (var group in unitGroups)
				{
					// Distance is measured only to the group's first unit, so a chain of units
					// each 9 apart still splits once a unit is 10 or more from that first unit.
					var firstElement = group[0];
					if (firstElement != null && firstElement.Unit.Unit == unit.Unit.Unit && 
						Mathf.Abs(firstElement.transform.position.x - unit.transform.position.x) < GROUP_LENGTH)
					{
						group.Add(unit);

						indicatorScript = firstElement.gameObject.GetComponentInChildren<GroupIndicatorBehaviour>();
						if (indicatorScript == null)
                        {
							var indicator = Instantiate(groupIndicatorPrefab) as GameObject;
							indicatorScript = indicator.GetComponent<GroupIndicatorBehaviour>();
							indicator.transform.parent = firstElement.transform;
							indicator.transform.localPosition = new Vector3(0, firstElement.GroupIndicatorPosY, 0);
						}

						indicatorScript.Show(true);
						indicatorScript.Amount = group.Count;

						isExist = true;

                        break;
					}
				}
				if (!isExist)
				{
					var group = new List<UnitBehaviour>();
					group.Add(unit);
					unitGroups.Add(group);
				}
			}
			else
            {
				// Removes a destroyed or dead unit; the decrement makes the loop re-check the
				// element that shifted into this index.
				aliveUnits.RemoveAt(i--);
            }
		}

		sortUnits();

		// Each pass schedules the next one, so the loop runs until this component is destroyed.
		StartCoroutine(updateUnitGroups(0.5f));
    }

	private void sortUnits()
    {
		// The arguments are swapped, so player units end up sorted by descending x.
		AliveUnits[0].Sort((UnitBehaviour inUnit1, UnitBehaviour inUnit2) => { return compareUnitsPosition(inUnit2, inUnit1); });

		foreach (var units in EnemyUnits)
        {
			// Each bucket holds a single priority, so in practice this sorts by ascending x.
			units.Sort(compareUnitPriorityAndPosition);
		}
    }

	private void Update()
	{
		// Reset every frame; LateUpdate reads it in the same frame.
		isScaling = false;

		bool isButtonDown = false;

		int activeFingerCount = 0;
		foreach (var touch in Input.touches)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				activeFingerCount++;
			}
		}

		// Pinch: ChangeSize receives the previous finger distance minus the current one. Fingers
		// moving from 200 to 240 apart give -40.
		if (activeFingerCount == 2 && !game.State.IsAnyPause)
		{
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);

			float currentDist = Vector2.Distance(touch0.position, touch1.position);
			float prevDist = Vector2.Distance(touch0.position - touch0.deltaPosition, touch1.position - touch1.deltaPosition);
			cameraScript.ChangeSize(prevDist - currentDist);

			isScaling = true;
		}
		else if (activeFingerCount == 1 || Input.GetMouseButton(0))
		{
			isButtonDown = true;
		}

		// Screen y counts from the bottom, so a press in the bottom quarter of the screen never
		// starts a drag.
		if (isButtonDown && !isDragging && !game.State.IsAnyPause && Input.mousePosition.y > Screen.height/4)
		{
			mouseDownPosition = Input.mousePosition;
			prevMousePosition = Input.mousePosition;
			isDragging = true;
		}
		else if (!isButtonDown && isDragging)
		{
			isDragging = false;
		}
	}

	private void LateUpdate()
	{
		if (isDragging)
		{
			// The camera moves opposite to the pointer: moving the pointer 30 px to the right
			// calls scroll(-30).
			Vector3 delta = Input.mousePosition - prevMousePosition;
			scroll(-delta.x);
			prevMousePosition = Input.mousePosition;
		}
		else if (isScaling)
        {
			// After a pinch, scroll(0) re-clamps the camera to its new size.
			scroll(0);
		}

		if (Input.GetMouseButtonUp(0))
		{
			// mouseDownPosition changes only when a drag starts, so the release is measured
			// against the last drag start.
			if ((Input.mousePosition - mouseDownPosition).magnitude < DRAG_PRECISION)
			{
				handleObjectsUnderPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			}
		}
	}

	/// <summary>
	/// Casts a ray along +z from the click's world point up to the far side of the unit band. Any
	/// hit collider that carries a ButtonBehaviour consumes the click. Otherwise the click is
	/// passed to GameController.HandleSceneClick.
	/// </summary>
	private void handleObjectsUnderPoint(Vector3 inPosition)
	{
		var direction = new Vector3(0, 0, 1);
		var ray = new Ray(new Vector3(inPosition.x, inPosition.y, inPosition.z), direction);

		// Example: with the click at z -100, UNITS_DEPTH 0 and a range of 50, the ray length is
		// 150.
		var distance = UNITS_DEPTH + UNITS_DEPTH_RANGE - inPosition.z;
		var hits = Physics.RaycastAll(ray, distance);

		Debug.DrawRay(ray.origin, ray.direction * (UNITS_DEPTH + UNITS_DEPTH_RANGE), Color.green, 4f);

        for(int i = hits.Length - 1; i >= 0; i--)
        {
			GameObject go = hits[i].collider.gameObject;
			if (go != null)
			{
				ButtonBehaviour buttonScript = go.GetComponent<ButtonBehaviour>();
				if (buttonScript != null)
				{
					return;
				}
			}
		}

		GameController.Instance.HandleSceneClick(inPosition);
	}

	private void createBases()
	{
		Bounds bounds = frontRenderer.bounds;
		// Puts one base at the front's left edge (flag false) and one at its right edge (flag
		// true), at the start points' y and z.
		GameController.Instance.CreateUnit(Unit.Base, false, new Vector3(bounds.min.x, playerUnitStartPoint.y, playerUnitStartPoint.z));
		GameController.Instance.CreateUnit(Unit.Base, true, new Vector3(bounds.max.x, enemyUnitStartPoint.y, enemyUnitStartPoint.z));
	}

	private void OnDestroy()
	{
		randomizer = null;

		// The events are static and keep this instance alive through its handlers, so every
		// subscription made in Awake is removed here.
		Bravelio.Entities.Game.Game.StartLevelEvent -= onStarted;
		Bravelio.Entities.Game.Game.CreateUnitEvent -= onUnitCreating;
		Bravelio.Entities.Game.Game.UnitDiedEvent -= onUnitDied;
		Bravelio.Entities.Game.Game.DropEvent -= onDropped;
		Bravelio.Entities.Game.Game.ArtilleryEvent -= onArtilleryApplying;
		Bravelio.Entities.Game.Game.MinesEvent -= onMinesApplying;
		Bravelio.Entities.Game.Game.UniqueUnitEvent -= onUniqueUnitApplying;
		Bravelio.Entities.Game.Game.BackupEvent -= onBackupApplying;
		Bravelio.Entities.Game.Game.GasEvent -= onGasApplying;
		Bravelio.Entities.Game.Game.DeathRayEvent -= onDeathRayApplying;
		Bravelio.Entities.Game.Game.BlackoutStartEvent -= onBlackoutStarting;

		// After this, other code reading these statics sees null until the next Awake recreates
		// them.
		enemyUnits = null;
		EnemyUnits = null;
		AliveUnits = null;
		front = null;
		frontRenderer = null;
		dropObjectPrefab = null;
		enemyHealthPrefab = null;
		game = null;
		blockerPrefab = null;
		bulletPrefab = null;
		unitPrefab = null;
		deathRayPrefab = null;
	}

	//_______________________________________________________________________________________________ just scene interactions functional

	private void setupCamera()
	{
		// The camera is centred at x 0. The height margin is taken from the orthographic size
		// before SetSize changes it.
		Camera.mainCamera.transform.position = new Vector3(0, 0, CAM_Z);
		cameraScript = Camera.mainCamera.gameObject.GetComponent<Ortho2dCamera>();
		cameraScript.InitializeSize(MainSceneBehaviour.STAGE_WIDTH, MainSceneBehaviour.STAGE_HEIGHT);

		startViewHeightMargin = 400 - Camera.mainCamera.orthographicSize;
		cameraScript.SetSize(Screen.height / 2f);

		// CAM_RIGHT_EDGE is assigned after this call, so this first clamp uses the field's initial
		// value.
		scroll(0);

		CAM_RIGHT_EDGE = frontRenderer.bounds.size.x - MainSceneBehaviour.STAGE_WIDTH;
	}

	private void setupEdgeTriggers()
	{
		// Places each trigger half its width outside the matching front edge, with the trigger
		// level with the front's top.
		Bounds b = frontRenderer.bounds;

		Vector3 triggerSize = leftSceneEdgeTrigger.collider.bounds.size;
		leftSceneEdgeTrigger.transform.position = new Vector3(b.min.x - triggerSize.x / 2, b.max.y, b.min.z - leftSceneEdgeTrigger.collider.bounds.min.z);
		
		triggerSize = rightSceneEdgeTrigger.collider.bounds.size;
		rightSceneEdgeTrigger.transform.position = new Vector3(b.max.x + triggerSize.x / 2, b.max.y, b.min.z - rightSceneEdgeTrigger.collider.bounds.min.z);
	}

	private void setupStartPoints()
	{
		Bounds b = frontRenderer.bounds;

		// Start points are 50 units outside each front edge, on the front's top, at the unit line
		// depth.
		playerUnitStartPoint = new Vector3(b.min.x - 50, b.max.y, UNITS_DEPTH);
		enemyUnitStartPoint = new Vector3(b.max.x + 50, b.max.y, UNITS_DEPTH);
	}

    private void setupFront(string inFrontSrc, ArmyInfo inArmyInfo, BitmapAtlas inAtlas)
    {
		var frontScript = front.GetComponent<FrontBehaviour>();
        // Setting name through the component renames the GameObject.
        frontScript.name = "Front";
		frontScript.Initialize(inFrontSrc, inAtlas.GetFrame(inArmyInfo.SurfaceSrc));
		frontScript.AttachBackElements(inArmyInfo.FirstBack);

		// Bounds are read after Initialize, so they reflect the new sprite.
		frontRenderer = front.renderer;
		Bounds bounds = frontRenderer.bounds;

		Rect skyRect = inAtlas.GetFrame(inArmyInfo.SkyBackSrc);
		// Subtracting the current bounds minimum aligns the front's left edge with the sky frame's
		// left edge and its bottom with y -400, provided the front starts at x and y 0.
		front.transform.position = new Vector3(
			sky.transform.position.x - skyRect.width / 2 - bounds.min.x, 
			-400 - bounds.min.y, 
			front.transform.position.z
		);
	}

	private void setupBackgrounds(ArmyInfo inArmyInfo, BitmapAtlas inAtlas)
	{
		// The call order sets each layer's index in backgrounds and back_offsets.
		setupBackground("SecondBack", 	inAtlas.GetFrame(inArmyInfo.SecondBackSrc), inArmyInfo.SecondBackOffset);
		setupBackground("ThirdBack", 	inAtlas.GetFrame(inArmyInfo.ThirdBackSrc), 	inArmyInfo.ThirdBackOffset);
		setupBackground("Sky", 			inAtlas.GetFrame(inArmyInfo.SkyBackSrc), 	inArmyInfo.SkyBackOffset);
		setupBackground("SkyFX", 		inAtlas.GetFrame(inArmyInfo.SkyFXBackSrc), 	inArmyInfo.SkyFXBackOffset);
	}

	private void setupBackground(string inGameObjectName, Rect inAtlasFrame, Vector3 inOffset)
    {
		GameObject background = GameObject.Find(inGameObjectName);

		if (background != null)
        {
			// A zero-size frame destroys the object without registering it, so backgrounds and
			// back_offsets stay in step.
			if (inAtlasFrame.width > 0 && inAtlasFrame.height > 0)
            {
				SpriteBehaviour spriteScript = background.GetComponent<SpriteBehaviour>();
				spriteScript.Initialize(inAtlasFrame, 1, 1);

				// Sets x to the offset and lowers y by half the frame height plus the y offset; z
				// is kept.
				background.transform.position = new Vector3(
					0 + inOffset.x, 
					background.transform.position.y - inAtlasFrame.height / 2 + inOffset.y, 
					background.transform.position.z
				);

				this.backgrounds.Add(spriteScript);
				this.back_offsets.Add(inOffset);
			}
			else
            {
				Destroy(background);
			}
		}
    }

	private void setupBlockers()
	{
		Level level = PlayerInfo.Instance.CurrentLevel;

		foreach (var pair in level.BlockerPositionPairs)
		{
			// Positions are fractions of the front width. A position of 0.25 on a front from x 0
			// to 2000 gives x 500.
			foreach (float position in pair.Value)
			{
				GameObject blocker = Instantiate(blockerPrefab) as GameObject;

				Bounds b = GameObjectCollection.FrontRenderer.bounds;
				blocker.transform.position = new Vector3(b.min.x + b.size.x * position, b.max.y, 0);
				
				BlockerBehaviour scriptComponent = blocker.GetComponent<BlockerBehaviour>();
				scriptComponent.Initialize(pair.Key, GameObjectCollection.FrontCollider.bounds.size.z);
			}
		}
	}

	/// <summary>
	/// Snaps every layer to the given x plus its own x offset, keeping y and z. Used when the
	/// camera is clamped.
	/// </summary>
	private void setBackgroundEdgePositions(float inEdge)
	{
		if (backgrounds != null)
		{
			for (int i = 0; i < backgrounds.Count; i++)
			{
				backgrounds[i].transform.position = new Vector3(inEdge + back_offsets[i].x, backgrounds[i].transform.position.y, backgrounds[i].transform.position.z);
			}
		}
	}

	/// <summary>
	/// Moves the camera by inDelta within limits built from the current view size. The limits are
	/// the left limit -(640 - half width) and the right limit CAM_RIGHT_EDGE + (640 - half width).
	/// The two flags are true while the target stays inside the right and left limits. Example:
	/// size 300 and aspect 1.6 give a half width of 480, a left limit of -160 and, with the field
	/// at 1000, a right limit of 1160. From 1150, a delta of +20 clamps the camera to 1160.
	/// </summary>
	private void scroll(float inDelta)
	{
		Camera cameraComponent = Camera.mainCamera;

		float FRUSTUM_HALF_WIDTH = cameraComponent.orthographicSize * cameraComponent.aspect;
		float FRUSTUM_HALF_HEIGHT = cameraComponent.orthographicSize;
		float CAM_LEFT_EDGE = 640 - FRUSTUM_HALF_WIDTH;
		float CAM_TOP_EDGE = 400 - FRUSTUM_HALF_HEIGHT;

		float CAM_RIGHT_EDGE = this.CAM_RIGHT_EDGE + CAM_LEFT_EDGE;

		float BACK_LEFT_EDGE = 0 - CAM_LEFT_EDGE;

		bool rightEdgeReached = cameraComponent.transform.position.x + inDelta <= CAM_RIGHT_EDGE;
		bool leftEdgeReached = cameraComponent.transform.position.x + inDelta >= BACK_LEFT_EDGE;
		// y is always reset. Example: a half height of 300 and a margin of 100 give -(100 - 100) =
		// 0.
		float newHeight = 0 - (CAM_TOP_EDGE - startViewHeightMargin);

		if (rightEdgeReached && leftEdgeReached)
		{
			cameraComponent.transform.Translate(new Vector2(inDelta, newHeight - cameraComponent.transform.position.y));
			scrollBackgrounds(inDelta);
		}
		else
		{
			Vector3 cameraPosition = cameraComponent.transform.position;
			float backLeftEdge = BACK_LEFT_EDGE;

			if (!rightEdgeReached)
			{
				cameraPosition = new Vector3(CAM_RIGHT_EDGE, newHeight, CAM_Z);
				backLeftEdge = CAM_RIGHT_EDGE;
			}
			else if (!leftEdgeReached)
            {
				cameraPosition = new Vector3(BACK_LEFT_EDGE, newHeight, CAM_Z);
				backLeftEdge = BACK_LEFT_EDGE;
			}

			// When the front is not wider than the view by more than SCROLL_PRECISION, the camera
			// is centred at x 0 instead of clamped.
			if (GameObjectCollection.FrontRenderer.bounds.size.x - FRUSTUM_HALF_WIDTH * 2 > SCROLL_PRECISION)
			{
				cameraComponent.transform.position = cameraPosition;
				setBackgroundEdgePositions(backLeftEdge);
			}
			else
            {
				cameraComponent.transform.position = new Vector3(0, newHeight , CAM_Z);
				setBackgroundEdgePositions(0);
			}
		}
	}

	/// <summary>
	/// Layers move with the camera, so parallax comes only from their texture offset. That offset
	/// grows by delta × factor ÷ pixel width, wrapping above 1. Example: 64 × 0.5 ÷ 1280 = 0.025.
	/// </summary>
	private void scrollBackgrounds(float inDelta)
	{
		float width = Camera.mainCamera.pixelWidth;

		if (backgrounds != null)
		{
			for (int i = 0; i < backgrounds.Count; i++)
			{
				var curr = backgrounds[i];
				var offset = curr.TextureOffset;

				offset.x += inDelta * back_offsets[i].z / width;
				if(offset.x > 1)
                {
					offset.x--;
                }

				curr.TextureOffset = offset;
				curr.transform.Translate(new Vector2(inDelta, 0));
			}
		}
	}

	//_______________________________________________________________________________________________ events handlers

	private IEnumerator createBackupUnit(Unit inUnit, float inPosX)
	{
		// The random delay of up to 1 s spreads out the backup arrivals.
		yield return new WaitForSeconds((float)randomizer.NextDouble() * 1);
		GameController.Instance.CreateUnit(inUnit, false, new Vector3(inPosX, playerUnitStartPoint.y, playerUnitStartPoint.z));
	}

	/// <summary>
	/// After a random delay of up to 5 s, fires an artillery shell from 1000 units left of the
	/// target at y 600. Its aim is jittered in x over [-100, 100) and in z over half the unit band
	/// on each side.
	/// </summary>
	private IEnumerator createArtilleryBullet(Vector3 inPosition, int inAttackPower)
	{
		yield return new WaitForSeconds((float)randomizer.NextDouble() * 5);

		var bullet = Instantiate(bulletPrefab) as GameObject;
		var bulletScript = bullet.GetComponent<BulletBehaviour>();

		BulletInfo bulletInfo = Bullets.GetBullet(Bullet.Artillery);
		bulletInfo.Initialize(false, inAttackPower, 30000, DROP_RANDOM_RANGE);
		Vector3 bullet_origin = new Vector3(inPosition.x - 1000, 600, playerUnitStartPoint.z);

		if (bulletInfo != null)
		{ 
			Vector3 direction = new Vector3(
				inPosition.x - bullet_origin.x + randomizer.Next(200) - 100,
				inPosition.y - bullet_origin.y,
				randomizer.Next(UNITS_DEPTH_RANGE) - UNITS_DEPTH_RANGE / 2);

			bulletScript.Initialize(bulletInfo, bullet_origin, direction, Vector3.zero);
		}
	}

	private IEnumerator createUniqueUnit()
	{
		// Random delay of up to 5 s, then spawns at the player start point.
		yield return new WaitForSeconds((float)randomizer.NextDouble() * 5);
		GameController.Instance.CreateUnit(Unit.Unique, false, playerUnitStartPoint);
	}

	private void onStarted(Level inLevel)
	{
		// Blockers and both bases are created when the level starts.
		setupBlockers();
		createBases();
	}

	/// <summary>
	/// A Vector3.zero position means the side's default: the start point outside the front, with
	/// the side's attack point passed to Initialize as spawnPositionX. Bases are shifted inward by
	/// half their sprite width. The player attack point keeps the edge x, while the enemy attack
	/// point takes the shifted x. Example: an enemy base at x 3000 with a frame width of 200 is
	/// placed at 2900, and enemyStartAttackPoint becomes 2900.
	/// </summary>
	private void onUnitCreating(UnitInfo inUnitInfo, Vector3 inPosition)
	{
		var unitGameObject = Instantiate(unitPrefab) as GameObject;

		Vector3 spawnPosition = inPosition;

		float spawnPositionX = spawnPosition.x;
		if (spawnPosition.Equals(Vector3.zero))
		{
			if (inUnitInfo.IsEnemy)
			{
				spawnPosition = enemyUnitStartPoint;
				spawnPositionX = enemyStartAttackPoint;
			}
			else
			{
				spawnPosition = playerUnitStartPoint;
				spawnPositionX = playerStartAttackPoint;
			}
		}
		
		if (inUnitInfo.Unit == Unit.Base)
		{
			BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/units");
			Rect bitmapFrame = atlas.GetFrame(inUnitInfo.Body.Src);

			if (inUnitInfo.IsEnemy)
			{
				spawnPosition.x -= bitmapFrame.width / 2;
				enemyStartAttackPoint = spawnPosition.x;
				var enemyHealthObj = Instantiate(enemyHealthPrefab) as GameObject;
				var enemyHealthScript = enemyHealthObj.GetComponent<EnemyHealthBehaviour>();
				enemyHealthScript.Initialize();
				enemyHealthObj.transform.parent = unitGameObject.transform;
				// The enemy health display sits at the top of the base sprite, slightly in front
				// of it.
				enemyHealthObj.transform.localPosition = new Vector3(0, bitmapFrame.height / 2, -0.5f);
			}
			else
			{
				playerStartAttackPoint = spawnPosition.x;
				spawnPosition.x += bitmapFrame.width / 2;
			}
		}

		// Random z in [-range/2, range/2) spreads units across the band.
		int zOffsetFromStartLine = randomizer.Next(UNITS_DEPTH_RANGE) - UNITS_DEPTH_RANGE/2;
		unitGameObject.transform.position = spawnPosition + new Vector3(0, 0, zOffsetFromStartLine);

		bool showRage = false;
		// Rage is shown only for player units, and only when the level includes the Rage skill and
		// the player has shells for it.
		if(!inUnitInfo.IsEnemy)
        {
			Skill[] skills = PlayerInfo.Instance.CurrentLevel.Skills;
			foreach (Skill skill in skills)
			{
				if(skill == Skill.Rage)
                {
					showRage = PlayerInfo.Instance.GetSkillShells(skill) > 0;
					break;
				}
            }
		}
		
		UnitBehaviour unitScriptComponent = unitGameObject.GetComponent<UnitBehaviour>();
		unitScriptComponent.Initialize(inUnitInfo, spawnPositionX, showRage);

		if(unitScriptComponent.IsEnemy)
        {
			if (enemyUnits.ContainsKey(unitScriptComponent.Priority))
			{
				enemyUnits[unitScriptComponent.Priority].Add(unitScriptComponent);
			}
			else
            {
				enemyUnits.Add(unitScriptComponent.Priority, new List<UnitBehaviour>() { unitScriptComponent });
				// A new priority rebuilds EnemyUnits from the sorted dictionary, which keeps it in
				// ascending order.
				EnemyUnits = new List<List<UnitBehaviour>>();

				foreach (var pair in enemyUnits)
                {
					EnemyUnits.Add(pair.Value);
				}
			}
        }
		else
        {
			AliveUnits[0].Add(unitScriptComponent);
		}
	}

	private int compareEnemyPriority(UnitBehaviour inUnit1, UnitBehaviour inUnit2)
    {
		if(inUnit1.Priority < inUnit2.Priority)
        {
			return -1;
        }
		if(inUnit1.Priority > inUnit2.Priority)
        {
			return 1;
        }
		return 0;
    }

	private int compareUnitPriorityAndPosition(UnitBehaviour inUnit1, UnitBehaviour inUnit2)
	{
		int result = compareEnemyPriority(inUnit1, inUnit2);
		
		if(result == 0)
        {
			return compareUnitsPosition(inUnit1, inUnit2);
		}

		return result;
	}

	private int compareUnitsPosition(UnitBehaviour inUnit1, UnitBehaviour inUnit2)
    {
		if (inUnit1.transform.position.x < inUnit2.transform.position.x)
			return -1;
		else if (inUnit1.transform.position.x > inUnit2.transform.position.x)
			return 1;
		else
			return 0;
	}
	
	/// <summary>
	/// For an enemy, removes the first behaviour whose Unit is the died UnitInfo, searching buckets
	/// in priority order. Breaking right after Remove avoids continuing a foreach over a changed
	/// list. Emptied buckets stay in both collections.
	/// </summary>
	private void onUnitDied(UnitInfo inUnit, Vector3 inPosition)
	{
		if (inUnit.IsEnemy)
		{
			bool isExist = false;
			foreach (var units in EnemyUnits)
			{
				foreach (var unit in units)
				{
					if (unit.Unit == inUnit)
					{
						units.Remove(unit);
						isExist = true;
						break;
					}
				}
				if (isExist)
				{
					break;
				}
			}
		}
        else
        {
			updateUnitGroups(0);
        }
	}

	private void onDropped(DropInfo inDrop, Vector3 inPosition)
	{
		// x jitter from -50 to 49; the drop sits at DROPS_DEPTH.
		float random = randomizer.Next(DROP_RANDOM_RANGE) - 50;

		var dropObject = Instantiate(dropObjectPrefab) as GameObject;
		dropObject.transform.position = new Vector3(inPosition.x + random, inPosition.y, DROPS_DEPTH);

		DropObjectBehaviour dropObjectScript = dropObject.GetComponent<DropObjectBehaviour>();
		dropObjectScript.Initialize(inDrop);
	}

	private void onUniqueUnitApplying(SkillInfo inSkill)
	{
		for (int i = 0; i < inSkill.Count; i++)
		{
			StartCoroutine(createUniqueUnit());
		}
	}

	private void onArtilleryApplying(SkillInfo inSkill, Vector3 inPosition)
	{
		for (int i = 0; i < inSkill.Count; i++)
		{
			// Each shell gets an integer share of the power: a total of 100 over 3 shells gives 33
			// each.
			StartCoroutine(createArtilleryBullet(inPosition, inSkill.TotalPower / inSkill.Count));
		}
	}

	/// <summary>
	/// Spreads Count mines within ±60 of the target x. Each mine tries up to 10 random positions to
	/// stay at least 120/(2×Count) from earlier mines, and keeps the last try if none fits.
	/// Example: 3 mines must be 20 apart.
	/// </summary>
	private void onMinesApplying(SkillInfo inSkill, Vector3 inPosition)
	{
		float limit = 120.0f / (2 * inSkill.Count);
		List<float> positions = new List<float>();
		for (int i = 0; i < inSkill.Count; i++)
		{
			float position = 0;
			bool hasCloseMines = true;
			for (int j = 0; j < 10 && hasCloseMines; j++)
			{
				hasCloseMines = false;
				position = (float)randomizer.NextDouble() * 120 - 60;
				foreach (float prev_position in positions)
				{
					if (Mathf.Abs(prev_position - position) < limit)
					{
						hasCloseMines = true;
						break;
					}
				}
			}
			placeMine(inPosition + new Vector3(position, 0, 0));
			positions.Add(position);
		}
	}

	private void placeMine(Vector3 inPosition)
	{
		GameObject mine = Instantiate(blockerPrefab) as GameObject;

		Bounds b = GameObjectCollection.FrontRenderer.bounds;
		// Mines sit on the front's top at z 0.
		mine.transform.position = new Vector3(inPosition.x, b.max.y, 0);
		BlockerBehaviour scriptComponent = mine.GetComponent<BlockerBehaviour>();
		scriptComponent.Initialize(Blockers.GetBlocker(Blocker.Mines), GameObjectCollection.FrontCollider.bounds.size.z);
	}

	private void onBackupApplying(SkillInfo inSkill)
	{
		Bounds bounds = GameObjectCollection.FrontRenderer.bounds;
		BitmapAtlas unitsAtlas = BitmapAtlases.Instance.Get("images/units");
		Rect baseRect = unitsAtlas.GetFrame(PlayerInfo.Instance.CurrentArmy.GetUnit(Unit.Base).Body.Src);
		for (int i = 0; i < inSkill.Count; i++)
		{
			// Backup soldiers spawn at the front's left edge plus the width of the player base's
			// frame.
			StartCoroutine(createBackupUnit(Unit.Soldier, bounds.min.x + baseRect.width));
		}
	}

	private void onGasApplying(SkillInfo inSkill, Vector3 inPosition)
	{
		var bullet = Instantiate(bulletPrefab) as GameObject;
		var bulletScript = bullet.GetComponent<BulletBehaviour>();
	
		BulletInfo bulletInfo = Bullets.GetBullet(Bullet.GasRocket);
		bulletInfo.Initialize(false, inSkill.TotalPower, 30000, DROP_RANDOM_RANGE);
		// A single rocket starts 400 left of the target, 20 above half the screen height, and is
		// aimed at the target with a z component of -UNITS_DEPTH_RANGE.
		Vector3 bullet_origin = new Vector3(inPosition.x - 400, Screen.height / 2f + 20, playerUnitStartPoint.z);

		if (bulletInfo != null)
		{
			Vector3 direction = new Vector3(inPosition.x - bullet_origin.x, inPosition.y - bullet_origin.y, -UNITS_DEPTH_RANGE);
			bulletScript.Initialize(bulletInfo, bullet_origin, direction, Vector3.zero);
		}
	}

	private void onDeathRayApplying(SkillInfo inSkill, Vector3 inPosition)
	{
		var deathRay = Instantiate(deathRayPrefab) as GameObject;
		var deathRayScript = deathRay.GetComponent<DeathRayBehaviour>();
		deathRayScript.Initialize(inSkill.Duration, inSkill.TotalPower);

		// Placed at the target x and the near side of the unit band.
		deathRay.transform.position = new Vector3(inPosition.x, Screen.height / 2f, UNITS_DEPTH - UNITS_DEPTH_RANGE / 2);
	}

	private void onBlackoutStarting(SkillInfo inSkill, Vector3 inPosition)
	{
		// Only non-base enemies within 100 in x are frozen and blackened. However, the whole array
		// is handed to onBlackoutEnding, which resets every non-base enemy in it.
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		if (enemies.Length > 0)
        {
			Sounds.Play(Sounds.Sound.PowerDown);
		}
		foreach (GameObject unit in enemies)
		{
			float dist = Mathf.Abs(inPosition.x - unit.transform.position.x);
			if (dist < 100)
			{
				var unitScript = unit.GetComponent<UnitBehaviour>();
				if (unitScript != null && unitScript.Unit.Unit != Unit.Base)
				{
					unitScript.Unit.LevelInfo.Velocity = 0;
					unitScript.Unit.LevelInfo.AttackDistance = 0;
					unitScript.SetColor(Color.black);
				}
			}
		}

		var blackout = Instantiate(blackoutPrefab) as GameObject;
		var blackoutScript = blackout.GetComponent<BlackoutBehaviour>();
		blackoutScript.Initialize(inSkill.Duration, 200);

		RaycastHit hit;
		// The effect lands where a downward ray from the front's top meets the front collider
		// within 200 units, otherwise at the ray's start.
		Ray ray = new Ray(new Vector3(inPosition.x, frontRenderer.bounds.max.y, UNITS_DEPTH - UNITS_DEPTH_RANGE / 2), Vector3.down);

		if (GameObjectCollection.FrontCollider.Raycast(ray, out hit, 200))
        {
			blackout.transform.position = hit.point;
		}
		else
        {
			blackout.transform.position = ray.origin;
		}

		StartCoroutine(onBlackoutEnding(inSkill.Duration, enemies));
	}

	/// <summary>
	/// After the duration, restores the stats and colour of every non-base enemy from the array
	/// that has not been destroyed since.
	/// </summary>
	private IEnumerator onBlackoutEnding(float inDelay, GameObject[] inEnemies)
	{
		yield return new WaitForSeconds(inDelay);
        foreach (GameObject enemy in inEnemies)
        {
			if(enemy != null)
            {
				var unitScript = enemy.GetComponent<UnitBehaviour>();
				if (unitScript != null && unitScript.Unit.Unit != Unit.Base)
				{
					unitScript.Unit.LevelInfo.Reset();
					unitScript.RestoreColor();
				}
			}
        }		
	}
}
