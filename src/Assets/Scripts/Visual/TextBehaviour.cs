using System.Text;
using UnityEngine;

/// <summary>
/// A text shown at the object's position.
/// </summary>
public class TextBehaviour : MonoBehaviour
{
	/// <summary>
	/// The average width of a letter of the game's fonts in pixels: what the wrapping counts with.
	/// </summary>
	private const float LETTER_WIDTH = 12f;

	#region Fields

	private string text = string.Empty;

	private Color color = Color.white;

	private Material material;

	#endregion

	#region Properties

	/// <summary>
	/// The shown text: its words go to a next line where a line would be wider than WrapWidth.
	/// </summary>
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = WrapWidth > 0f && value != null ? wrap(value, Mathf.Max(1, (int)(WrapWidth / LETTER_WIDTH))) : value;
		}
	}

	/// <summary>
	/// The widest line in pixels; 0 leaves the lines as they are.
	/// </summary>
	public float WrapWidth { get; set; }

	public Color Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	/// <summary>
	/// The font material; the text takes its color.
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
			color = value != null ? value.color : Color.white;
		}
	}

	public Font Font { get; set; }

	public TextAlignment Alignment { get; set; }

	/// <summary>
	/// The text's point that stands at the object's position.
	/// </summary>
	public TextAnchor Anchor { get; set; }

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	#endregion

	#region Privates

	private static string wrap(string inText, int inLetters)
	{
		StringBuilder result = new StringBuilder();
		foreach (string line in inText.Split('\n'))
		{
			int lineLength = 0;
			foreach (string word in line.Split(' '))
			{
				if (lineLength > 0 && lineLength + 1 + word.Length > inLetters)
				{
					result.Append('\n');
					lineLength = 0;
				}
				else if (lineLength > 0)
				{
					result.Append(' ');
					lineLength++;
				}
				result.Append(word);
				lineLength += word.Length;
			}
			result.Append('\n');
		}
		return result.ToString(0, result.Length - 1);
	}

	#endregion

	#region Monobehaviours

	private void OnDestroy()
	{
		text = null;
		material = null;
		Font = null;
	}

	#endregion
}
