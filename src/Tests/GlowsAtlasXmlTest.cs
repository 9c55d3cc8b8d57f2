/*
 * Cross-checks a game XML against a glows atlas XML. Each army unit body or muzzle whose upgrade
 * is not "none" must have a glow that matches an entry in the atlas. The atlas file attribute must
 * also name the expected path. A null node is reported in the constructor, and its checks are
 * skipped in Run.
 */
using System.Xml;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class GlowsAtlasXmlTest : XmlTest, ITest
	{
		private readonly XmlNode gameNode;
		private readonly XmlNode glowsNode;

		public GlowsAtlasXmlTest( XmlNode inGameNode, XmlNode inGlowsNode )
		{
			// A null node is reported and its field stays null, so Run skips that half of the
			// checks.
			if ( inGameNode == null )
			{
				trace( "Game node can't be null" );
			}
			else
			{
				gameNode = inGameNode;
			}
			if ( inGlowsNode == null )
			{
				trace( "Atlas node can't be null" );
			}
			else
			{
				glowsNode = inGlowsNode;
			}
		}

		public void Run()
		{
			if ( gameNode != null )
			{
				XmlParser.ParseXmlNode( gameNode, "armies", checkArmiesContent );
			}
			if ( glowsNode != null )
			{
				checkAtlasContent( glowsNode );
			}
		}

		private void checkArmiesContent( XmlNode inArmiesNode )
		{
			checkNodesContent( inArmiesNode, new CheckParams( "army", checkGameArmyContent ) );
		}

		private void checkGameArmyContent( XmlNode inNode )
		{
			XmlParser.ParseXmlNode( inNode, "units", checkGameUnitsContent );
		}

		private void checkGameUnitsContent( XmlNode inUnitsNode )
		{
			checkNodesContent( inUnitsNode, new CheckParams( "u", checkGameUnitContent ) );
		}

		private void checkGameUnitContent( XmlNode inNode )
		{
			XmlParser.ParseXmlNode( inNode, new string[] { "body", "muzzle" }, new XmlChildMatchDelegate[] { checkGameUnitBodyOrMuzzle, checkGameUnitBodyOrMuzzle } );
		}

		private void checkGameUnitBodyOrMuzzle( XmlNode inNode )
		{
			XmlAttribute upgradeAttr = inNode.Attributes["upg"];
			// Nodes with no upg attribute, or with upg="none", need no glow and are not checked.
			if ( upgradeAttr != null && upgradeAttr.Value != "none" )
			{
				checkMatching( inNode, "glow", glowsNode, "src" );
			}
		}

		private void checkAtlasContent( XmlNode inGlowsNode )
		{
			XmlAttribute fileAttribute = glowsNode.Attributes["file"];
			// A missing file attribute passes silently; only an empty or different value is
			// reported.
			if ( fileAttribute != null )
			{
				string val = fileAttribute.Value;
				if ( string.IsNullOrEmpty( val ) )
				{
					trace( "file attribute can't be empty." );
				}
				else if ( val != "images/glows" )
				{
					trace( "Attribute file=\"" + val + "\" value doesn't match declared const ResourcesCollection.Glows=\"images/glows\" " );
				}
			}
		}
	}
}
