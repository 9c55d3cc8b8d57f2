/*
 * Checks cloning of UnitLevelInfo. It descends armies, army, units, u, upgrades and upgrade
 * through XmlParser.ParseXmlNode, one method per level, builds a UnitLevelInfo from each upgrade
 * element, clones it and compares the pair. A null root is logged in the constructor, and Run then
 * does nothing.
 */
using System.Xml;
using Bravelio.Entities.Units;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class UnitLevelInfoTest : CloneTest, ITest
	{
		private XmlNode root;

		public UnitLevelInfoTest(XmlNode inRoot)
		{
			if (inRoot == null)
			{
				trace("Root element can't be null");
			}
			else
			{
				root = inRoot;
			}
		}

		public void Run()
		{
			if (root != null)
			{
				checkUnitLevelInfoClonning();
			}
		}

		private void checkUnitLevelInfoClonning()
		{
			XmlParser.ParseXmlNode(root, "armies", checkArmiesContent);
		}

		private void checkArmiesContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "army", checkArmyContent);
		}

		private void checkArmyContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "units", checkUnitsContent);
		}

		private void checkUnitsContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "u", checkUnitContent);
		}

		private void checkUnitContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "upgrades", checkUpgradesContent);
		}

		private void checkUpgradesContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "upgrade", checkUpgradeContent);
		}

		/// <summary>
		/// Each upgrade element is tested on its own, so one bad element does not hide the others.
		/// </summary>
		private void checkUpgradeContent(XmlNode inNode)
		{
			UnitLevelInfo original = new UnitLevelInfo(inNode);
			UnitLevelInfo clone = (UnitLevelInfo)original.Clone();
			checkForEquality(original, clone);
		}
	}
}
