/*
 * Mute state; NotInitialized (-1) is kept distinct from Unmutted 0 and Mutted 1.
 */
namespace Bravelio.Enums {
    public enum Mute {
		NotInitialized = -1,
        Unmutted = 0,
        Mutted = 1
    }
}
