using UnityEngine;
using System;
using Bravelio.Entities.Units;
using Bravelio.Entities.Sounds;
using Bravelio.Utils;
using Bravelio.Enums;
using System.Collections.Generic;

/// <summary>
/// Body behaviour.
/// </summary>
public class UnitBodyBehaviour : MonoBehaviour
{
	/// <summary>
	/// Speed in pixels.
	/// </summary>
	[SerializeField] int pixels_per_frame = 4;
	/// <summary>
	/// Fps.
	/// </summary>
	[SerializeField] private float fps = 6;

	/// <summary>
	/// The unit height limit needed to render anim large units correctly
	/// </summary>
	private const int UNIT_HEIGHT_LIMIT = 96;
	/// <summary>
	/// Direction.
	/// </summary>
	private float direction = 1.0f;
	/// <summary>
	/// The current frame.
	/// </summary>
	private int current_frame = 0;
	/// <summary>
	/// The previous frame.
	/// </summary>
	private int prev_frame = -1;
	/// <summary>
	/// The animation time counter.
	/// </summary>
	private float animationTimeCounter;
	///<summary>
	/// Coloring color
	///</summary>
	private Color color = Color.white;
	///<summary>
	/// The unit alpha
	///</summary>
	private float unit_alpha = 1.0f;
	///<summary>
	/// The alpha direction
	///</summary>
	private float alpha_direction = 1.0f;
	///<summary>
	/// The alpha per frame.
	///</summary>
	[SerializeField] private float alpha_per_frame = 0.05f;
	/// <summary>
	/// The body.
	/// </summary>
	private UnitBodyInfo body;
	/// <summary>
	/// The body animation.
	/// </summary>
	private UnitAnimationInfo body_animation;
	/// <summary>
	/// The is sound playing.
	/// </summary>
	private bool isSoundPlaying;
	/// <summary>
	/// The playing sounds
	/// </summary>
	private Dictionary<Sounds.Sound, AudioSource> playingSounds;
	/// <summary>
	/// The sprite.
	/// </summary>
	private SpriteBehaviour sprite;
	/// <summary>
	/// Gets the frame.
	/// </summary>
	/// <value>
	/// The frame.
	/// </value>
	public Rect Frame {
		get;
		private set;
	}
	///<summary>
	///Gets the dimensions
	///</summary>
	public Vector2 Dimensions{ get; private set; }
	///<summary>
	///Gets the muzzle point
	///</summary>
	public Vector3 MuzzlePoint{ get; private set; }
	///<summary>
	///Gets the collider center position
	///</summary>
	public int ColliderCenterPosition{ get; private set; }
	///<summary>
	///Gets or sets the visibility
	///</summary>
	public bool Visibility{ get; set; }

	/// <summary>
	/// Mute this instance.
	/// </summary>
	public void Mute ()
	{
		// Setting the flag blocks new sounds until a state change clears it. Destroyed sources
		// stay in the dictionary but compare equal to null, so later checks skip them.
		isSoundPlaying = true;
		foreach (var s in playingSounds) {
			if(s.Value != null) {
				s.Value.Stop ();
				DestroyImmediate (s.Value);
			}
		}

	}

