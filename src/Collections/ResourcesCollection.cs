using Bravelio.Enums;

namespace Bravelio.Collections
{
    /// <summary>
    /// Paths of the resources (atlases, texts) and names of the atlas regions the code asks for.
    /// </summary>
    public static class ResourcesCollection
    {
        #region atlases

        public const string Units = "images/units";
        public const string Main = "images/main";
        public const string Menus = "images/menus";
        public const string UnitButtons = "images/unit_buttons";
        public const string Glows = "images/glows";
        public const string Flags = "images/flags";
        public const string Levels = "images/levels";

        #endregion

        #region regions

        /// <summary>Digits 0-9 of an enabled level's number.</summary>
        public static readonly string[] LevelsNormal = getDigits(string.Empty);

        /// <summary>Digits 0-9 of a disabled level's number.</summary>
        public static readonly string[] LevelsDisabled = getDigits("_disabled");

        #endregion

        #region public methods

        /// <summary>The text resource holding the key/text pairs of a locale.</summary>
        public static string LocalizedText(Locale inLocale)
        {
            // The enum name is lower-cased with the invariant culture, so the path does not depend
            // on the device's culture.
            return "texts/" + inLocale.ToString().ToLowerInvariant();
        }

        #endregion

        #region private methods

        private static string[] getDigits(string inSuffix)
        {
            // The index is the digit: LevelsNormal[3] is "images/levels/3", and LevelsDisabled[3]
            // is "images/levels/3_disabled".
            string[] digits = new string[10];
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i] = Levels + "/" + i + inSuffix;
            }
            return digits;
        }

        #endregion
    }
}
