/*
 * Shows a text label that shrinks from six times its size down to normal scale while fading in and
 * back out. Initialize derives the shrink rate, builds a child GUIText with the serialized font
 * and material, and starts the clock that Update reads each frame. Show turns the label on or off.
 */
using UnityEngine;

class ShowUpBehaviour : MonoBehaviour
{
	[SerializeField] private GUISkin skin = null;
	[SerializeField] private Material material = null;

	private GUIText labelField = null;

	private bool isAbleToPlay = false;
	
	private float startAnimationTime;
	private float scale_coeff;
	private float duration;
	
	private float max_scale = 6.0f;
	
	public void Initialize( string inText, float inDuration )
    {
    	// Scale follows 6 - coeff*t^2 and reaches 1 exactly at the end: for duration 2 the coeff
    	// is 1.25, so at t=1 the scale is 4.75.
    	scale_coeff = ( max_scale - 1 ) / ( inDuration * inDuration );
    	
        duration = inDuration;
        
        setupText( inText );
		play();
    }
	
	public void Show( bool inShow )
	{
		if( labelField != null )
		{
			labelField.enabled = inShow;
		}
	}

	private void play()
	{
		startAnimationTime = Time.time;
		isAbleToPlay = true;
	}

	private void OnDestroy()
	{
		skin = null;
		labelField = null;
	}

	private void Update()
	{
		if( isAbleToPlay )
		{
			float elapsedTime = Time.time - startAnimationTime;
			float duration_percent = elapsedTime / duration;
			
			// After the duration, Update stops changing the label but does not remove it, so the
			// label keeps its last alpha and scale.
			if( duration_percent < 1)
			{
				Color labelColor = Color.white;
				// Alpha is 0 at the start and the end and 1 halfway; at a quarter of the duration
				// it is 0.75.
				labelColor.a = 1.0f - (4 * (duration_percent - 0.5f) * (duration_percent - 0.5f));
		        labelField.material.color = labelColor;

		        labelField.transform.localScale = Vector3.one*(max_scale - scale_coeff * ( elapsedTime * elapsedTime ));
			}
		}
	}
	
	private void setupText( string inText )
	{
		GameObject go = new GameObject( "GUIText" );
	
		labelField = go.AddComponent<GUIText>();
		labelField.text = inText;
		labelField.alignment = TextAlignment.Center;
		labelField.anchor = TextAnchor.MiddleCenter;
		labelField.font = skin.label.font;
		labelField.material = material;

		go.transform.parent = transform;
	
		labelField.transform.position = Camera.mainCamera.WorldToViewportPoint( transform.position );
	}
}
