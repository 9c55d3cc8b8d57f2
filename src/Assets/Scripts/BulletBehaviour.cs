/*
 * Drives one projectile from launch to impact. Initialize sets velocity and gravity from a
 * BulletType built from the BulletInfo, then sizes the sprite, trail and box collider. Update
 * turns the bullet to face its velocity and destroys it past a range limit. On a trigger hit,
 * OnTriggerEnter spawns an explosion or cloud through handleBulletHitResult, clears nearby
 * blockers and passes damage along units within DamageArea until it runs out. Fire streams skip
 * that path and use a child emitter instead.
 */
using System.Collections;
using Bravelio.Collections;
using Bravelio.Enums;
using Bravelio.Entities.Bullets;
using Bravelio.Entities.Sounds;
using Bravelio.Types.Bullets;
using Bravelio.Utils;
using Bravelio;

using UnityEngine;

public class BulletBehaviour : MonoBehaviour
{
    private float EXPLOSIONS_DEPTH = 100;
	private float FIRESTREAM_DEPTH = 200;

    #region Fields
    [SerializeField]
    private GameObject explosionPrefab;

    [SerializeField]
    private GameObject cloudPrefab;

    [SerializeField]
    private GameObject fireStreamPrefab;

    private SpriteBehaviour sprite;

    private BulletInfo bulletInfo;
    private Vector3 origin;
    private Vector3 directionVector;
    private float collider_center;

    private BulletType bulletType;

    private float direction = 1f;
	#endregion

	public Bullet Bullet
    {
        get
        {
            return bulletInfo.Bullet;
        }
    }

    public int AttackPower
    {
        get
        {
            return bulletInfo.AttackPower;
        }
    }
    internal void DestroyBullet()
    {
		// Only a fire stream has a FireStreamBehaviour child to stop; other bullets are left
		// untouched.
		if (gameObject != null && bulletInfo.Bullet == Bullet.FireStream)
		{
			var fireStreamScript = gameObject.GetComponentInChildren<FireStreamBehaviour>();
			fireStreamScript.StopEmit();
		}
    }

	public void Initialize(BulletInfo inInfo, Vector3 inOrigin, Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
    {
        bulletInfo = inInfo;
        origin = inOrigin;
        directionVector = inDirection;

        transform.position = origin;

		bulletType = BulletType.Create(bulletInfo);

		rigidbody.velocity = bulletType.GetBulletVelocity(directionVector, inRelativeEnemyVelocity);

        rigidbody.useGravity = bulletType.UseBulletGravity;

        // Enemy bullets face negative x. This sign flips the sprite, the collider offset and the
        // reference axis of the rotation.
        direction = bulletInfo.IsEnemy ? -1f : 1f;
        updateRotation();

        var atlas = BitmapAtlases.Instance.Get("images/units");
        var frame = atlas.GetFrame(inInfo.Src);
        var bulletLength = frame.width;

        sprite = GetComponent<SpriteBehaviour>();

        if (bulletInfo.Bullet != Bullet.FireStream)
        {
            sprite.Initialize(frame, direction);
            // The pivot goes on the trailing end: the left edge for a friendly bullet, the right
            // edge for an enemy one.
            sprite.SetCenterPoint(new Vector2(bulletInfo.IsEnemy ? 1 : 0, 0.5f));
        }
        else
        {
            sprite.enabled = false;

            var fireStream = Instantiate(fireStreamPrefab) as GameObject;
            // For a fire stream, the collider length comes from the attack distance instead of the
            // sprite width. The emitter stops at half the bullet's lifetime.
            bulletLength = bulletInfo.AttackDistance;
            fireStream.transform.parent = transform;
            fireStream.transform.localPosition = Vector3.zero;
            fireStream.transform.localEulerAngles = Vector3.zero;
            StartCoroutine(destroyAfter(fireStream, bulletType.Lifetime / 2));
        }

        var trail = GetComponent<TrailRenderer>();
        trail.startWidth = bulletInfo.TrailWidth;
        // Trail time is length divided by speed, so the trail spans TrailLength. A length of 2 at
        // speed 10 lasts 0.2 seconds.
        trail.time = bulletInfo.TrailLength / rigidbody.velocity.magnitude;

        var collider = (BoxCollider)this.collider;
        collider.size = new Vector3(bulletLength * bulletType.LengthScale, bulletInfo.TrailWidth,
			bulletInfo.Bullet != Bullet.FireStream ? bulletInfo.TrailWidth : FIRESTREAM_DEPTH);
        // The box is pushed half a length forward along the facing, so it lies ahead of the pivot.
        collider.center = new Vector3(direction * bulletLength / 2, 0);

        // Multiplying by direction again gives a positive half length, for example 20 for a
        // 40-unit bullet. OnTriggerEnter uses it to find the tip along the velocity.
        collider_center = collider.center.x * direction;

        name = "BulletTrigger";

        Destroy(gameObject, bulletType.Lifetime);
    }

    private IEnumerator destroyAfter(GameObject inGameObject, float inLifeTime)
    {
        yield return new WaitForSeconds(inLifeTime);
        FireStreamBehaviour fireStreamScript = inGameObject.GetComponent<FireStreamBehaviour>();
        if (fireStreamScript != null)
        {
            fireStreamScript.StopEmit();
        }
    }

    void Update()
    {
        // With an origin x of 0 and a directionVector.x of 5, the bullet is destroyed once it is
        // more than 10 away in x, even before its lifetime ends.
        if (Mathf.Abs(transform.position.x - origin.x) > Mathf.Abs(directionVector.x) * 2)
        {
            Destroy(gameObject);
        }
        updateRotation();
    }

    private void updateRotation()
    {
        // Maps the facing axis onto the velocity in the xy plane, so a bullet arcing under gravity
        // tilts with its path.
        transform.rotation = Quaternion.FromToRotation(Vector3.right * direction,
            new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, 0));
    }

