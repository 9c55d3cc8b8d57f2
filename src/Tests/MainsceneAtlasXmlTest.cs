namespace Bravelio.Tests
{
    using System.Xml;
    using System;

    public class MainsceneAtlasXmlTest : Bravelio.Tests.XmlTest, Bravelio.Tests.ITest
    {
        private XmlNode interfaceNode;


        public MainsceneAtlasXmlTest(XmlNode inInterfaceNode)
        {
            if (inInterfaceNode == null)
                trace("Atlas node can't be null");
            else
                this.interfaceNode = inInterfaceNode;
        }


        public void Run()
        {
            if (this.interfaceNode != null)
                checkAtlasContent(this.interfaceNode);
        }


        private void checkAtlasContent(XmlNode inUnitsIntroNode)
        {
            var src = interfaceNode.Attributes["file"];
            var srcValue = src != null ? src.Value : null;

            if (src != null)
                if (srcValue == null || srcValue.Length == 0)
                    trace("file attribute can't be empty.");
                else if (srcValue != "images/main")
                    trace("Attribute file=\"" + srcValue + "\" value doesn't match declared const ResourcesCollection.Main=\"images/main\" ");
        }
    }
}
