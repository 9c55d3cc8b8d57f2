/*
 * Builds a level-introduction popup listing newly introduced units and blockers. Initialize keeps
 * only the introducable entries of each list through getPopupBoxes, records which groups ended up
 * empty, and sets up the menu buttons; it has to run before setupOther, which reads those boxes.
 * setupOther then creates a GUIText caption and a sprite icon child for every box, one row per
 * non-empty group. onGUI draws the level number, level name and group headings with IMGUI, and
 * dispose drops the box arrays.
 */
using UnityEngine;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Blockers;
using Bravelio.Entities.Units;
using Bravelio.Utils;

using System.Collections.Generic;

internal class IntroducingPopupBehaviour : PopupBehaviour
{
	/// <summary>
	/// Pairs a localized caption with its atlas frame; the frame's height is also used to place the
	/// caption under its icon.
	/// </summary>
	private struct PopupBoxViewHandler
	{
		private Rect 	frame;
		private string	label;

		public PopupBoxViewHandler (string inLabel, Rect inFrame)
		{
			label = inLabel;
			frame = inFrame;
		}
		
		public Rect Frame
		{
			get { return frame; }
		}

		public string Label
		{
			get { return label; }
		}

		public void Dispose ()
		{
		}
	}
	
	private const float POPUP_LABEL_TOP = 10f;
	private const int POPUP_LABEL_WIDTH = 500;
	private const float POPUP_LABEL_HEIGHT = 50f;
	
	private const int GROUPS_WIDTH = 800;
	private const int GROUP_LABEL_HEIGHT = 50;
	
	/// <summary>
	/// Given to menuButtons.TopPadding once the base Initialize has run.
	/// </summary>
	private float GROUPS_BUTTONS_DIVIDER = 0.85f;
	
	private bool isUnitsEmpty;
	private bool isBlockersEmpty;
	
	private Level currentLevel;
	
	private PopupBoxViewHandler[] unitBoxes;
	private PopupBoxViewHandler[] blockerBoxes;
	
	public void Initialize (UnitInfo[]    inUnits,
	                        BlockerInfo[] inBlockers,
	                        MenuButtonViewHandler[] inButtons)
	{
		// A group counts as empty when it is null or has no items; it is checked again after
		// filtering, because every entry may be non-introducable.
		isUnitsEmpty = inUnits == null || inUnits.Length == 0;
		isBlockersEmpty = inBlockers == null || inBlockers.Length == 0;
		
		if (!isUnitsEmpty)
		{
			unitBoxes = getPopupBoxes (inUnits);
			isUnitsEmpty = unitBoxes.Length == 0;
		}
		
		if (!isBlockersEmpty)
		{
			blockerBoxes = getPopupBoxes (inBlockers);
			isBlockersEmpty = blockerBoxes.Length == 0;
		}
		
		Initialize (inButtons, 1);
		
		menuButtons.TopPadding = GROUPS_BUTTONS_DIVIDER;
		
		// Cached so onGUI can show the level number and name on every frame.
		currentLevel = PlayerInfo.Instance.CurrentLevel;
	}
	
	/// <summary>
	/// Creates a centered GUIText child with the skin's label font; inPos goes straight to
	/// transform.position, which a GUIText reads as viewport coordinates.
	/// </summary>
	private GameObject attachLabel (string inName, string inLabel, Vector3 inPos)
	{
		GameObject label = new GameObject (inName);
		GUIText labelTxt = label.AddComponent<GUIText> ();

		labelTxt.alignment = TextAlignment.Center;
		labelTxt.anchor = TextAnchor.UpperCenter;
		
		labelTxt.text = inLabel;
		labelTxt.font = skin.label.font;
		
		label.transform.parent = transform;
		label.transform.position = inPos;

		return label;
	}
	
	/// <summary>
	/// Creates a sprite child scaled by scale; unlike labels, the viewport position is converted to
	/// world space through the main camera, and z is set one unit below the popup's own z.
	/// </summary>
	private GameObject attachIcon (string inName, Rect inFrame, Vector3 inPos)
	{
		GameObject icon = new GameObject (inName);
		
		SpriteBehaviour sprite = icon.AddComponent<SpriteBehaviour> ();
		sprite.Material = Material;
		sprite.Initialize(inFrame, scale, scale);
		
		icon.transform.parent = transform;
		icon.renderer.castShadows = icon.renderer.receiveShadows = false;
		
		Vector3 worldPos = Camera.mainCamera.ViewportToWorldPoint (inPos);
		icon.transform.position = new Vector3 (worldPos.x,
		                                       worldPos.y,
		                                       transform.position.z - 1f);
		
		return icon;
	}

