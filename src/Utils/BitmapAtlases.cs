/*
 * Store made on first use that reads each named atlas once and hands back the same BitmapAtlas on
 * later requests.
 */
using System;
using System.Collections.Generic;

namespace Bravelio.Utils
{
	/// <summary>
	/// The atlases read so far, by their names ("images/units"): each is read once.
	/// </summary>
	public class BitmapAtlases : IDisposable
	{
		private BitmapAtlases() { }
		static BitmapAtlases instance;

		private Dictionary<string, BitmapAtlas> atlases = new Dictionary<string, BitmapAtlas>();

		public static BitmapAtlases Instance
		{
			get {
				instance = instance ?? new BitmapAtlases();
				return instance;
			}
		}

		public BitmapAtlas Get(string inAtlasSrc)
		{
			BitmapAtlas atlas;
			if (!atlases.TryGetValue(inAtlasSrc, out atlas))
			{
				atlas = new BitmapAtlas(inAtlasSrc);
				atlases.Add(inAtlasSrc, atlas);
			}
			return atlas;
		}

		public void Dispose()
		{
			foreach (BitmapAtlas atlas in atlases.Values)
			{
				atlas.Dispose();
			}
			atlases = null;
			// With the instance cleared, the next Instance read builds a new, empty store, and
			// atlases are read again.
			instance = null;
		}
	}
}
