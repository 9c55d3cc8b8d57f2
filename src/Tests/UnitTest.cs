/*
 * Checks that unit data objects survive Clone. Body and muzzle infos come from each unit's XML,
 * one soldier UnitInfo comes from each army's ArmyInfo, and one UnitAnimationInfo uses fixed
 * values. Each pair goes to CloneTest's equality check. Run does nothing when the root was null.
 */
using System.Xml;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Sounds;
using static Bravelio.Entities.Sounds.Sounds;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class UnitTest : CloneTest, ITest
	{
		private XmlNode root;

		public UnitTest(XmlNode inRoot)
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
				checkUnitInfoClonning();
				checkUnitAnimationInfoClonning();
			}
		}

		private void checkUnitInfoClonning()
		{
			XmlParser.ParseXmlNode(root, "armies", checkArmiesContent);
		}

		private void checkUnitAnimationInfoClonning()
		{
			// Fixed arguments are used because animation info is not read from the XML here.
			UnitAnimationInfo original = new UnitAnimationInfo(Animations.Attack, 10, 10, Sound.Machinegun);
			UnitAnimationInfo clone = (UnitAnimationInfo)original.Clone();
			checkForEquality(original, clone);
		}

		private void checkArmiesContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "army", checkArmyContent);
		}

		/// <summary>
		/// The nested body and muzzle checks run first. Then the whole army element is parsed into
		/// an ArmyInfo, and only its Soldier unit is cloned and compared.
		/// </summary>
		private void checkArmyContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "units", checkUnitsContent);
			ArmyInfo armyInfo = new ArmyInfo(inNode);
			UnitInfo unit = armyInfo.GetUnit(Unit.Soldier);
			UnitInfo clone = (UnitInfo)unit.Clone();
			checkForEquality(unit, clone);
		}

		private void checkUnitsContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "u", checkUnitContent);
		}

		/// <summary>
		/// Body and muzzle are parsed independently, so a unit missing one still has the other
		/// checked.
		/// </summary>
		private void checkUnitContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "body", checkBodyContent);
			XmlParser.ParseXmlNode(inNode, "muzzle", checkMuzzleContent);
		}

		private void checkBodyContent(XmlNode inNode)
		{
			UnitBodyInfo original = new UnitBodyInfo(inNode);
			UnitBodyInfo clone = (UnitBodyInfo)original.Clone();
			checkForEquality(original, clone);
		}

		private void checkMuzzleContent(XmlNode inNode)
		{
			UnitMuzzleInfo original = new UnitMuzzleInfo(inNode);
			UnitMuzzleInfo clone = (UnitMuzzleInfo)original.Clone();
			checkForEquality(original, clone);
		}
	}
}
