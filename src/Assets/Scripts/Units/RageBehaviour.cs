/*
 * Shows a unit's rage effect: an explosion particle prefab plus glow sprites over the body and
 * muzzle, with frames from the units atlas. Fire builds the effect and places the muzzle glow,
 * Bind moves both glows under the given transforms, and OnDestroy removes them.
 */
using UnityEngine;
using Bravelio.Entities.Units;
using Bravelio.Utils;

class RageBehaviour : MonoBehaviour
{
	[SerializeField]
	private GameObject explosionPrefab;
	[SerializeField]
	private SpriteBehaviour bodyGlow;
	[SerializeField]
	private SpriteBehaviour muzzleGlow;

	private GameObject explosion;

	public void Fire(UnitInfo inUnit, Vector2 inMuzzlePoint, Vector2 inMuzzleTransformPoint, Vector3 inVelocity)
	{
		explosion = Instantiate(explosionPrefab) as GameObject;
		explosion.transform.parent = transform;
		explosion.transform.localPosition = Vector3.zero;
		
		var emitter = explosion.GetComponent<ParticleEmitter>();
		emitter.localVelocity = inVelocity;

		BitmapAtlas unitsAtlas = BitmapAtlases.Instance.Get("images/units");
		Rect bodyFrame = unitsAtlas.GetFrame(inUnit.Body.Glow);
		
		bodyGlow.Initialize(bodyFrame, 1, 1);

		if (!string.IsNullOrEmpty(inUnit.Muzzle.Glow) && inUnit.Muzzle.Glow != "none")
		{
			BitmapAtlas bodyAtlas = BitmapAtlases.Instance.Get("images/units");
			Rect bodySrcFrame = bodyAtlas.GetFrame(inUnit.Body.Src);

			// The glow frame is centred over the source frame, so half the size difference is its
			// margin. For example, a 120x100 glow over a 100x80 source with muzzle point (0.5,
			// 0.5) and TotalFrames 1 gives (10+50)/120 = 0.5 and (10+40)/100 = 0.5. Only x is
			// divided by TotalFrames.
			float bodyOffsetX = (bodyFrame.width - bodySrcFrame.width) / 2;
			float bodyOffsetY = (bodyFrame.height - bodySrcFrame.height) / 2;

			Rect muzzleFrame = unitsAtlas.GetFrame(inUnit.Muzzle.Glow);
			
			Vector2 bindTransformMuzzlePoint = new Vector2(
				(bodyOffsetX + bodySrcFrame.width * inMuzzleTransformPoint.x / inUnit.Body.TotalFrames) / bodyFrame.width,
				(bodyOffsetY + bodySrcFrame.height * inMuzzleTransformPoint.y) / bodyFrame.height
			);
			
			muzzleGlow.SetCenterPoint(bindTransformMuzzlePoint);
			muzzleGlow.Initialize(muzzleFrame, 1, 1);
			muzzleGlow.renderer.material.SetTextureOffset("_MainTex", new Vector2(muzzleFrame.x, -muzzleFrame.y));
			muzzleGlow.transform.localPosition = inMuzzlePoint;
		}
		else
		{
			// With no muzzle glow its object is destroyed, which is why Bind and OnDestroy test it
			// for null.
			Destroy(muzzleGlow.gameObject);
		}
	}

	public void Bind(Transform inBodyTransform, Transform inMuzzleTransform)
	{
		if (bodyGlow != null)
		{
			bodyGlow.transform.parent = inBodyTransform;
		}
		
		if (muzzleGlow != null)
		{
			muzzleGlow.transform.parent = inMuzzleTransform;
			muzzleGlow.transform.localEulerAngles = Vector3.zero;
		}
	}

	private void OnDestroy()
	{
		explosion = null;
		explosionPrefab = null;

		// After Bind the glows may sit under other transforms, so they are destroyed explicitly
		// here.
		if (bodyGlow != null)
		{
			Destroy(bodyGlow.gameObject);
			bodyGlow = null;
		}
		
		if (muzzleGlow != null)
		{
			Destroy(muzzleGlow.gameObject);
			muzzleGlow = null;
		}
	}
}
