/*
 * Checks that every sprite the game XML references exists in the units atlas, and that the atlas
 * points at "images/units". Run hands the drops, blockers, bullets and armies children of the game
 * node to matching callbacks. Each leaf callback asks checkMatching whether its src equals the src
 * of some element child of the unitsNode field. Army units go one level deeper, through units, u,
 * and body or muzzle. Both nodes are kept only when they are not null, and each null node is
 * logged.
 */
using System.Xml;
using Bravelio.Enums;
using Bravelio.Utils;
using UnityEngine;

namespace Bravelio.Tests
{
	public class UnitsAtlasXmlTest : XmlTest, ITest
	{
		private XmlNode gameNode;

		private XmlNode unitsNode;

		public UnitsAtlasXmlTest(XmlNode inGameNode, XmlNode inUnitsNode)
		{
			if (inGameNode == null)
			{
				trace("Game node can't be null");
			}
			else
			{
				gameNode = inGameNode;
			}
			if (inUnitsNode == null)
			{
				trace("Atlas node can't be null");
			}
			else
			{
				unitsNode = inUnitsNode;
			}
		}

		public void Run()
		{
			if (gameNode != null)
			{
				// The two arrays pair by index, so a tag and its callback must stay at the same
				// position.
				XmlParser.ParseXmlNode(gameNode, new string[4] { "drops", "blockers", "bullets", "armies" }, new XmlChildMatchDelegate[4] { checkDropsContent, checkBlockersContent, checkBulletsContent, checkArmiesContent });
			}
			if (unitsNode != null)
			{
				checkAtlasContent(unitsNode);
			}
		}

		private void checkBlockersContent(XmlNode inBlockersNode)
		{
			checkNodesContent(inBlockersNode, new CheckParams("b", checkBlockerContent));
		}

		private void checkBlockerContent(XmlNode inNode)
		{
			checkMatching(inNode, "src", unitsNode, "src");
		}

		private void checkBulletsContent(XmlNode inNode)
		{
			checkNodesContent(inNode, new CheckParams("bullet", checkBulletContent));
		}

		private void checkBulletContent(XmlNode inNode)
		{
			checkMatching(inNode, "src", unitsNode, "src");
		}

		private void checkArmiesContent(XmlNode inArmiesNode)
		{
			// checkNodesContent logs any child of armies other than army.
			checkNodesContent(inArmiesNode, new CheckParams("army", checkGameArmyContent));
		}

		private void checkGameArmyContent(XmlNode inNode)
		{
			XmlParser.ParseXmlNode(inNode, "units", checkGameUnitsContent);
		}

		private void checkGameUnitsContent(XmlNode inUnitsNode)
		{
			checkNodesContent(inUnitsNode, new CheckParams("u", checkGameUnitContent));
		}

		private void checkGameUnitContent(XmlNode inNode)
		{
			// Body and muzzle share one callback because both only need their src looked up in the
			// atlas.
			XmlParser.ParseXmlNode(inNode, new string[2] { "body", "muzzle" }, new XmlChildMatchDelegate[2] { checkGameUnitBodyOrMuzzle, checkGameUnitBodyOrMuzzle });
		}

		private void checkGameUnitBodyOrMuzzle(XmlNode inNode)
		{
			checkMatching(inNode, "src", unitsNode, "src");
		}

		private void checkDropsContent(XmlNode inNode)
		{
			checkNodesContent(inNode, new CheckParams("d", checkDropContent));
		}

		private void checkDropContent(XmlNode inNode)
		{
			checkMatching(inNode, "src", unitsNode, "src");
		}

		/// <summary>
		/// Reads the unitsNode field rather than its argument; Run calls it only after checking
		/// that field for null. A missing file attribute is not reported.
		/// </summary>
		private void checkAtlasContent(XmlNode inUnitsNode)
		{
			XmlAttribute fileAttribute = unitsNode.Attributes["file"];
			if (fileAttribute != null)
			{
				string value = fileAttribute.Value;
				if (string.IsNullOrEmpty(value))
				{
					trace("file attribute can't be empty.");
				}
				else if (value != "images/units")
				{
					trace("Attribute file=\"" + value + "\" value doesn't match declared const ResourcesCollection.Units=\"images/units\" ");
				}
			}
		}
	}
}
