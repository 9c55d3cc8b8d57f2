/*
 * Runs one battlefield unit from spawn to death as a Unity component. Initialize must be called
 * first: it builds the type helpers from the UnitInfo, sets health and facing, subscribes to game
 * events and places the unit on the ground. Each Update then either plays the death sequence once
 * or picks a target from the opposing team lists in GameBehaviour, aims the muzzle and fires
 * bullets on a randomized reload timer, and otherwise walks forward. Trigger callbacks add
 * blockers, mines, barbwire and damage-over-time zones, and the rage events attach and later
 * remove a rage effect child.
 */
using System;
using System.Collections.Generic;
using Bravelio.Collections;
using Bravelio.Controllers;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Bullets;
using Bravelio.Entities.Game;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Sounds;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Types.Bullets;
using Bravelio.Types.Units;
using UnityEngine;

/// <summary>
/// Contains common properties and methods for handling an unit.
/// </summary>
public class UnitBehaviour : MonoBehaviour
{
    // _____________________
    // Serializable Fields

    [SerializeField]
    private GameObject bulletPrefab = null;

    [SerializeField]
    private GameObject flyUpPrefab = null;

    [SerializeField]
    private GameObject explosionPrefab = null;

    [SerializeField]
    private UnitBodyBehaviour bodyScript = null;

    [SerializeField]
    private UnitMuzzleBehaviour muzzleScript = null;

    [SerializeField]
    private GameObject ragePrefab = null;

    /// <summary>
    /// Rage effect instance created by onRageStarted; it is null while no rage is shown.
    /// </summary>
    private GameObject rage = null;

    [SerializeField]
    private PhysicMaterial physicMaterial = null;

    /// <summary>
    /// Spread of the reload time as a fraction of ReloadTime: 0.2 gives a shot delay within ±10% of
    /// it.
    /// </summary>
    [SerializeField]
    private float reload_density = 0.2f;

    /// <summary>
    /// Current health, shown in the inspector; Initialize overwrites it with the level's maximum.
    /// </summary>
    [SerializeField]
    private int remainHealth = 0;

    // _________________
    // Main Fields

    private UnitInfo unit = null;

    private UnitType unitType = null;

    private BulletType bulletType = null;

    private Vector3 currentDirection;

    private float currentAngle;

    /// <summary>
    /// Facing along the x axis: -1 for enemies and 1 for friends; it scales the walking velocity
    /// and is passed to body and muzzle.
    /// </summary>
    private float direction = 1.0f;

    /// <summary>
    /// Time.time after which the next shot may be fired; set by the isAttack setter and by
    /// updateFireTime.
    /// </summary>
    private float fireTime;

    private Rigidbody unitRigidbody = null;

    /// <summary>
    /// Most recent bullet fired, kept so it can be destroyed when the unit stops attacking or dies.
    /// </summary>
    private GameObject lastShotBullet = null;

    private System.Random randomizer = null;

    // _____________________
    // Private fields

    private bool _isVisibleByDistance = false;
    /// <summary>
    /// Set once the unit has crossed startTriggerPoint; it is the visibility half that Visibility
    /// combines with the distance flag.
    /// </summary>
    private bool _isVisible = false;
    /// <summary>
    /// Becomes true once the unit crosses startTriggerPoint and then stays true; until then
    /// getAttackingUnit returns no target.
    /// </summary>
    private bool _isAbleAttack = false;
    private bool _isAttack = false;
    private BlockerBehaviour _blockedWith = null;
    /// <summary>
    /// Copied from Initialize; OnDestroy checks it again so it unsubscribes from exactly the rage
    /// events Initialize subscribed to.
    /// </summary>
    private bool isRageAvailable = false;
    /// <summary>
    /// Next time damage from clouds, death rays or fire streams may land; all three sources share
    /// it.
    /// </summary>
    private float harmTime;
    /// <summary>
    /// Set when rage ends; the alive branch of Update then removes the rage effect on its next
    /// frame.
    /// </summary>
    private bool rageReadyToDestroy = false;
    /// <summary>
    /// X coordinate the body must pass before the unit can attack.
    /// </summary>
    private float startTriggerPoint = 0.0f;
    private const float HARM_DELAY = 1.0f;
    /// <summary>
    /// Horizontal distance under which a unit damages an opposing unit by contact instead of
    /// shooting.
    /// </summary>
    private const int ZERO_DISTANCE = 10;

