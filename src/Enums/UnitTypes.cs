/*
 * Unit kinds count from Base 0 up to Picker 6; Unique stands apart at 100.
 */
namespace Bravelio.Enums {
    public enum Unit {
        Null = -1,
        
        Base = 0,
        Soldier,
        Mercenary,
        LightTransport,
        HeavyTransport,
        Rocket,
        Picker,

        Unique = 100
    }
}
