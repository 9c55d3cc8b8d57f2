/*
 * A menu button that, once initialized with an image and a callback, invokes the callback on each
 * frame it is enabled and clicked, and clears the callback when destroyed.
 */
using UnityEngine;

class MenuButtonBehaviour : ButtonBehaviour
{
	private MenuButtonClickCallback clickCallback;
	private Vector3 BACK_POS = new Vector3(0, 0, 0);
	
	
	public void Initialize( string inViewSrc, MenuButtonClickCallback inClickCallback )
	{
		clickCallback = inClickCallback;
		setupBack( "images/mainscene", inViewSrc, BACK_POS );
	}

	// Update is called once per frame
    private void Update()
	{
		if ( isEnabled && isClicked() && clickCallback != null )
		{
			clickCallback();
		}
	}

	protected override void dispose()
	{
		clickCallback = null;
		base.dispose();
	}

    private void OnDestroy()
	{
		dispose();
	}
}