	protected override void setupOther ()
	{
		base.setupOther ();
		
		if (!isUnitsEmpty)
		{
			for (int i = 0; i < unitBoxes.Length; i ++)
			{
				// Boxes are spread evenly across the width: with 3 boxes x is 0.25, 0.5 and 0.75.
				// The unit row sits at 0.69 when blockers are shown too, otherwise it is centered
				// at 0.5.
				Vector3 pos = new Vector3(1f * (i + 1) / (unitBoxes.Length + 1),
			    	                      !isBlockersEmpty ? 0.69f : 0.5f,
			        	                  -1f);
				// The caption is half an icon height lower; a 100-pixel frame on an 800-pixel
				// screen moves it down by 0.0625 viewport units.
				Vector3 labelPos = pos + Vector3.down * 0.5f * unitBoxes [i].Frame.height / Screen.height;
				
				attachLabel ("UnitLabel", unitBoxes [i].Label, labelPos);
				attachIcon ("UnitIcon", unitBoxes [i].Frame, pos);
			}
		}
		
		if (!isBlockersEmpty)
		{
			for (int i = 0; i < blockerBoxes.Length; i ++)
			{
				// The blocker row sits at 0.34, below the unit row, or at 0.5 when there are no
				// units.
				Vector3 pos = new Vector3(1f * (i + 1) / (blockerBoxes.Length + 1),
			    	                      !isUnitsEmpty ? 0.34f : 0.5f,
				                          -1f);
				Vector3 labelPos = pos + Vector3.down * 0.5f * blockerBoxes [i].Frame.height / Screen.height;
				
				attachLabel ("BlockerLabel", blockerBoxes [i].Label, labelPos);
				attachIcon ("BlockerIcon", blockerBoxes [i].Frame, pos);
			}
		}
	}
	
	protected override void onGUI ()
	{
		base.onGUI ();

		if (skin != null)
		{
			// Level ids start at zero, so Id 0 is shown as level 1.
			GUI.Label (new Rect ((Screen.width - POPUP_LABEL_WIDTH) / 2, POPUP_LABEL_TOP * scale, POPUP_LABEL_WIDTH, POPUP_LABEL_HEIGHT),
						new GUIContent (Localizer.Localize("Level") + " " + (currentLevel.Id + 1) + ":"),
						skin.label);
			// The level name goes 40 pixels below the level number.
			GUI.Label (new Rect ((Screen.width - POPUP_LABEL_WIDTH) / 2, POPUP_LABEL_TOP * scale + 40, POPUP_LABEL_WIDTH, POPUP_LABEL_HEIGHT),
						new GUIContent (Localizer.Localize(currentLevel.Name)),
						skin.label);
			
			if (!isUnitsEmpty)
			{
				// GUI y counts from the top, so 0.16 and 0.51 put the headings above the icon rows
				// at viewport 0.69 and 0.34; a single group's heading at 0.3 sits above its row at
				// 0.5.
				GUI.Label (new Rect ((Screen.width - GROUPS_WIDTH) / 2, (!isBlockersEmpty ? 0.16f : 0.3f) * Screen.height, GROUPS_WIDTH, GROUP_LABEL_HEIGHT),
						   new GUIContent (Localizer.Localize("NewUnits")),
			               skin.label);
			}
			
			if (!isBlockersEmpty)
			{
				GUI.Label (new Rect ((Screen.width - GROUPS_WIDTH) / 2, (!isUnitsEmpty ? 0.51f : 0.3f) * Screen.height, GROUPS_WIDTH, GROUP_LABEL_HEIGHT),
						   new GUIContent (Localizer.Localize("NewBlockers")),
			               skin.label);
			}
		}
	}

	protected override void dispose ()
	{
		base.dispose ();
		
		unitBoxes = null;
		blockerBoxes = null;
	}
	
	
	/// <summary>
	/// Pairs each introducable entry's localized Name with its Intro frame from the images/main
	/// atlas; the result can be empty, and Initialize then treats that group as empty.
	/// </summary>
	private PopupBoxViewHandler[] getPopupBoxes(IIntroducable[] inObjects)
	{
		List<PopupBoxViewHandler> boxes = new List<PopupBoxViewHandler>();
		
		BitmapAtlas mainAtlas = BitmapAtlases.Instance.Get ("images/main");
		
		foreach (IIntroducable introObject in inObjects)
		{
			if (introObject.IsIntroducable)
			{
				PopupBoxViewHandler tmpBox = new PopupBoxViewHandler (Localizer.Localize (introObject.Name),
			                                                   mainAtlas.GetFrame (introObject.Intro));
				boxes.Add (tmpBox);
			}
		}
		
		return boxes.ToArray ();
	}
}
