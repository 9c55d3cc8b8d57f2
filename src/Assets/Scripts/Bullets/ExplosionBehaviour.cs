/*
 * Spawns a matching fire and rock explosion pair sized from damage area and attack power, parents
 * both to this object, and destroys this object once both are gone.
 */
using UnityEngine;

internal class ExplosionBehaviour : BulletResultBehaviour {
    [SerializeField]
    private GameObject smallFireExplosionPrefab;
    [SerializeField]
    private GameObject mediumFireExplosionPrefab;
    [SerializeField]
    private GameObject bigFireExplosionPrefab;
    [SerializeField]
    private GameObject smallRockExplosionPrefab;
    [SerializeField]
    private GameObject mediumRockExplosionPrefab;
    [SerializeField]
    private GameObject bigRockExplosionPrefab;

    private GameObject fireExplosion;
    private GameObject rockExplosion;

    //==============================================================================
    //		PUBLIC METHODS
    //==============================================================================
    public override void SetProperties(float inDamageArea, float inAttackPower) {
        // Big needs area over 40 and power at least 150; medium needs area 40 or less and power
        // from 70 to below 150. Every other pair falls to small, e.g. area 50 with power 100 gives
        // small, while area 30 with power 100 gives medium.
        if (inDamageArea > 40 && inAttackPower >= 150) {
            initialize(bigFireExplosionPrefab, bigRockExplosionPrefab);
        }else if (inDamageArea <= 40 && inAttackPower < 150 && inAttackPower >= 70) {
            initialize(mediumFireExplosionPrefab, mediumRockExplosionPrefab);
        }else {
            initialize(smallFireExplosionPrefab, smallRockExplosionPrefab);
        }
        // Parenting keeps both explosions positioned relative to this object.
        fireExplosion.transform.parent = transform;
        rockExplosion.transform.parent = transform;
    }

    //==============================================================================
    //		PRIVATE METHODS
    //==============================================================================
    private void initialize(GameObject inFireExplosionPrefab, GameObject inRockExplosionPrefab) {
        fireExplosion = Instantiate(inFireExplosionPrefab) as GameObject;
        rockExplosion = Instantiate(inRockExplosionPrefab) as GameObject;
    }

    //==============================================================================
    //		PRIVATE CALLBACKS
    //==============================================================================

    private void Update() {
        // Unity's equality reports a destroyed object as null, so this runs once both spawned
        // explosions have been destroyed.
        if(fireExplosion == null && rockExplosion == null) {
            Destroy(gameObject);
        }
    }

    private void OnDestroy() {
        smallFireExplosionPrefab = null;
        mediumFireExplosionPrefab = null;
        bigFireExplosionPrefab = null;
        smallRockExplosionPrefab = null;
        mediumRockExplosionPrefab = null;
        bigRockExplosionPrefab = null;
        fireExplosion = null;
        rockExplosion = null;
    }
}
