/*
 * Skills run from Artillery 1 through Blackout 8; None is -1, leaving 0 unused.
 */
namespace Bravelio.Enums {
    public enum Skill {
        None = -1,

        Artillery = 1,
        UniqueUnit,
        Mines,
        Backup,
        
        Gas,
        DeathRay,
        Rage,
        Blackout
    }
}