	/// <summary>
	/// Initialize the specified body and direction.
	/// </summary>
	/// <param name='inBody'>
	/// Body.
	/// </param>
	/// <param name='inDirection'>
	/// Direction.
	/// </param>
	public void Initialize (UnitBodyInfo inBody, float inDirection)
	{
		Visibility = true;
		body = inBody;
		direction = inDirection;

		// Created only here, so calling Mute before Initialize would throw.
		playingSounds = new Dictionary<Sounds.Sound, AudioSource>();
		BitmapAtlas atlas = BitmapAtlases.Instance.Get ("images/units");
		Frame = atlas.GetFrame (inBody.Src);
		// Convert data for unity
		Dimensions = new Vector2 ((int)Frame.width / inBody.TotalFrames, Frame.height);
		Frame = new Rect (Frame.x, Frame.y, Frame.width / (atlas.TotalWidth * inBody.TotalFrames), Frame.height / atlas.TotalHeight);

		sprite = gameObject.GetComponent<SpriteBehaviour> ();
		sprite.Initialize (new Rect (Frame.x, Frame.y, Dimensions.x, Dimensions.y), direction, 1.0f);
		int vertical_offset = 0;
		// Tall sprites keep their pivot 48 px from the bottom. A 144 px unit gets a centre of
		// 48/144 ≈ 0.33 and a vertical offset of (144 - 96) / 2 = 24.
		if (Dimensions.y > UNIT_HEIGHT_LIMIT) {
			sprite.SetCenterPoint (new Vector2 (0.5f, UNIT_HEIGHT_LIMIT / 2 / Dimensions.y));
			ColliderCenterPosition = UNIT_HEIGHT_LIMIT / 2;
			vertical_offset = ((int)Dimensions.y - UNIT_HEIGHT_LIMIT) / 2;
		} else {
			ColliderCenterPosition = (int)Dimensions.y / 2;
		}
		
		if (direction > 0) {
			MuzzlePoint = new Vector3 (Dimensions.x * inBody.MuzzlePoint.x, Dimensions.y * inBody.MuzzlePoint.y + vertical_offset);
		} else {
			MuzzlePoint = new Vector3 (1.0f - Dimensions.x * inBody.MuzzlePoint.x, Dimensions.y * inBody.MuzzlePoint.y + vertical_offset);
		}
		
	}
	///<summary>
	///Sets color
	///</summary>
	public void SetColor (Color inColor)
	{
		color = inColor;
	}
	///<summary>
	///Restores color
	///</summary>
	public void RestoreColor ()
	{
		color = Color.white;
		// Frees the per-renderer material copy that renderer.material created and goes back to the
		// shared one.
		Destroy (sprite.renderer.material);
		sprite.renderer.sharedMaterial = sprite.Material;
	}
	/// <summary>
	/// Move action state
	/// </summary>
	public void Move ()
	{
		// Repeated calls in the same state do nothing. Move keeps the time counter because its
		// frames follow position, not time.
		if (!body_animation.Equals (body.Move)) {
			isSoundPlaying = false;
			body_animation = body.Move;
		}
	}
	/// <summary>
	/// Prepare state
	/// </summary>
	public void Prepare ()
	{
		if (!body_animation.Equals (body.Prepare)) {
			isSoundPlaying = false;
			animationTimeCounter = 0;
			body_animation = body.Prepare;
		}
	}
	/// <summary>
	/// Attack state
	/// </summary>
	public void Attack ()
	{
		if (!body_animation.Equals (body.Attack)) {
			isSoundPlaying = false;
			animationTimeCounter = 0;
			body_animation = body.Attack;
		}
	}
	/// <summary>
	/// Die this instance
	/// </summary>
	public void Die ()
	{
		if (!body_animation.Equals (body.Death)) {
			isSoundPlaying = false;
			animationTimeCounter = 0;
			body_animation = body.Death;
		}
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{
		switch (body_animation.Animation) {
		case Animations.Move:
			if (!Visibility) {
				// While hidden and moving, alpha bounces between 0.2 and 1. At 0.05 per frame, one
				// sweep takes 16 frames.
				unit_alpha += alpha_direction * alpha_per_frame;
				if (unit_alpha >= 1.0f) {
					unit_alpha = 1.0f;
					alpha_direction = -1;
				} else if (unit_alpha <= 0.2) {
					unit_alpha = 0.2f;
					alpha_direction = 1;
				}
			} else {
				unit_alpha = color.a = unit_alpha = 1.0f;
				renderer.material.SetColor ("_Color", color);
			} 
			updateMoveAnimationFrame ();
			break;
		case Animations.Prepare:
		case Animations.Attack:
		case Animations.Death:
			if (!Visibility) { 
				// Other states fade back in five times faster, 0.25 per frame at the default rate.
				unit_alpha += 1.0f * alpha_per_frame * 5.0f;
				if (unit_alpha >= 1.0f) {
					unit_alpha = 1.0f;
				}
			} 
			updateTimeAnimationFrame (body_animation);
			break;
		}

		// The material is touched only while tinted or translucent, since renderer.material makes
		// a per-renderer copy.
		if (unit_alpha < 1.0f || color != Color.white) {
			color.a = unit_alpha;
			renderer.material.SetColor ("_Color", color);
		}
	}
	/// <summary>
	/// Updates the move animation frame.
	/// </summary>
	private void updateMoveAnimationFrame ()
	{
		// The frame follows distance moved: one frame every pixels_per_frame units. For example, x
		// = 37 with 4 px per frame and 6 frames gives Start + 3. Abs keeps the index non-negative.
		int x = Math.Abs ((int)transform.position.x);		
		current_frame = body.Move.Start + ((x / pixels_per_frame) % body.Move.FramesAmount);
		if (current_frame != prev_frame) {
			updateFrame (current_frame);		
		}
	}
	///<summary>
	///Updates the time animation frame.
	///</summary>
	private void updateTimeAnimationFrame (UnitAnimationInfo info)
	{		
		// The renderer is switched off here and never switched back on in this class.
		if (!info.IsVisible) {
			renderer.enabled = false;
			return;
		}
		bool isFirstFrame = current_frame == info.Start;
		// Advances at fps frames per second until End is reached, then holds the last frame. The
		// first frame always runs so that the sound starts.
		if (current_frame < info.End || isFirstFrame) {
			playAnimationSound (info.Sound);
			current_frame = info.Start + (int)(animationTimeCounter * fps) % info.FramesAmount;
			updateFrame (current_frame);
			animationTimeCounter += Time.deltaTime;
		}

	}
	///<summary>
	///Plays the animation sound.
	///</summary>
	private void playAnimationSound (Sounds.Sound sound)
	{	
		// At most one sound per state entry; the state methods reset the flag.
		if (!isSoundPlaying) {
			if (sound != Sounds.Sound.None) {
				isSoundPlaying = true;
				
				AudioSource source = gameObject.AddComponent<AudioSource> ();
				// Stops sources of the same sound and ones that have finished. The dictionary
				// itself is changed only after the loop, so enumeration stays valid.
				foreach (var s in playingSounds) {
					if (s.Key == sound ||
					    (s.Value != null && !s.Value.isPlaying)) {
						if(s.Value != null) {
							s.Value.Stop ();	
							DestroyImmediate (s.Value);
						}
					}
				}
				// Keeps one source per sound key.
				if(playingSounds.ContainsKey(sound))
					playingSounds.Remove(sound);
				playingSounds.Add(sound, source);
				Sounds.Play (sound, source);
			}
		}
	}
	///<summary>
	///Updates the frame.
	///</summary>
	private void updateFrame (int inCurrentFrame)
	{
		sprite.TextureOffset = new Vector2 (Frame.x + inCurrentFrame * Frame.width, Frame.y);
		prev_frame = inCurrentFrame;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy ()
	{
		// Stops Update from running against the cleared body.
		enabled = false;
		body = null;
	}


}