    private void OnTriggerEnter(Collider inCollider)
    {
        // A fire stream deals no damage through this trigger.
        if (bulletInfo.Bullet == Bullet.FireStream)
        {
            return;
        }
        var hitObject = inCollider.gameObject;

        if (hitObject.tag == "Internal")
        {
            // A hit on an object tagged Internal is redirected to that object's parent.
            hitObject = hitObject.transform.parent.gameObject;
        }

        var hitUnit = hitObject.GetComponent<UnitBehaviour>();

        var targetTag = bulletInfo.IsEnemy ? "Friend" : "Enemy";

        var hitPoint = transform.position + rigidbody.velocity.normalized * collider_center;

        // Only the object named Front or one tagged for the opposing side counts. Invisible units
        // are passed through.
        if (hitObject.name == "Front" || hitObject.tag == targetTag)
        {
            if (hitUnit == null || hitUnit.Visibility)
            {
                if (bulletType.IsExplodeAfterHit && explosionPrefab != null)
                {
					handleBulletHitResult<ExplosionBehaviour>(hitObject, explosionPrefab, hitPoint, Sounds.Sound.Explode);

                    // Each Blocker-tagged object within DamageArea in x of the hit point is
                    // destroyed, except that a Mine bullet leaves a Mines blocker in place.
                    var blockers = GameObject.FindGameObjectsWithTag("Blocker");

                    foreach (var blocker in blockers)
                    {
                        if (Mathf.Abs((hitPoint - blocker.transform.position).x) <= bulletInfo.DamageArea)
                        {
                            var blockerScript = blocker.GetComponent<BlockerBehaviour>();
                            if (bulletInfo.Bullet != Bullet.Mine || blockerScript == null || blockerScript.Blocker != Blocker.Mines)
                            {
                                Destroy(blocker);
                            }
                        }

                    }
                }
                else if (bulletType.IsCloudAfterHit && cloudPrefab != null)
                {
                    handleBulletHitResult<CloudBehaviour>(hitObject, cloudPrefab, hitPoint, Sounds.Sound.Gas);
                }
                
				// The directly hit unit takes the attack first if the bullet type can harm it.
				// Harm's return value becomes the damage passed on. With no unit hit, the full
				// attack power is passed on.
				var damage = hitUnit != null && bulletType.IsHarming(hitUnit.Unit.Unit) ? hitUnit.Harm(bulletInfo.AttackPower) : bulletInfo.AttackPower;

                if (damage > 0)
                {
                    var units = bulletInfo.IsEnemy ? GameBehaviour.AliveUnits : GameBehaviour.EnemyUnits;

                    // Each further unit in range takes the damage left by the one before, and a
                    // result of 0 ends both loops. A group's scan stops at its first unit outside
                    // DamageArea in x, so later units in that group are not checked.
                    for (var i = 0; i < units.Count; i++)
                    {
                        foreach (var _unit in units[i])
                        {
                            var _diff = hitPoint - _unit.transform.position;

                            if (Mathf.Abs(_diff.x) <= bulletInfo.DamageArea)
                            {
								if (_unit != hitUnit && bulletType.IsHarming(_unit.Unit.Unit))
                                {
                                    damage = _unit.Harm(damage);

                                    if (damage == 0)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (damage == 0)
                        {
                            break;
                        }
                    }
                }

                // The bullet is stopped before it is destroyed.
                rigidbody.velocity = Vector3.zero;

                Destroy(gameObject);
            }
        }
    }

    private void handleBulletHitResult<ResultBehaviourClass>(GameObject inHitObject, GameObject inResultPrefab, Vector3 inResultPoint, Sounds.Sound inSound)
        where ResultBehaviourClass : BulletResultBehaviour
    {
        var result = Instantiate(inResultPrefab) as GameObject;
        var resultScript = result.GetComponent<ResultBehaviourClass>();
        resultScript.SetProperties(bulletInfo.DamageArea, bulletInfo.AttackPower);

        // The impact point is refined by casting a ray from origin along directionVector against
        // the hit object's collider, up to AttackDistance. On a miss, the tip point is kept.
        if (bulletType.IsExplodeAfterHit || bulletType.IsCloudAfterHit)
        {
            if (directionVector != Vector3.zero && inHitObject.collider != null)
            {
                // For RPGs and rockets, the ray is recast from the current position along the
                // current facing instead of along the launch line.
                if (bulletInfo.Bullet == Bullet.RPG || bulletInfo.Bullet == Bullet.Rocket)
                {
                    origin = transform.position;
                    directionVector = transform.rotation * Vector3.right * direction;
                }
                RaycastHit hit;

                if (inHitObject.collider.Raycast(new Ray(origin, directionVector), out hit, bulletInfo.AttackDistance))
                {
                    inResultPoint = hit.point;
                }
            }
        }

        // The result is placed at the fixed depth EXPLOSIONS_DEPTH, whatever the z of the hit.
        result.transform.position = new Vector3(inResultPoint.x, inResultPoint.y, EXPLOSIONS_DEPTH);

        // The sound plays through the spawned result's audio rather than the bullet's, because the
        // bullet is destroyed right after the hit.
        Bravelio.Entities.Sounds.Sounds.Play(inSound, resultScript.audio);
    }

    private void OnDestroy()
    {
        explosionPrefab = null;
        cloudPrefab = null;
        bulletInfo = null;
    }
}
