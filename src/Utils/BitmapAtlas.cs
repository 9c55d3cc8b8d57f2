using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace Bravelio.Utils
{
	/// <summary>
	/// The regions of one texture atlas, read from its XML (Resources/{atlas}.xml beside the texture):
	/// a root with the attributes file, width and height (the texture's pixels) and a textureregion child
	/// for each region, with the attributes src, x, y (from the top left), width and height in pixels.
	/// </summary>
	public class BitmapAtlas : IDisposable
	{
		/// <summary>
		/// Keyed by src; a later region with the same src replaces an earlier one.
		/// </summary>
		private Dictionary<string, Rect> frames = new Dictionary<string, Rect>();

		public BitmapAtlas(string inAtlasSrc)
		{
			XmlNode root = XmlParser.LoadAndGetRoot(inAtlasSrc);
			// Width and height are read before the regions, because addFrame divides by them.
			TotalWidth = parse(root, "width");
			TotalHeight = parse(root, "height");
			XmlParser.ParseXmlNode(root, "textureregion", addFrame);
		}

		#region Properties

		public float TotalWidth { get; private set; }

		public float TotalHeight { get; private set; }

		#endregion

		/// <summary>
		/// The region src: x and y in texture units (0..1, y from the top), width and height in pixels;
		/// an empty Rect when the atlas has no such region.
		/// </summary>
		public Rect GetFrame(string inSrc)
		{
			Rect frame;
			return inSrc != null && frames.TryGetValue(inSrc, out frame) ? frame : new Rect();
		}

		public void Dispose()
		{
			// GetFrame throws once the frames are gone.
			frames = null;
		}

		#region Privates

		private void addFrame(XmlNode inNode)
		{
			// For example, x=256 in a 1024-wide texture becomes 0.25. A region without src throws.
			frames[inNode.Attributes["src"].Value] = new Rect(parse(inNode, "x") / TotalWidth, parse(inNode, "y") / TotalHeight,
				parse(inNode, "width"), parse(inNode, "height"));
		}

		private static float parse(XmlNode inNode, string inAttribute)
		{
			// The invariant culture reads "0.5" the same on every locale; a missing attribute
			// throws.
			return float.Parse(inNode.Attributes[inAttribute].Value, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
