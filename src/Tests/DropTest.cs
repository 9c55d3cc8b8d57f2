/*
 * Checks each "d" node under "drops" by building a DropInfo, cloning it and comparing the clone
 * with the original.
 */
using Bravelio.Entities.Drops;
using Bravelio.Entities.Skills;
using System.Xml;
using Bravelio.Utils;
using Bravelio.Entities.Armies;

namespace Bravelio.Tests
{
	public class DropTest : CloneTest, ITest
	{
		private XmlNode root;

		// Constructor //

		public DropTest (XmlNode inRoot)
		{
			if (inRoot == null) {
				trace("Root element can't be null");
			} else {
				root = inRoot;
			}
		}

		// Public //

		public void Run()
		{
			if (root != null) {
				XmlParser.ParseXmlNode(root, "drops", checkDropsContent);
			}
		}

		private void checkDropsContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "d", checkDropContent);
		}

		private void checkDropContent(XmlNode inNode)
		{
			DropInfo original = new DropInfo(inNode);
			// Sets Amount after construction, so the comparison also covers a value that did not
			// come from the node.
			original.Amount = 777;
			DropInfo clone = (DropInfo)original.Clone();
			checkForEquality(original, clone);
		}
	}
}