    /// <summary>
    /// Gets distance from a bottom of a unit to a middle of a body of the unit.
    /// This is for a Battle Field's GroupIndicator.
    /// </summary>
    public float GroupIndicatorPosY
    {
        get;
        private set;
    }

    /// <summary>
    /// Falls back to 100 when unitType is not yet set, that is, before Initialize has run.
    /// </summary>
    public int Priority
    {
        get
        {
            return unitType != null ?
                    unitType.Priority :
                    100;
        }
    }

    /// <summary>
    /// Initializes an instance with specified parameters.
    /// <param name="inUnit">An unit </param>
    /// <param name="inStartPoint">Start point from which an unit becomes attackable.</param>
    /// <param name="inRageAvailable">Is rage available?</param>
    /// </summary>
    public void Initialize(UnitInfo inUnit, float inStartPoint, bool inRageAvailable = false)
    {
        // Order matters below: the rigidbody must be cached before initializePositionAndRotation
        // sets constraints, the muzzle is set up before initializeBody moves and angles it, and
        // the body must be initialized before attachColliders and positioning read its Dimensions.
        startTriggerPoint = inStartPoint;
        unit = inUnit;
        unitType = UnitType.Create(unit);
        bulletType = BulletType.Create(unit.Bullet);
        isRageAvailable = inRageAvailable;

        remainHealth = unit.LevelInfo.Health;
        direction = unit.IsEnemy ? -1.0f : 1.0f;

        initializeTag();

        unitRigidbody = rigidbody;

        initializeMuzzle();
        initializeBody();

        // Rage only applies to friendly units other than the base; OnDestroy repeats this exact
        // test to unsubscribe.
        if (isRageAvailable && !unit.IsEnemy &&
                (unit.Unit != Bravelio.Enums.Unit.Base))
        {
            Game.RageStartEvent += onRageStarted;
            Game.RageEndEvent += onRageEnded;
        }
        attachColliders();

        randomizer = new System.Random();
        initializePositionAndRotation();

        Game.LevelCompleteEvent += onLevelComplete;
    }

    /// <summary>
    /// Disables a unit. Usually when a unit received a defeat.
    /// </summary>
    public void Disable()
    {
        // Turning off this component stops Update, so the unit neither moves, aims nor runs its
        // death sequence.
        enabled = false;
        bodyScript.enabled = false;
        muzzleScript.enabled = false;
    }

    /// <summary>
    /// Inflict harm to an unit.
    /// </summary>
    /// <param name="inAttackPower">A number representing a harm that is taken by an unit.</param>
    public int Harm(int inAttackPower)
    {
        // Goes through the Health setter, so an enemy base's progress bar updates and the stored
        // value only changes when it is below the maximum. The return value is the damage beyond
        // zero health: 30 health hit by 50 gives -20 and returns 20.
        Health -= inAttackPower;

        //NOTE Temp fix
        if ((unit.Unit == Bravelio.Enums.Unit.Base) && !unit.IsEnemy)
        {
            // Reports the player's base health as a 0..1 ratio after each hit.
            GameController.Instance.BaseHarmed(healthProgress);
        }

        if (Health < 0)
        {
            return Mathf.Abs(Health);
        }
        return 0;
    }

    /// <summary>
    /// Sets given color for items in an unit.
    /// <param name="inColor">A new color.</param>
    /// </summary>
    public void SetColor(Color inColor)
    {
        bodyScript.SetColor(inColor);
        muzzleScript.SetColor(inColor);
    }

    /// <summary>
    /// Restores primary color.
    /// </summary>
    public void RestoreColor()
    {
        bodyScript.RestoreColor();
        muzzleScript.RestoreColor();
    }

    public bool Visibility
    {
        get
        {
            // A unit is targetable only when it has crossed the start point and has been seen
            // within its visibility distance.
            return _isVisible && isVisibleByDistance;
        }
    }

    public UnitInfo Unit
    {
        get { return unit; }
    }

    public BlockerBehaviour BlockedWith
    {
        get { return _blockedWith; }
        set
        {
            // Assigning a blocker stops the unit at once; OnTriggerEnter writes the field directly
            // and so skips this velocity reset.
            _blockedWith = value;

            if (isBlocked)
            {
                unitRigidbody.velocity = Vector3.zero;
            }
        }
    }

