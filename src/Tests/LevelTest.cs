/*
 * For each army under the root's armies node, builds an ArmyInfo, initializes its levels from the
 * same node, clones level 0, and passes the original and the clone to the inherited
 * checkForEquality.
 */
namespace Bravelio.Tests
{
    using Bravelio.Entities.Armies;
    using Bravelio.Utils;
    using System.Xml;

    public class LevelTest : Bravelio.Tests.CloneTest, Bravelio.Tests.ITest
    {
        private XmlNode root;

        /// <summary>
        /// A null root is only logged, and Run then does nothing.
        /// </summary>
        public LevelTest(XmlNode inRoot)
        {
            if (inRoot == null)
                trace("Root element can't be null");
            else
                this.root = inRoot;
        }


        public void Run()
        {
            if (this.root != null)
                XmlParser.ParseXmlNode(this.root, "armies", checkArmiesContent);
        }


        private void checkArmiesContent(XmlNode inNode)
        {
            XmlParser.ParseXmlNode(inNode, "army", checkArmyContent);
        }


        private void checkArmyContent(XmlNode inNode)
        {
            var armyInfo = new ArmyInfo(inNode);

            armyInfo.InitializeLevels(inNode);

            // Only the first level of each army is compared.
            var original = armyInfo.GetLevel(0);
            var clone = (Level)original.Clone();

            checkForEquality(original, clone);
        }
    }
}
