/*
 * Holds a button's localized label, optionally with a texture, along with its enabled flag and its
 * click callback. MenuButtonsHandler draws Content, honours Enabled and calls InvokeCallback,
 * which passes this handler back to the callback. Dispose drops the content and callback, so
 * Content then returns null and InvokeCallback does nothing.
 */
using UnityEngine;
using Bravelio.Utils;
using System;

public class MenuButtonViewHandler
	: IDisposable
{
	
	private GUIContent content;
	private CallbackDelegate clickCallback;
	/// <summary>
	/// Defaults to enabled; Initialize never resets it, so re-initializing keeps the current state.
	/// </summary>
	private bool isEnabled = true;

	public MenuButtonViewHandler (string inLabelKey, CallbackDelegate inCallback)
	{
		Initialize (inLabelKey, inCallback);
	}
	
	public MenuButtonViewHandler (string inLabelKey, Texture inTexture, CallbackDelegate inCallback)
	{
		Initialize (inLabelKey, inTexture, inCallback);
	}
	
	public void Initialize (string inLabelKey, CallbackDelegate inCallback)
	{
		initialize (inLabelKey, null, inCallback);
	}

	public void Initialize (string inLabelKey, Texture inTexture, CallbackDelegate inCallback)
	{
		initialize (inLabelKey, inTexture, inCallback);
	}
	
	private void initialize (string inLabelKey, Texture inTexture, CallbackDelegate inCallback)
	{
		content = inTexture == null ? new GUIContent (Localizer.Localize (inLabelKey)) : new GUIContent (Localizer.Localize (inLabelKey), inTexture);
		clickCallback = inCallback;
	}
	
	public GUIContent Content {
		get {
			return content;
		}
	}
	
	public bool Enabled {
		get {
			return isEnabled;
		}		
		set  {
			isEnabled = value;
		}		
	}
	
	public void InvokeCallback ()
	{
		if (clickCallback != null) {
			clickCallback (this);
		}
	}
	
	public void Dispose ()
	{
		content = null;
		clickCallback = null;
	}

}