    public bool IsEnemy
    {
        get { return unit.IsEnemy; }
    }

    public int Health
    {
        get { return remainHealth; }
        private set
        {
            //NOTE Temp fix
            if ((unit.Unit == Bravelio.Enums.Unit.Base) && unit.IsEnemy)
            {
                // The enemy base's bar gets value / max even when the value is not stored below,
                // so it can show a ratio at or above 1.
                EnemyHealthBehaviour healthBehaviour =
                        gameObject.GetComponentInChildren<EnemyHealthBehaviour>();

                if (healthBehaviour != null)
                {
                    healthBehaviour.Progress = (float)value / (float)unit.LevelInfo.Health;
                }
            }

            // Values at or above the level's maximum health are dropped, so health can never be
            // raised back to full; a zero hit at full health leaves it unchanged.
            if (value < unit.LevelInfo.Health)
            {
                remainHealth = value;
            }
        }
    }

    private float healthProgress
    {
        // Ratio of current to maximum health: 40 of 100 gives 0.4.
        get { return (float)remainHealth / (float)unit.LevelInfo.Health; }
    }

    private bool isVisibleByDistance
    {
        get
        {
            return _isVisibleByDistance;
        }
        set
        {
            // Writes and forwards to the body only on a change, so repeated assignments of the
            // same value do nothing.
            if (_isVisibleByDistance != value)
            {
                _isVisibleByDistance = bodyScript.Visibility = value;
            }
        }
    }

