/*
 * Validates a levels atlas XML node against the game node. Run first passes the game node's
 * "ranks" element to XmlParser.ParseXmlNode, and the src of each "r" child is recorded into ranks.
 * It then checks the atlas file attribute and every "textureregion" src, accepting a shield path,
 * an entry of LevelsNormal or LevelsDisabled, or a recorded rank. The ranks step must come first,
 * because containsLevel consults the ranks array.
 */
using System;
using System.Xml;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class LevelsAtlasXmlTest : XmlTest, ITest
	{
		XmlNode gameNode;
		XmlNode levelsNode;
		string[] ranks;
		int rankCounter;
		
		/// <summary>
		/// Each null argument is traced; a null game node still lets the atlas be checked, but a
		/// null levels node skips that check.
		/// </summary>
		public LevelsAtlasXmlTest(XmlNode inGameNode, XmlNode inLevelsNode)
		{
			if(inGameNode == null)
			{
				trace("Game node can't be null");
			}
			else
			{
				gameNode = inGameNode;
			}
			
			if(inLevelsNode == null)
			{
				trace("Atlas node can't be null");
				return;
			}
			levelsNode = inLevelsNode;
		}
		
		#region ITest implementation
		
		public void Run ()
		{
			if(gameNode != null)
				XmlParser.ParseXmlNode(gameNode,"ranks",checkRanksContent);
			
			if(levelsNode != null)
				checkAtlasContent(levelsNode);
		}
		#endregion
		void checkRanksContent(XmlNode inNode)
		{
			// Sized by all child nodes, not only "r" nodes or those with src, so unfilled slots
			// stay null.
			ranks = new string[inNode.ChildNodes.Count];
			rankCounter = 0;
			checkNodesContent(inNode,new CheckParams("r",checkRankContent));
		}
		
		void checkRankContent(XmlNode inNode)
		{
			XmlAttribute srcAttr = inNode.Attributes["src"];
			if(srcAttr != null)
				ranks[rankCounter++] = srcAttr.Value;
			checkMatching(inNode,"src",levelsNode,"src");
		}
		
		void checkAtlasContent (XmlNode inLevelsNode)
		{
			XmlAttribute fileAtt = levelsNode.Attributes["file"];
			if(fileAtt != null)
			{
				string fileAtrValue = fileAtt.Value;
				if(string.IsNullOrEmpty(fileAtrValue))
				{
					trace("file attribute can't be empty.");
				}else if(fileAtrValue != Collections.ResourcesCollection.Levels)
				{
					trace("Attribute file=\""+fileAtrValue+"\" value doesn't match declared const ResourcesCollection.Levels=\""+Collections.ResourcesCollection.Levels+"\" ");
				}
			}
			checkNodesContent(levelsNode, new CheckParams("textureregion",checkTextureRegion));
		}
		void checkTextureRegion(XmlNode inNode)
		{
			XmlAttribute srcAttr = inNode.Attributes["src"];
			if(srcAttr != null)
			{
				if(!containsLevel(srcAttr.Value))
				trace("Attribute src=\""+srcAttr.Value+"\" should match the value from ResourcesCollection.Shields, ResourcesCollection.LevelsNormal or ResourcesCollection.LevelsDisabled");
			}else{
				trace("Attribute src should not be empty!");	
			}
		}
		
		private bool containsLevel(string inLevel)
		{
			if("images/levels/shield" == inLevel || "images/levels/shield_disabled" == inLevel)
				return true;
			if(containsIn(Collections.ResourcesCollection.LevelsNormal,inLevel))
				return true;
			if(containsIn(Collections.ResourcesCollection.LevelsDisabled,inLevel))
				return true;
			if(containsIn(ranks,inLevel))
				return true;
			return false;
		}
		
		private bool containsIn(string[] inArray, string inValue)
		{
			// A null array, such as ranks when the game node was null, counts as no match.
			if(inArray == null)
				return false;
			foreach(string anItem in inArray)
			{
				if(anItem == inValue)
					return true;
			}
			return false;
		}
	}	
}
