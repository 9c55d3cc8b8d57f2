using UnityEngine;

namespace Bravelio.Entities.Fonts
{
    /// <summary>
    /// Picks the font that can write the current locale's script.
    /// </summary>
    public class Fonts
    {
        #region variables

        private static Fonts instance;

        #endregion

        #region access

        /// <summary>
        /// Created on first access. Every caller shares the one instance.
        /// </summary>
        public static Fonts Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Fonts();
                }
                return instance;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The font to draw the current locale's texts with instead of inFont. The game's font holds the
        /// Latin and Cyrillic letters of every locale it has (EN, RU, FR, DE), so it is kept.
        /// </summary>
        public Font GetProperFont(Font inFont)
        {
            // The given font comes back unchanged, so callers get exactly the font they passed in.
            return inFont;
        }

        #endregion
    }
}
