using System;
using UnityEngine;

/// <summary>
/// Button for popup window.
/// </summary>
class CommonButtonBehaviour : ButtonBehaviour {
	/// <summary>
	/// Callback on the click.
	/// </summary>
	public Action<CommonButtonBehaviour> clickCallback;
    /// <summary>
    /// The back position.
    /// </summary>
    private readonly Vector3 BACK_POS = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Initialize button.
	/// </summary>
    /// <param name="inAtlas">Atlas with texture.</param>
	/// <param name="inViewSrc">Source to texture.</param>
	/// <param name="inCallback">Callback on the click.</param>
	public void Initialize(string inAtlas, string inViewSrc, Action<CommonButtonBehaviour> inCallback) {
		clickCallback = inCallback;
        setupBack(inAtlas, inViewSrc, BACK_POS);
	}
	
	/// <summary>
	/// Updates the button.
	/// </summary>
	private void Update() {
		// Runs on every frame where isClicked() is true while enabled; a missing callback is
		// skipped.
		if( isEnabled && isClicked() && clickCallback != null ) {
			clickCallback( this );
		}
	}
	
	/// <summary>
	/// Frees the ButtonBehaviour resourses.
	/// </summary>
	protected override void dispose() {
		// Cleared before the base disposal so Update can no longer invoke the owner's callback.
		clickCallback = null;
		
		base.dispose();
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy() {
		// Destroying the object releases the button without an explicit dispose call.
		dispose();
	}
}
