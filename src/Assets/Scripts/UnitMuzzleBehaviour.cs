using UnityEngine;
using Bravelio.Entities.Units;
using Bravelio.Utils;

/// <summary>
/// Muzzle behaviour: the unit's turning gun, drawn by the SpriteBehaviour beside it.
/// </summary>
public class UnitMuzzleBehaviour : MonoBehaviour
{
	/// <summary>
	/// The muzzle.
	/// </summary>
	private UnitMuzzleInfo muzzle;
	/// <summary>
	/// The sprite.
	/// </summary>
	private SpriteBehaviour sprite;
	///<summary>
	///Gets or sets the distance from the turning point to the muzzle's end, where the bullets start.
	///</summary>
	public float MuzzleMagnitude { get; set; }
	///<summary>
	///Gets the turning point (parts of the muzzle's width and height).
	///</summary>
	public Vector2 Transform {
		get {
			return muzzle.Transform;
		}
	}

	/// <summary>
	/// Initialize the specified muzzle and direction (1 looks right, -1 left).
	/// </summary>
	public void Initialize (UnitMuzzleInfo inMuzzle, float inDirection)
	{
		muzzle = inMuzzle;
		Rect frame = BitmapAtlases.Instance.Get ("images/units").GetFrame (inMuzzle.Src);
		sprite = gameObject.GetComponent<SpriteBehaviour> ();
		sprite.Initialize (frame, inDirection, 1.0f);
		// A direction of -1 mirrors the sprite, so the turning point's x is counted from the other
		// side.
		sprite.SetCenterPoint (new Vector2 (inDirection > 0 ? inMuzzle.Transform.x : 1.0f - inMuzzle.Transform.x, inMuzzle.Transform.y));
		// Frame pixels, with no scale. Example: 40 px wide with Transform.x 0.25 gives 30.
		MuzzleMagnitude = frame.width * (1.0f - inMuzzle.Transform.x);
	}
	///<summary>
	///Gets the point the bullets start at shooting towards inDirection, from the turning point.
	///</summary>
	public Vector3 GetFirePoint (Vector3 inDirection)
	{
		// A zero direction gives a zero vector, since normalized returns zero for it.
		return inDirection.normalized * MuzzleMagnitude;
	}
	///<summary>
	///Sets color
	///</summary>
	public void SetColor (Color inColor)
	{
		// renderer.material makes the renderer its own copy. RestoreColor destroys that copy and
		// goes back to the sprite's material.
		renderer.material.SetColor ("_Color", inColor);
	}
	///<summary>
	///Restores color
	///</summary>
	public void RestoreColor ()
	{
		Destroy (renderer.material);
		renderer.sharedMaterial = sprite.Material;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy ()
	{
		muzzle = null;
		sprite = null;
	}
}
