/*
 * Shows a yellow text label that rises from this object's position, fades out and then destroys
 * its object. Initialize stores the timing, builds a child GUIText and starts the clock. Update
 * does nothing until then; afterwards each frame moves the label along a quadratic path and lowers
 * its alpha until the duration ends.
 */
using UnityEngine;

class FlyUpBehaviour : MonoBehaviour
{
	private const float DEFAULT_DURATION = 1.0f;
	private const float DEFAULT_DISTANCE = 100.0f;

	[SerializeField] private GUISkin skin = null;
	
	private GUIText labelField = null;
	
	private float y_coeff;
	private float a_coeff;

	private float duration;
	private float startAnimationTime;
	
	private bool isAbleToPlay = false;
	
    public void Initialize( string inText, float inDuration, float inDistance )
    {
        duration = inDuration;
        
        // These make the rise distance*(t/duration)^2, so it speeds up: with distance 100 and
        // duration 1 the label is 25 up at t=0.5 and 100 at the end.
        a_coeff = 1.0f / ( inDuration * inDuration );
        y_coeff = inDistance * a_coeff;
        
		setupText( inText );
        
		play();
    }

	private void play()
	{
		startAnimationTime = Time.time;
		isAbleToPlay = true;
	}

	private void OnDestroy()
	{
		labelField = null;
	}

	private void Update()
	{
		if( isAbleToPlay )
		{
			float elapsedTime = Time.time - startAnimationTime;
			
			// Once the full duration has passed, the object and its child label are removed at
			// once, before any further movement.
			if( elapsedTime / duration >= 1 )
			{
				DestroyImmediate( gameObject );
				return;
			}
			
			Vector3 move = new Vector3( 0, y_coeff * ( elapsedTime * elapsedTime ) );
			
			Color labelColor = Color.yellow;
			labelColor.a = 1 - ( elapsedTime / duration );
	        labelField.material.color = labelColor;

	        // GUIText is placed in viewport coordinates, so the world position plus offset is
	        // converted through the main camera every frame.
	        labelField.transform.position = Camera.mainCamera.WorldToViewportPoint( transform.position + move );
		}
	}
	
	private void setupText( string inText )
	{
		GameObject go = new GameObject( "GUIText" );
	
		labelField = go.AddComponent<GUIText>();
		labelField.alignment = TextAlignment.Center;
		labelField.anchor = TextAnchor.MiddleCenter;		
		labelField.font = skin.label.font;
		labelField.fontSize = skin.label.fontSize;
		
		labelField.material.color = Color.yellow;
		
		go.transform.parent = transform;
		
		labelField.transform.position = Camera.mainCamera.WorldToViewportPoint( transform.position );
		labelField.text = inText;
	}
}
