/*
 * Runs two separate checks and logs problems through trace. For each army under the game node's
 * armies, the army node is passed to the inherited checkMatching with "icon", the interface node
 * and "src". The interface node's file attribute must be non-empty and equal "images/menus", the
 * value of ResourcesCollection.Menus.
 */
namespace Bravelio.Tests
{
    using Bravelio.Utils;
    using System.Xml;
    using System;

    public class MenusAtlasXmlTest : Bravelio.Tests.XmlTest, Bravelio.Tests.ITest
    {
        private XmlNode gameNode;
        private XmlNode interfaceNode;


        /// <summary>
        /// Each null argument is logged on its own and the other is still kept, so Run performs
        /// whichever check has its node.
        /// </summary>
        public MenusAtlasXmlTest(XmlNode inGameNode, XmlNode inInterfaceNode)
        {
            if (inGameNode == null)
                trace("Game node can't be null");
            else
                this.gameNode = inGameNode;

            if (inInterfaceNode == null)
                trace("Atlas node can't be null");
            else
                this.interfaceNode = inInterfaceNode;
        }


        public void Run()
        {
            if (this.gameNode != null)
                XmlParser.ParseXmlNode(this.gameNode, "armies", checkArmiesContent);

            if (this.interfaceNode != null)
                checkAtlasContent(this.interfaceNode);
        }


        private void checkArmiesContent(XmlNode inNode)
        {
            // The inherited checkNodesContent is given the "army" child name and the callback to
            // apply to those children.
            checkNodesContent(inNode, new CheckParams("army", checkGameArmyContent));
        }


        private void checkGameArmyContent(XmlNode inNode)
        {
            checkMatching(inNode, "icon", interfaceNode, "src");
        }


        private void checkAtlasContent(XmlNode inInterfaceNode)
        {
            var fileAttribute = interfaceNode.Attributes["file"];
            var fileValue = fileAttribute != null ? fileAttribute.Value : null;

            // A missing file attribute passes silently. An empty value is traced, and so is any
            // value other than the expected path.
            if (fileAttribute != null)
                if (fileValue == null || fileValue.Length == 0)
                    trace("file attribute can't be empty.");
                else if (fileValue != "images/menus")
                    trace("Attribute file=\"" + fileValue + "\" value doesn't match declared const ResourcesCollection.Menus=\"images/menus\" ");
        }
    }
}
