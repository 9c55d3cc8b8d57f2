/*
 * No-op base for hit results; BulletBehaviour passes damage area and attack power through
 * SetProperties.
 */
using UnityEngine;

class BulletResultBehaviour : MonoBehaviour
{
    public virtual void SetProperties(float inDamageArea, float inAttackPower)
    { }
}
