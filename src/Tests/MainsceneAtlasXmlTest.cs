/*
 * Checks that the atlas node's file attribute is non-empty and equals "images/main", the value of
 * ResourcesCollection.Main. Problems are traced and never thrown, and a null node turns Run into a
 * no-op after the constructor logs it.
 */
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


        private void checkAtlasContent(XmlNode inInterfaceNode)
        {
            var fileAttribute = interfaceNode.Attributes["file"];
            var fileValue = fileAttribute != null ? fileAttribute.Value : null;

            // A missing attribute passes silently. An empty value is traced, and so is any other
            // value that differs from the expected path.
            if (fileAttribute != null)
                if (fileValue == null || fileValue.Length == 0)
                    trace("file attribute can't be empty.");
                else if (fileValue != "images/main")
                    trace("Attribute file=\"" + fileValue + "\" value doesn't match declared const ResourcesCollection.Main=\"images/main\" ");
        }
    }
}
