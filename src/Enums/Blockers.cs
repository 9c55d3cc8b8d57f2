/*
 * Blocker kinds numbered from zero, with Null = -1 meaning no blocker.
 */
namespace Bravelio.Enums {
    public enum Blocker {
        Null = -1,
        
        Hadgehog = 0,
        Mines = 1,
        Barbwire = 2
    }
}
