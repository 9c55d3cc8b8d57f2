using UnityEngine;
using Bravelio.Entities.Sounds;
using Bravelio.Entities.Fonts;
using System;

public class MenuButtonsHandler
	: IDisposable
{
	private const int INIT_COLUMNS = 1;
		
	private GUIStyle buttonStyle;
	private Material fontMaterial;
	
	private MenuButtonViewHandler[] buttons;
	private GUIText[] button_textes;
	private int columns = INIT_COLUMNS;
	
	private Vector2 buttons_step;

	private MenuButtonViewHandler selectedButton;
	
	private float top_padding = 0.1f;
	private float bottom_padding = 0.01f;
	private float left_padding = 0.01f;
	private float right_padding = 0.01f;
	
	public GUISkin Skin {
		set {
			GUISkin skin = value;
			// Copies the skin's button style so the alpha change in initialize leaves the shared
			// skin alone. It must be set before Initialize, which reads buttonStyle.
			buttonStyle = new GUIStyle (skin.button);
			buttonStyle.font = Fonts.Instance.GetProperFont (buttonStyle.font);
		}
	}
	
	public Material FontMaterial {
		get {
			return fontMaterial;
		}
		set {
			fontMaterial = value;
		}
	}
	
	public MenuButtonViewHandler SelectedButton {
		get {
			return selectedButton;
		}
		set {			
			selectedButton = value;
		}
	}
		
	/// <summary>
	/// Gets or sets the top padding.
	/// </summary>
	/// <value>
	/// The top padding.
	/// </value>
	public float TopPadding {		
		get {
			return top_padding;
		}						
		set {
			top_padding = value;
			// Does nothing until buttons are assigned. Initialize recomputes the step with
			// whatever paddings are set by then.
			updateButtonsStep ();
		}							
	}
	/// <summary>
	/// Gets or sets the bottom padding.
	/// </summary>
	/// <value>
	/// The bottom padding.
	/// </value>
	public float BottomPadding {		
		get {
			return bottom_padding;
		}						
		set {
			bottom_padding = value;
			updateButtonsStep ();
		}							
	}		
	/// <summary>
	/// Gets or sets the left padding.
	/// </summary>
	/// <value>
	/// The left padding.
	/// </value>
	public float LeftPadding {		
		get {
			return left_padding;
		}						
		set {
			left_padding = value;
			updateButtonsStep ();
		}							
	}	
	/// <summary>
	/// Gets or sets the right padding.
	/// </summary>
	/// <value>
	/// The right padding.
	/// </value>
	public float RightPadding {		
		get {
			return right_padding;
		}						
		set {
			right_padding = value;
			updateButtonsStep ();
		}							
	}	
	
	///<summary>
	///Dispose this instance.
	///</summary> 
	public void Dispose ()
	{
		clearButtonTextes ();		
	}
	///<summary>
	///Initialize the specified buttons.
	///</summary>
	///<param name='inButtons'>
	///Buttons.
	///</param>
	public void Initialize (MenuButtonViewHandler[] inButtons)
	{
		initialize (inButtons, true, INIT_COLUMNS);
	}
	
	public void Initialize (MenuButtonViewHandler[] inButtons, bool inDuplicateTextes)
	{
		initialize (inButtons, inDuplicateTextes, INIT_COLUMNS);
	}
	
	public void Initialize (MenuButtonViewHandler[] inButtons, int inColumns)
	{
		initialize (inButtons, true, inColumns);
	}
	
	public void Initialize (MenuButtonViewHandler[] inButtons, bool inDuplicateTextes, int inColumns)
	{
		initialize (inButtons, inDuplicateTextes, inColumns);
	}

	///<summary>
	///Initializes the specified buttons.
	///</summary>
	///<param name='inButtons'>
	///Buttons.
	///</param>
	///<param name='inDuplicateTextes'>
	///Whether button labels are drawn as separate texts.
	///</param>
	///<param name='inColumns'>
	///Columns.
	///</param>
	private void initialize (MenuButtonViewHandler[] inButtons, bool inDuplicateTextes, int inColumns)
	{
		buttons = inButtons;
		// Zero or negative column counts fall back to one column.
		columns = inColumns > 0 ? inColumns : 1;
		updateButtonsStep ();
		if (inDuplicateTextes) {			
			// The button's own label is made transparent so that only the separate GUIText labels
			// show.
			Color c = buttonStyle.normal.textColor;
			c.a = 0;
			buttonStyle.normal.textColor = c;
			initializeButtonTextes ();			
		}		
	}
	///<summary>
	///Raises the GUI event.
	///</summary> 
	public void OnGUI ()
	{
		if (buttons != null) {
			float button_width = buttons_step.x;
			float button_height = buttons_step.y;
			float screen_width = Screen.width;
			float screen_height = Screen.height;
			
			for (int i=0; i<buttons.Length; i++) {
				MenuButtonViewHandler button = buttons [i];
				// Buttons with an image shift their text right by half the image width.
				float image_area_width = button.Content.image != null ? button.Content.image.width / 2f : 0;
				// Each button is centred half a step into its cell: column i % columns, row i /
				// columns.
				float button_x = left_padding * screen_width + buttons_step.x * (i % columns + 0.5f);
				float button_y = top_padding * screen_height + buttons_step.y * (i / columns + 0.5f);	
				if (button_textes != null && i < button_textes.Length) {						
					button_textes [i].material.color = button == selectedButton ? Color.yellow : Color.white;
					button_textes [i].text = button.Content.text;			
					// GUIText positions are viewport fractions with y from the bottom, while GUI
					// rects start at the top left.
					button_textes [i].transform.position = new Vector2 ((button_x + image_area_width + button_width / 2)/ Screen.width, 1 - (button_y + button_height / 2) / Screen.height);										
				}
				GUI.enabled = button.Enabled;
				if (GUI.Button (new Rect (button_x, button_y, button_width, button_height), button.Content, buttonStyle)) {
					onButtonClicked (button);
				}
				// Reset after each button so later GUI drawing is not greyed out.
				GUI.enabled = true;
			}		
		}
	}	

	///<summary>
	///Initializes the button textes.
	///</summary>
	private void initializeButtonTextes ()
	{
		if (buttons != null) {			
			int count = buttons.Length;
			button_textes = new GUIText[count];
			for (int i=0; i<count; i++) {
				GameObject go = new GameObject ("GUIText" + i);
				GUIText t = go.AddComponent <GUIText> ();	
				t.alignment = TextAlignment.Center;
				t.anchor = TextAnchor.MiddleCenter;			
				t.font = Fonts.Instance.GetProperFont (buttonStyle.font);
				t.material = fontMaterial;		
				t.material.color = Color.white;
				button_textes [i] = t;
			}
		}
	}
	///<summary>
	///Clears the button textes.
	///</summary>
	private void clearButtonTextes ()
	{		
		if (button_textes != null) {
			foreach (GUIText gt in button_textes) {				
				// Destroyed immediately so the labels vanish in the same frame, including when
				// called from OnDestroy.
				GameObject.DestroyImmediate (gt.gameObject);
			}
			button_textes = null;
		}
	}

	///<summary>
	///Updates the buttons step.
	///</summary>
	private void updateButtonsStep ()
	{
		if (buttons != null) {
			// Divides by columns + 1 and by rows + 1. For 3 buttons in 1 column with paddings
			// 0.1/0.01, the step height is 0.89 * H / 4.
			buttons_step = new Vector2 (Screen.width * (1 - left_padding - right_padding) / (columns + 1), Screen.height * (1 - top_padding - bottom_padding) / (buttons.Length / columns + 1));
		}
	}
		
	///<summary>
	///Raises the button clicked event.
	///</summary>
	///<param name='inButton'>
	///Button.
	///</param>
	protected void onButtonClicked (MenuButtonViewHandler inButton)
	{
		// The click sound plays before the callback, which may switch to another menu.
		Sounds.Play (Sounds.Sound.Click);
		inButton.InvokeCallback ();		
	}
}