    private void Update()
    {
        // Death branch; it ends by disabling this component, so it runs only once.
        if (remainHealth <= 0)
        {
            bodyScript.Die();
            updateMuzzleVisibility(false);
            // Death pose is set before the unit is reported dead and indicators and rage are
            // removed.
            updateDeathPosition();

            if (unit.IsEnemy)
            {
                flyUpFx("+" + unit.Reward);
            }

            unitDied();
            hideGroupIndicator();
            destroyRage();

            enabled = false;

            GameObject effect = null;

            // Exploding units spawn an area-damage explosion with their own damage area and attack
            // power, then vanish at once; others keep their body for two seconds with the
            // rigidbody limits loosened.
            if (unitType.IsExplodeAfterDeath && (explosionPrefab != null))
            {
                // Start explode
                effect = Instantiate(explosionPrefab) as GameObject;
                ExplosionBehaviour explosion = effect.GetComponent<ExplosionBehaviour>();

                explosion.SetProperties(
                        unit.LevelInfo.DamageArea,
                        unit.LevelInfo.AttackPower);

                effect.transform.position = transform.position;

                Sounds.Play(Sounds.Sound.Explode);

                Destroy(gameObject);
            }
            else
            {
                tag = "Untagged";

                // Turn off limitations of rigidbody
                unitRigidbody.constraints = unitType.GetRigidbodyConstraints(true);

                Destroy(gameObject, 2.0f);
            }
            // A bullet still alive from this unit is removed along with it.
            if (lastShotBullet != null)
            {
                Destroy(lastShotBullet);
                lastShotBullet = null;
            }

        }
        else
        {
            UnitBehaviour attackingUnit = getAttackingUnit();

            // Once a one-shot unit starts attacking it stays attacking even without a target;
            // other units attack only while getAttackingUnit finds one.
            isAttack = unit.LevelInfo.OneShot && isAttack || (attackingUnit != null);

            // Rigidbody constraints depend on whether the unit is attacking or blocked; in the
            // death branch the same call is made with true.
            unitRigidbody.constraints = unitType.GetRigidbodyConstraints(isAttack || isBlocked);

            updateMuzzleVisibility(isAttack);

            if (isAttack)
            {
                bodyScript.Prepare();
                // currentAngle was set by getAttackingUnit for the chosen target; enemies mirror
                // it because they face the other way.
                muzzleScript.transform.localEulerAngles =
                    new Vector3(0, 0, unit.IsEnemy ? -currentAngle : currentAngle);

                // A shot needs both the reload time to have passed and an angle the bullet type
                // accepts.
                if ((Time.time > fireTime) &&
                        bulletType.IsAngleProperForAttack(currentAngle))
                {

                    bodyScript.Attack();
                    // The next shot time is set before the bullet is created, so it is scheduled
                    // even if no bullet info exists.
                    updateFireTime();

                    lastShotBullet = Instantiate(bulletPrefab) as GameObject;
                    Vector3 firePointOffset = muzzleScript.GetFirePoint(currentDirection);

                    // Bullet starts at the unit position plus the body's muzzle offset plus the
                    // muzzle's fire point along the aim direction.
                    Vector3 point = transform.position + bodyScript.MuzzlePoint + firePointOffset;

                    BulletBehaviour bullet = lastShotBullet.GetComponent<BulletBehaviour>();

                    BulletInfo bInfo = unit.Bullet;
                    if (bInfo != null)
                    {
                        Rigidbody targetRigidbody = attackingUnit != null ? attackingUnit.rigidbody : null;
                        // The target's current velocity is passed to the bullet; it is zero when
                        // there is no target, as for a one-shot unit still attacking without one.
                        bullet.Initialize(bInfo, point, currentDirection, targetRigidbody != null ? targetRigidbody.velocity : Vector3.zero);

                        if (unit.LevelInfo.OneShot)
                        {
                            // A one-shot unit is destroyed by its own shot; only enemies report
                            // this as a death, so the game controller hears about them.
                            GameObject.Destroy(gameObject);
                            if (unit.IsEnemy)
                            {
                                unitDied();
                            }
                        }
                    }
                }
            }
            else
            {
                if (lastShotBullet != null)
                {
                    BulletBehaviour bullet = lastShotBullet.GetComponent<BulletBehaviour>();
                    bullet.DestroyBullet();
                    lastShotBullet = null;
                }

                // While walking, the muzzle returns to its rest angle, which is 0 clamped into the
                // muzzle's range.
                initializeMuzzleAngle();

                bodyScript.Move();

                // Horizontal speed follows the facing; vertical speed is forced to be zero or
                // downward so the unit never drifts up.
                unitRigidbody.velocity =
                    new Vector3(
                        direction*unit.LevelInfo.Velocity,
                        -Mathf.Abs(unitRigidbody.velocity.y),
                        0);

                if (!_isAbleAttack)
                {
                    // Enemies walk left, so they become active once the right edge of their body
                    // is left of the start point; friends once the left edge is right of it. Units
                    // with AttackBeyondScreen become active at once.
                    if ((unit.IsEnemy && (
                                bodyScript.renderer.bounds.max.x < startTriggerPoint))
                            || ((!unit.IsEnemy
                                && (bodyScript.renderer.bounds.min.x > startTriggerPoint))
                                    || unitType.AttackBeyondScreen))
                    {
                        _isAbleAttack = true;
                        _isVisible = true;
                        // Units with VisibilityDistance of int.MaxValue are visible at once;
                        // others wait until a target's scan sees them within their distance.
                        isVisibleByDistance = (unit.LevelInfo.VisibilityDistance == int.MaxValue);
                    }
                }
            }

            // Hack. Because the level can have 0 enemies left,
            // but the current enemy must go to it's path end.
            if (rageReadyToDestroy)
            {
                destroyRage();
            }
        }
    }

    /// <summary>
    /// Safe to call repeatedly: it only acts while a rage instance exists.
    /// </summary>
    private void destroyRage()
    {
        if (rage != null)
        {
            GameObject.Destroy(rage);
            rage = null;
        }
    }

    private void hideGroupIndicator()
    {
        if (!IsEnemy)
        {
            GroupIndicatorBehaviour groupBehaviour =
                    GetComponentInChildren<GroupIndicatorBehaviour>();

            if (groupBehaviour != null)
            {
                groupBehaviour.Show(false);
            }
        }
    }

    private void unitDied()
    {
        // Reports the death and its position to the game controller.
        GameController.Instance.UnitDied(unit, transform.position);
    }

    private void updateDeathPosition()
    {
        // Casts up to 100 units straight down against the front collider and tilts the body to
        // match the surface normal it hits; nothing changes if it misses.
        Ray ray = new Ray(transform.position, Vector3.down);

        RaycastHit hit;

        if (GameObjectCollection.FrontCollider.Raycast(ray, out hit, 100.0f))
        {
            transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
        }
    }

