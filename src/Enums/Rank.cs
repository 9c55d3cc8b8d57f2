/*
 * Ranks ordered Lieutenant 0, Captain 1, Major 2, with None = -1.
 */
namespace Bravelio.Enums {
    public enum Rank {
        None = -1,
        
        Lieutenant = 0,
        Captain = 1,
        Major = 2
    }
}
