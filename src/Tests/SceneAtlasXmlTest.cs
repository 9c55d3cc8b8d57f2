/*
 * Checks scene layer image references in a game XML against per-army atlas XML nodes, and checks
 * that each atlas node's file attribute equals its expected resource path. The constructor keeps
 * each node that is not null and logs an error for each one that is. Run walks the game node's
 * armies and each army; checkGameArmyContent picks one atlas node from the army id and stores it
 * in the shared armyNode field. The callbacks for the surface, secondback, thirdback, sky and
 * skyfx children then read armyNode, so they depend on that field being set first.
 */
using System.Xml;
using Bravelio.Enums;
using Bravelio.Utils;
using UnityEngine;

namespace Bravelio.Tests
{
	public class SceneAtlasXmlTest : XmlTest, ITest
	{
		private XmlNode gameNode;
		private XmlNode codNode;
		private XmlNode redalertNode;
		private XmlNode jhikhadarmyNode;
		private XmlNode armyNode;

		public SceneAtlasXmlTest(XmlNode inGameNode, XmlNode inCODAtlasNode, XmlNode inRAAtlasNode, XmlNode inJAAtlasNode)
		{
			if (inGameNode == null)
			{
				trace("Game node can't be null");
			}
			else
			{
				gameNode = inGameNode;
			}
			if (inCODAtlasNode == null)
			{
				trace("COD atlas node can't be null");
			}
			else
			{
				codNode = inCODAtlasNode;
			}
			if (inRAAtlasNode == null)
			{
				trace("RedAlert atlas node can't be null");
			}
			else
			{
				redalertNode = inRAAtlasNode;
			}
			if (inJAAtlasNode == null)
			{
				trace("JhikhadArmy atlas node can't be null");
			}
			else
			{
				jhikhadarmyNode = inJAAtlasNode;
			}
		}

		public void Run()
		{
			if (gameNode != null)
			{
				XmlParser.ParseXmlNode(gameNode, "armies", checkGameArmiesContent);
			}
			if (codNode != null)
			{
				checkAtlasContent(codNode, "images/scenes/cod");
				// These two atlas checks run only when the COD node exists; checkAtlasContent
				// returns early when its own node is null.
				checkAtlasContent(redalertNode, "images/scenes/red_alert");
				checkAtlasContent(jhikhadarmyNode, "images/scenes/jhikhad_army");
			}
		}

		private void checkGameArmiesContent(XmlNode inArmiesNode)
		{
			checkNodesContent(inArmiesNode, new CheckParams("army", checkGameArmyContent));
		}

		private void checkGameArmyContent(XmlNode inNode)
		{
			XmlAttribute idAttribute = inNode.Attributes["id"];
			if (idAttribute != null)
			{
				// int.Parse throws a FormatException when the id is not numeric.
				Army army = (Army)int.Parse(idAttribute.Value);
				// The reset keeps an unknown army id from reusing the previous army's atlas.
				// checkMatching then reports each src against "<null>".
				armyNode = null;
				switch (army)
				{
				case Army.COD:
					armyNode = codNode;
					break;
				case Army.RedAlert:
					armyNode = redalertNode;
					break;
				case Army.JhikhadArmy:
					armyNode = jhikhadarmyNode;
					break;
				}
				XmlParser.ParseXmlNode(inNode, new string[5] { "surface", "secondback", "thirdback", "sky", "skyfx" }, new XmlChildMatchDelegate[5] { checkOtherBackContent, checkOtherBackContent, checkOtherBackContent, checkOtherBackContent, checkOtherBackContent });
			}
		}

		private void checkOtherBackContent(XmlNode inNode)
		{
			checkMatching(inNode, "src", armyNode, "src");
		}

		/// <summary>
		/// A missing file attribute is not reported. Only an empty value or a value that differs
		/// from resourceSrc is logged.
		/// </summary>
		private void checkAtlasContent(XmlNode inNode, string resourceSrc)
		{
			if (inNode == null)
			{
				return;
			}
			XmlAttribute fileAttribute = inNode.Attributes["file"];
			if (fileAttribute != null)
			{
				string value = fileAttribute.Value;
				if (string.IsNullOrEmpty(value))
				{
					trace("file attribute can't be empty.");
				}
				else if (value != resourceSrc)
				{
					trace("attribute file=\"" + value + "\" doesn't match declared const \"" + resourceSrc + "\" from ResourcesCollection");
				}
			}
		}
	}
}
