/*
 * Validates a game XML node against a unit-buttons atlas node. Run walks armies, army, units and u
 * elements through Utils.XmlParser.ParseXmlNode and checkNodesContent, and each unit's icon, upg
 * and intro attributes are matched against the atlas node's src values; the atlas file attribute
 * is then compared with a fixed path. Problems are reported through trace rather than thrown, and
 * a node that was null at construction is traced once and its checks are skipped.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Bravelio.Tests
{
	public class UnitButtonsAtlasXmlTest : XmlTest, ITest
	{
		private XmlNode gameNode;
		private XmlNode buttonsNode;

		/// <summary>
		/// A null node is traced but not stored, so its field stays null and Run skips that half of
		/// the checks.
		/// </summary>
		public UnitButtonsAtlasXmlTest(XmlNode inGameNode, XmlNode inButtonsNode)
		{
			if (inGameNode == null)
			{
				trace("Game node can't be null");
			}
			else
			{
				gameNode = inGameNode;
			}
			if (inButtonsNode == null)
			{
				trace("Atlas node can't be null");
			}
			else
			{
				buttonsNode = inButtonsNode;
			}
		}

		public void Run()
		{
			if (gameNode != null)
			{
				Utils.XmlParser.ParseXmlNode(gameNode, "armies", new Utils.XmlChildMatchDelegate(checkArmiesContent));
			}
			if (buttonsNode != null)
			{
				checkAtlasContent(buttonsNode);
			}
		}

		private void checkArmiesContent(XmlNode inNode)
		{
			checkNodesContent(inNode, new CheckParams("army", new CheckChildDelegate(checkGameArmyContent)));
		}

		private void checkGameArmyContent(XmlNode inNode)
		{
			Utils.XmlParser.ParseXmlNode(inNode, "units", new Utils.XmlChildMatchDelegate(checkGameUnitsContent));
		}

		private void checkGameUnitsContent(XmlNode inUnitsNode)
		{
			checkNodesContent(inUnitsNode, new CheckParams("u", new CheckChildDelegate(checkGameUnitContent)));
		}

		private void checkGameUnitContent(XmlNode inNode)
		{
			XmlAttribute att;
			att = inNode.Attributes["icon"];
			// A missing attribute or the value "none" means no atlas entry is expected, so nothing
			// is checked.
			if (att != null && att.Value != "none")
			{
				checkMatching(inNode, "icon", buttonsNode, "src");
			}
			att = inNode.Attributes["upg"];
			if (att != null && att.Value != "none")
			{
				checkMatching(inNode, "upg", buttonsNode, "src");
			}
			att = inNode.Attributes["intro"];
			if (att != null && att.Value != "none")
			{
				checkMatching(inNode, "intro", buttonsNode, "src");
			}
		}

		private void checkAtlasContent(XmlNode inButtonsNode)
		{
			XmlAttribute att;
			
			// Check file
			att = buttonsNode.Attributes["file"];
			// A missing file attribute passes silently; only an empty value or one other than the
			// fixed path is traced.
			if (att != null)
			{
				string val = att.Value;
				if (val == null || val.Length == 0)
				{
					trace("file attribute can't be empty.");
				}
				else if (val != "images/unit_buttons")
				{
					trace("Attribute file=\"" + val + "\" value doesn't match declared const " +
					      "ResourcesCollection.UnitButtons=\"" + "images/unit_buttons" + "\" ");
				}
			}
		}
	}
}