    private void initializePositionAndRotation()
    {
        Ray ray = new Ray(transform.position, Vector3.down);

        // Constraints are set first; unitType then computes the starting position from a downward
        // ray, body width and collider center, and the rotation from the same ray.
        unitRigidbody.constraints = unitType.GetRigidbodyConstraints(false);
        transform.position = unitType.GetInitialPosition(
                ray, bodyScript.Dimensions.x, bodyScript.ColliderCenterPosition);
        transform.rotation = unitType.GetInitialRotation(ray);
    }

    private void updateMuzzleVisibility(bool inAttack)
    {
        muzzleScript.renderer.enabled = unitType.IsMuzzleVisible(inAttack);
    }

    private void updateFireTime()
    {
        // Shot delay is ReloadTime plus up to half of reload_density times it in either direction.
        // With ReloadTime 2 and density 0.2, rand 0 gives 1.8 s and rand near 1 gives close to 2.2
        // s.
        float rand = (float)randomizer.NextDouble();
        float factor = unit.LevelInfo.ReloadTime;
        float time = factor + (factor*(rand - 0.5f))*reload_density;

        fireTime = Time.time + time;
    }

    private void OnTriggerEnter(Collider inCollider)
    {
        GameObject triggerGameObject = inCollider.gameObject;

        // Triggers are told apart by GameObject name.
        switch (triggerGameObject.name)
        {
            case "BlockerTrigger":
                BlockerBehaviour blockerScript =
                    triggerGameObject.GetComponent<BlockerBehaviour>();

                // Only blockers this unit type reacts to stop it; mines and barbwire below act
                // whether or not the unit is stopped.
                if (unitType.IsBlockedWith(blockerScript.Blocker))
                {
                    _blockedWith = blockerScript;
                }

                if (blockerScript.Blocker == Blocker.Mines)
                {
                    // A mine already waiting on this blocker is reused; a new bullet is
                    // instantiated only when there is none.
                    GameObject waitingMine =
                            blockerScript.WaitingObject ??
                            Instantiate(bulletPrefab) as GameObject;

                    blockerScript.WaitOnDestroy(waitingMine);

                    BulletBehaviour bullet = waitingMine.GetComponent<BulletBehaviour>();
                    BulletInfo mineInfo = Bullets.GetBullet(Bullet.Mine);
                    // The mine belongs to the side opposite to this unit's IsEnemy flag.
                    mineInfo.Initialize((!unit.IsEnemy), 100, 0, 100);

                    // The mine sits at the trigger's x and y but on the unit's z plane.
                    bullet.Initialize(mineInfo,
                        new Vector3(triggerGameObject.transform.position.x,
                            triggerGameObject.transform.position.y,
                            transform.position.z),
                        Vector3.zero, Vector3.zero);
                }

                else if (blockerScript.Blocker == Blocker.Barbwire)
                {
                    if (unit.Unit == Bravelio.Enums.Unit.HeavyTransport)
                    {
                        Sounds.Play(Sounds.Sound.BarbwireDestroyed);
                        // Heavy transports clear barbwire: the trigger is moved far out of the way
                        // at once and destroyed two seconds later.
                        triggerGameObject.collider.transform.Translate(new Vector3(-100, -100, -100));
                        Destroy(triggerGameObject, 2.0f);
                    }
                }
                break;
        }
    }

    private void OnTriggerStay(Collider inCollider)
    {
        // Only enemy units take damage-over-time from clouds, death rays and fire streams.
        if (unit.IsEnemy)
        {
            GameObject triggerGameObject = inCollider.gameObject;

            switch (triggerGameObject.name)
            {
                case "CloudTrigger":
                    // One harmTime is shared across all three cases, so overlapping sources still
                    // deal at most one hit per HARM_DELAY second. Cloud power is truncated to an
                    // int.
                    if (Time.time > harmTime)
                    {
                        harmTime = Time.time + HARM_DELAY;
                        CloudBehaviour cloudBehaviour =
                            triggerGameObject.GetComponent<CloudBehaviour>();

                        if (cloudBehaviour != null)
                        {
                            Harm((int)cloudBehaviour.AttackPerSecond);
                        }
                    }
                    break;

                case "DeathRayTrigger":
                    if (Time.time > harmTime)
                    {
                        harmTime = Time.time + HARM_DELAY;
                        DeathRayBehaviour deathRayBehaviour =
                            triggerGameObject.GetComponent<DeathRayBehaviour>();

                        if (deathRayBehaviour != null)
                        {
                            Harm((int)deathRayBehaviour.AttackPerSecond);
                        }
                    }
                    break;

                case "BulletTrigger":
                    BulletBehaviour bulletBehaviour =
                        triggerGameObject.GetComponent<BulletBehaviour>();

                    if ((bulletBehaviour != null) && (bulletBehaviour.Bullet == Bullet.FireStream))
                    {
                        if (Time.time > harmTime)
                        {
                            harmTime = Time.time + HARM_DELAY;
                            Harm(bulletBehaviour.AttackPower);
                        }
                    }
                    break;
            }
        }
    }

