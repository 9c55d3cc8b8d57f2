/*
 * Bullet kinds; members count up from Simple = 0, so inserting one renumbers all later ones.
 */
namespace Bravelio.Enums {
    public enum Bullet
    {
        Simple = 0,
        Machinegun,
        Tank,
        Rocket,
        RPG,
        Mine,
        SelfExploded,
        WingRocket,
        Artillery,
        GasRocket,
        FireStream,
        JhikhadMobile
    }
}
