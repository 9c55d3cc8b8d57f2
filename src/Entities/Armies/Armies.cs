using System.Collections.Generic;
using System.Xml;
using Bravelio.Enums;
using Bravelio.Utils;

namespace Bravelio.Entities.Armies
{
    /// <summary>
    /// The armies of the game data.
    /// </summary>
    public class Armies
    {
        #region variables

        static Dictionary<Army, ArmyInfo> armies = new Dictionary<Army, ArmyInfo>();

        #endregion

        #region public methods

        /// <summary>
        /// Reads the armies from the &lt;armies&gt; node: first every army with its units,
        /// then the levels, whose stages take units of the enemy army.
        /// </summary>
        public static void Initialize(XmlNode inArmiesNode)
        {
            XmlParser.ParseXmlNode(inArmiesNode, "army", new XmlChildMatchDelegate(initializeArmy));
            // This pass must run after every army is registered. Stage parsing looks up the enemy
            // army's units through GetArmy, so an enemy army listed later would not be found yet.
            XmlParser.ParseXmlNode(inArmiesNode, "army", new XmlChildMatchDelegate(initializeLevels));
        }

        /// <summary>
        /// Returns null for an army that no &lt;army&gt; node registered.
        /// </summary>
        public static ArmyInfo GetArmy(Army inArmy)
        {
            if (armies.ContainsKey(inArmy))
            {
                return armies[inArmy];
            }
            return null;
        }

        /// <summary>The atlas (and its texture) of the army's scene: backgrounds, surface, back elements.</summary>
        public static string GetArmySceneAtlas(Army inArmy)
        {
            switch (inArmy)
            {
                case Army.RedAlert:
                    return "images/scenes/red_alert";
                case Army.COD:
                    return "images/scenes/cod";
                case Army.JhikhadArmy:
                    return "images/scenes/jhikhad_army";
            }
            return null;
        }

        #endregion

        #region private methods

        static void initializeArmy(XmlNode inNode)
        {
            ArmyInfo army = new ArmyInfo(inNode);
            armies[army.Army] = army;
        }

        static void initializeLevels(XmlNode inNode)
        {
            XmlAttribute id = inNode.Attributes["id"];
            if (id != null)
            {
                // The id must belong to an army registered by the first pass. Otherwise GetArmy
                // returns null and this call throws.
                GetArmy((Army)int.Parse(id.Value)).InitializeLevels(inNode);
            }
        }

        #endregion
    }
}