    private int compareObjects(RaycastHit inObj1, RaycastHit inObj2)
    {
        // Orders hits by the x position of the hit collider's object, ascending: -1 if the first
        // is further left, 1 if further right, 0 if equal.
        float x1 = inObj1.collider.gameObject.transform.position.x;
        float x2 = inObj2.collider.gameObject.transform.position.x;

        if (x1 < x2)
        {
            return -1;
        }
        else if (x1 > x2)
        {
            return 1;
        }
        return 0;
    }

    private bool isBlocked
    {
        get
        {
            return (_blockedWith != null);
        }
    }

    private bool isAttack
    {
        get
        {
            return _isAttack;
        }
        set
        {
            // On the switch from not attacking to attacking, the first shot is delayed by the
            // aiming time; staying in attack leaves fireTime alone.
            if (!_isAttack && value)
            {
                fireTime = Time.time + unit.LevelInfo.AimingTime;
            }
            _isAttack = value;
        }
    }

    private void initializeBody()
    {
        bodyScript.Initialize(unit.Body, direction);
        // Units with an infinite visibility distance show their body from the start.
        bodyScript.Visibility = (unit.LevelInfo.VisibilityDistance == int.MaxValue);

        GroupIndicatorPosY = bodyScript.Dimensions.y;

        // The muzzle moves to the body's muzzle point but keeps its own z depth.
        Vector3 muzzlePoint = bodyScript.MuzzlePoint;
        muzzlePoint.z = muzzleScript.transform.localPosition.z;

        muzzleScript.transform.localPosition = muzzlePoint;

        initializeMuzzleAngle();
    }

    private void initializeMuzzleAngle()
    {
        float angle = 0.0f;

        // Clamps a rest angle of 0 into the muzzle range: with MinAngle 10 and MaxAngle 60 the
        // muzzle rests at 10.
        if (angle < unit.Muzzle.MinAngle)
        {
            angle = unit.Muzzle.MinAngle;
        }
        else if (angle > unit.Muzzle.MaxAngle)
        {
            angle = unit.Muzzle.MaxAngle;
        }
        muzzleScript.transform.localEulerAngles =
                new Vector3(0, 0, unit.IsEnemy ? -angle : angle);
    }

    private void initializeMuzzle()
    {
        muzzleScript.Initialize(unit.Muzzle, direction);

        //NOTE Temp Fix
        if (unit.Unit == Bravelio.Enums.Unit.Rocket)
        {
            // A zero magnitude is set for rockets only.
            muzzleScript.MuzzleMagnitude = 0.0f;
        }
    }

    private void initializeTag()
    {
        gameObject.tag = unit.IsEnemy ? "Enemy" : "Friend";
    }

