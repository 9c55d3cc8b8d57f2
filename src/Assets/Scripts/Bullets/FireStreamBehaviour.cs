/*
 * Stops a fire stream: with a flames emitter it halts emission, removes the stream at once and
 * destroys itself after maxEnergy so particles finish; otherwise it destroys itself immediately.
 */
using UnityEngine;

public class FireStreamBehaviour : MonoBehaviour {
    [SerializeField]
    private GameObject stream;
    [SerializeField]
    private GameObject flames;

    internal void StopEmit() {
        ParticleEmitter emitter = flames.GetComponent<ParticleEmitter>();
        if (emitter != null) {
            emitter.emit = false;
            //Stream shouldn't control single bullets anymore, so it should be destroyed.
            Destroy(stream);
            Destroy(gameObject, emitter.maxEnergy);
        }else {
            Destroy(gameObject);
        }
    }

    private void OnDestroy() {
        stream = null;
        flames = null;
    }
}
