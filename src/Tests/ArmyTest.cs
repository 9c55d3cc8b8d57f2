/*
 * Checks each army node under "armies": it builds an ArmyInfo and its levels, clones it, and
 * compares the clone with the original. It also reports any army that lacks exactly four skills.
 */
using Bravelio.Entities.Drops;
using Bravelio.Entities.Skills;
using System.Xml;
using Bravelio.Utils;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Sounds;

namespace Bravelio.Tests
{
	public class ArmyTest : CloneTest, ITest
	{
		private XmlNode root;

		public ArmyTest(XmlNode inRoot)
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
				XmlParser.ParseXmlNode(root, "armies", checkArmiesContent);
			}
		}

		private void checkArmiesContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "army", checkArmyContent);
		}

		private void checkArmyContent(XmlNode inNode)
		{
			ArmyInfo original = new ArmyInfo(inNode);
			original.InitializeLevels(inNode);
			ArmyInfo clone = (ArmyInfo)original.Clone();
			checkForEquality(original, clone);
			// A null Skills array is reported the same way as a wrong count.
			if(original.Skills == null || original.Skills.Length != 4)
			{
				trace("Army " + original.Army + " should contain difinetly 4 (FOUR) skills in all its levels.");
			}
		}
	}
}