    private UnitBehaviour getAttackingUnit()
    {
        if (!_isAbleAttack)
        {
            return null;
        }

        // Enemies aim at the friendly lists and friends at the enemy lists; each list holds groups
        // of units.
        List<List<UnitBehaviour>> targetTeam =
                unit.IsEnemy ?
                    GameBehaviour.AliveUnits :
                    GameBehaviour.EnemyUnits;

        int targetCount = 0;
        int invisibleTargetCount = 0;

        for (int i = 0; i < targetTeam.Count; i++)
        {
            List<UnitBehaviour> unitGroup = targetTeam[i];
            int groupCount = unitGroup.Count;

            // Group size is added before its units are checked, so the Base rule below counts
            // every unit in the groups reached so far.
            targetCount += groupCount;

            //NOTE Unity issue
            for (int j = 0; j < groupCount; j++)
            {
                UnitBehaviour target = unitGroup[j];

                // Destroyed units can linger as null entries in the lists and are skipped.
                if (target == null)
                {
                    continue;
                }

                Vector3 direction = target.transform.position - transform.position;
                float distance = Mathf.Abs(direction.x);

                // Units closer than ZERO_DISTANCE in x damage each other directly through the
                // Health setter, without Harm or its overflow, every frame, and the unit then
                // takes no target. One-shot units on either side are excluded.
                if (distance < ZERO_DISTANCE && (!target.Unit.LevelInfo.OneShot)
                        && (!unit.LevelInfo.OneShot))
                {
                    target.Health -= unit.LevelInfo.AttackPower;
                    return null;
                }

                // Each scan can mark a target visible once it is within that target's own
                // visibility distance; the OR keeps it visible afterwards.
                target.isVisibleByDistance |=
                    distance <= target.unit.LevelInfo.VisibilityDistance;

                if (distance <= unit.LevelInfo.AttackDistance)
                {
                    if (target.Visibility)
                    {
                        currentDirection = direction - bodyScript.MuzzlePoint;
                        // getAngle reads currentDirection, so it must be set first.
                        currentAngle = getAngle();

                        if (unit.Unit == Bravelio.Enums.Unit.Rocket)
                        {
                            // Rockets take any target that is not a Base; they only take the Base
                            // when it is the single visible target counted so far.
                            if ((target.Unit.Unit != Bravelio.Enums.Unit.Base) ||
                                    (targetCount - invisibleTargetCount == 1))
                            {
                                return target;
                            }
                        }
                        else
                        {
                            if (!isAngleProper(currentAngle))
                            {
                                continue;
                            }

                            // Non-rocket units skip targets outside their muzzle range and take
                            // the first one whose line of fire is not cut by the front surface.
                            if (!isThroughSurface(target, direction, distance))
                            {
                                return target;
                            }
                        }
                    }
                    else
                    {
                        invisibleTargetCount++;
                    }
                }
                else
                {
                    // A target beyond attack distance ends the scan of this group and moves on to
                    // the next one.
                    break;
                }
            }
        }

        return null;
    }

    private float getAngle()
    {
        float angle;
        if (unit.Unit == Bravelio.Enums.Unit.Rocket)
        {
            // Rockets ignore the target's direction and sweep the muzzle by AngleStep on each
            // call, held within the muzzle's minimum and maximum.
            angle = currentAngle + unitType.AngleStep;

            if (angle < unit.Muzzle.MinAngle)
            {
                angle = unit.Muzzle.MinAngle;
            }
            if (angle > unit.Muzzle.MaxAngle)
            {
                angle = unit.Muzzle.MaxAngle;
            }
        }
        else
        {
            // Elevation of the aim vector in degrees, minus the body's tilt (added back for
            // enemies, which are mirrored), wrapped to -180..180. With an elevation of 30 and a
            // friend's body tilt of 350, 30 - 350 + 360 = 40.
            angle = Mathf.Asin(currentDirection.y/currentDirection.magnitude)*180/Mathf.PI;

            angle = angle
                    - (unit.IsEnemy ?
                        -bodyScript.transform.eulerAngles.z : bodyScript.transform.eulerAngles.z)
                    + 360;
            angle %= 360;

            if (angle > 180)
            {
                angle -= 360;
            }
        }
        return angle;
    }

    private bool isAngleProper(float inAngle)
    {
        return (inAngle >= unit.Muzzle.MinAngle) && (inAngle <= unit.Muzzle.MaxAngle);
    }

