using UnityEngine;

/// <summary>
/// The main camera's zoom over a scene: its view never grows over the scene nor shrinks under half of that.
/// </summary>
public class Ortho2dCamera : MonoBehaviour
{
	private const float MIN_SIZE_PART = 0.5f;

	private float minSize;

	private float maxSize;

	/// <summary>
	/// Takes the scene's size in world units and shows as much of it as the screen's shape lets.
	/// </summary>
	public void InitializeSize(float inWidth, float inHeight)
	{
		maxSize = Mathf.Min(inHeight, inWidth / GetComponent<Camera>().aspect) / 2f;
		minSize = maxSize * MIN_SIZE_PART;
		SetSize(maxSize);
	}

	/// <summary>
	/// Sets the camera's orthographic size (half the view's height) within the limits.
	/// </summary>
	public void SetSize(float inSize)
	{
		GetComponent<Camera>().orthographicSize = Mathf.Clamp(inSize, minSize, maxSize);
	}

	/// <summary>
	/// Zooms by inDelta screen pixels of a pinch: a growing distance between the fingers (a negative delta) zooms in.
	/// </summary>
	public void ChangeSize(float inDelta)
	{
		float size = GetComponent<Camera>().orthographicSize;
		SetSize(size + inDelta * size / Screen.height);
	}
}
