/*
 * Army and Locale enums.
 */
namespace Bravelio.Enums
{
    public enum Army
    {
        Null = -1,

        RedAlert = 1,
        /// <summary>
        /// Each shift left doubles the value: RedAlert 1, COD 2, then JhikhadArmy 4.
        /// </summary>
        COD = RedAlert << 1,
        JhikhadArmy = COD << 1
    }

    public enum Locale {
        None = -1,
        EN = 0, RU = 1, FR = 2, DE = 3
    };
}