    /// <summary>
    /// Determines whether or not a unit is through of an object.
    /// </summary>
    /// <param name="inEnemy">target enemy.</param>
    private bool isThroughSurface(UnitBehaviour inEnemy, Vector3 inDirection, float inDistance)
    {
        // Returns true when a "Front" surface hit lies between the shooter and the target: to the
        // right of the target for enemies, which face left, and to the left of it for friends.
        Ray ray = new Ray(transform.position, inDirection);

        RaycastHit[] collisions = Physics.RaycastAll(ray, inDistance);

        foreach (RaycastHit hitInfo in collisions)
        {
            GameObject hitObject = hitInfo.collider.gameObject;

            if (hitObject.name == "Front")
            {
                if ((unit.IsEnemy && (hitInfo.point.x > inEnemy.transform.position.x))
                    || (!unit.IsEnemy && (hitInfo.point.x < inEnemy.transform.position.x)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        if (isRageAvailable && !unit.IsEnemy && (unit.Unit != Bravelio.Enums.Unit.Base))
        {
            // Static game events would keep calling this destroyed component, so the handlers are
            // removed with the same condition used to add them.
            Game.RageStartEvent -= onRageStarted;
            Game.RageEndEvent -= onRageEnded;
        }

        Game.LevelCompleteEvent -= onLevelComplete;

        unit = null;
        bulletPrefab = null;
        randomizer = null;
        physicMaterial = null;

        bodyScript = null;
        muzzleScript = null;
        lastShotBullet = null;

        rage = null;

        flyUpPrefab = null;
        explosionPrefab = null;

        unitType = null;
        bulletType = null;
    }

    private void attachColliders()
    {
        Vector3 dimensions = bodyScript.Dimensions;

        float unitRadius = dimensions.y / 2.0f;
        float horizontalOffset = dimensions.x / 2.0f;

        // Bodies more than 1.5 times wider than high get three colliders. For 6 by 2 they are two
        // of height 2 centered at x = ±2, so they reach the ends, and one of height 1 in the
        // middle. Other bodies get one collider of their height.
        if (dimensions.x > dimensions.y * 1.5f)
        {
            attachBoxColliderChild(dimensions.y, horizontalOffset - unitRadius);
            attachBoxColliderChild(dimensions.y, unitRadius - horizontalOffset);
            attachBoxColliderChild(unitRadius, 0.0f);
        }
        else
        {
            attachBoxColliderChild(dimensions.y, 0.0f);
        }
    }

    private void attachBoxColliderChild(float inHeight, float inHorizOffset)
    { // 1.41 = 2 / sqrt(2)
        GameObject child = new GameObject();
        child.name = "BoxColliderChild";
        child.tag = "Internal";
        // Children share the unit's layer and carry the "Internal" tag and the physic material.
        child.layer = gameObject.layer;

        float side = (inHeight / 1.41f);
        BoxCollider collider = child.AddComponent<BoxCollider>();
        collider.size = new Vector3(side, side, 50.0f); // height z-axis
        collider.material = physicMaterial;

        child.transform.eulerAngles = new Vector3(0, 0, 45);
        child.transform.parent = gameObject.transform;
        child.transform.localPosition = Vector3.right * inHorizOffset;
    }

    private void flyUpFx(string inText)
    {
        if (flyUpPrefab != null)
        {
            // Shows the text at the unit's position; nothing happens when no prefab is assigned.
            GameObject fxGameObject = Instantiate(flyUpPrefab) as GameObject;
            fxGameObject.transform.position = transform.position;
            FlyUpBehaviour fxScript = fxGameObject.GetComponent<FlyUpBehaviour>();
            fxScript.Initialize(inText, 1.0f, 60.0f);
        }
    }

    private void onLevelComplete(float inTime, int inLevelXP, Rank inRank,
                                    Level inLevel, LevelStatistics inLevelStatistics,
                                    bool inLastLevel)
    {
        // Guards against the event arriving after OnDestroy has cleared bodyScript.
        if (bodyScript != null)
        {
            bodyScript.Mute();
        }
    }

    private void onRageStarted(SkillInfo inSkill)
    {
        // Rage effect is parented to the unit and placed a little behind it on z, so it moves with
        // the unit. It is fired with the muzzle point and current velocity and bound to body and
        // muzzle.
        rage = Instantiate(ragePrefab) as GameObject;

        rage.transform.parent = transform;
        rage.transform.localPosition = new Vector3(0, 0, 0.1f);
        rage.transform.localEulerAngles = Vector3.zero;

        RageBehaviour rageScript = rage.GetComponent<RageBehaviour>();

        rageScript.Fire(unit, bodyScript.MuzzlePoint,
                muzzleScript.Transform, unitRigidbody.velocity);

        rageScript.Bind(bodyScript.transform, muzzleScript.transform);

        rageReadyToDestroy = false;
    }

    private void onRageEnded()
    {
        // Only flags the end; the alive branch of Update destroys the rage, and so does death.
        rageReadyToDestroy = true;
    }
}
