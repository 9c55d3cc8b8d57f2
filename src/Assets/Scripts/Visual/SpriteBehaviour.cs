using Bravelio.Utils;
using UnityEngine;

/// <summary>
/// A textured quad showing one atlas region: its size in world units is the region's pixels times the scale.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteBehaviour : MonoBehaviour
{
	#region Fields

	protected MeshFilter meshFilter;

	protected MeshRenderer meshRenderer;

	private Material material;

	private Rect frame;

	private Vector2 scale = Vector2.one;

	private Vector2 centerPoint = new Vector2(0.5f, 0.5f);

	private Vector2 textureOffset;

	#endregion

	#region Properties

	/// <summary>
	/// The material the sprite is drawn with; the renderer goes back to it when its own copy is dropped.
	/// </summary>
	public Material Material
	{
		get
		{
			return material;
		}
		set
		{
			material = value;
			// sharedMaterial sets the material itself on the renderer, without making a copy.
			meshRenderer.sharedMaterial = value;
		}
	}

	public Vector2 Scale
	{
		get
		{
			return scale;
		}
	}

	/// <summary>
	/// The texture point (texture units, y from the top) the quad's picture starts at.
	/// </summary>
	public Vector2 TextureOffset
	{
		get
		{
			return textureOffset;
		}
		set
		{
			textureOffset = value;
			// Every change of the offset rebuilds the whole mesh.
			updateMesh();
		}
	}

	#endregion

	#region Initializations

	public void Initialize(Rect inFrame)
	{
		Initialize(inFrame, 1f, 1f);
	}

	public void Initialize(Rect inFrame, float inScaleX)
	{
		Initialize(inFrame, inScaleX, 1f);
	}

	/// <summary>
	/// Shows inFrame (x, y in texture units, width and height in pixels); a negative scale mirrors the picture.
	/// </summary>
	public void Initialize(Rect inFrame, float inScaleX, float inScaleY)
	{
		frame = inFrame;
		scale = new Vector2(inScaleX, inScaleY);
		textureOffset = new Vector2(inFrame.x, inFrame.y);
		updateMesh();
	}

	public void Initialize(string inAtlas, string inSrc, float inScaleX, float inScaleY)
	{
		Initialize(BitmapAtlases.Instance.Get(inAtlas).GetFrame(inSrc), inScaleX, inScaleY);
	}

	/// <summary>
	/// Puts the quad's point inCenterPoint (parts of its width and height from the bottom left) at the object's position.
	/// </summary>
	public void SetCenterPoint(Vector2 inCenterPoint)
	{
		centerPoint = inCenterPoint;
		updateMesh();
	}

	#endregion

	#region Privates

	private void updateMesh()
	{
		// The quad's size uses the absolute scale; a negative x only swaps u0 and u1. A 64x32
		// frame at scale (-1, 1) is still 64x32.
		float width = frame.width * Mathf.Abs(scale.x);
		float height = frame.height * Mathf.Abs(scale.y);
		// Example: width 64 with centre 0.5 spans -32 to 32; with centre 0 it spans 0 to 64.
		float left = -centerPoint.x * width;
		float bottom = -centerPoint.y * height;

		// The region's part of the texture; without a texture the quad shows the whole of it.
		Texture texture = material != null ? material.mainTexture : null;
		// Pixels over the texture's size give the UV size: 64 of 512 is 0.125.
		float uvWidth = texture != null ? frame.width / texture.width : 1f;
		float uvHeight = texture != null ? frame.height / texture.height : 1f;
		float u0 = scale.x < 0 ? textureOffset.x + uvWidth : textureOffset.x;
		float u1 = scale.x < 0 ? textureOffset.x : textureOffset.x + uvWidth;
		// textureOffset.y counts from the top while v counts from the bottom, hence 1 - y.
		float v1 = 1f - textureOffset.y;
		float v0 = v1 - uvHeight;

		// The previous mesh is destroyed on every rebuild, so meshes do not pile up.
		Destroy(meshFilter.mesh);
		meshFilter.mesh = new Mesh
		{
			vertices = new Vector3[] { new Vector3(left, bottom), new Vector3(left, bottom + height), new Vector3(left + width, bottom + height), new Vector3(left + width, bottom) },
			uv = new Vector2[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) },
			triangles = new int[] { 0, 1, 2, 0, 2, 3 }
		};
	}

	#endregion

	#region Monobehaviours

	protected void Awake()
	{
		// updateMesh needs meshFilter, so Initialize works only after Awake.
		meshFilter = GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
		material = meshRenderer.sharedMaterial;
	}

	protected void OnDestroy()
	{
		meshFilter = null;
		meshRenderer = null;
		material = null;
	}

	#endregion
}
