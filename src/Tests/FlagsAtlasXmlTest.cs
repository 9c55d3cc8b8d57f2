/*
 * Validates a flags atlas XML node by tracing problems. It checks the optional file attribute
 * against ResourcesCollection.Flags. It then hands checkTextureRegion to checkNodesContent for
 * "textureregion" nodes, and each src must be one of a fixed list of flag paths.
 */
using System;
using System.Xml;

namespace Bravelio.Tests
{
	public class FlagsAtlasXmlTest : XmlTest, ITest
	{
		XmlNode flagsNode;
	
		public FlagsAtlasXmlTest (XmlNode inFlagsNode)
		{
			// A null node is traced and flagsNode stays unset, which makes Run do nothing.
			if(inFlagsNode == null)
			{
				trace("Atlas node can't be null");
				return;
			}
			flagsNode = inFlagsNode;
		}
	
	#region ITest implementation
	
		public void Run ()
		{
			if(flagsNode != null)
				checkAtlasContent(flagsNode);
		}
	#endregion
		void checkAtlasContent (XmlNode inNode)
		{
			// Reads flagsNode rather than inNode; a missing file attribute passes silently, while
			// an empty one is traced.
			XmlAttribute fileAtt = flagsNode.Attributes["file"];
			if(fileAtt != null)
			{
				string fileAtrValue = fileAtt.Value;
				if(string.IsNullOrEmpty(fileAtrValue))
				{
					trace("file attribute can't be empty.");
				}else if(fileAtrValue != Collections.ResourcesCollection.Flags)
				{
					trace("Attribute file=\""+fileAtrValue+"\" value doesn't match declared const ResourcesCollection.Flags=\""+Collections.ResourcesCollection.Flags+"\" ");
				}
			}
			checkNodesContent(flagsNode, new CheckParams("textureregion",checkTextureRegion));
		}
		void checkTextureRegion(XmlNode inNode)
		{
			XmlAttribute srcAttr = inNode.Attributes["src"];
			if(srcAttr != null)
			{
				if(!flagExist(srcAttr.Value))
				trace("Attribute src=\""+srcAttr.Value+"\" should match the value from ResourcesCollection.Flags");
			}else{
				trace("Attribute src should not be empty!");	
			}
		}
		private bool flagExist(string inValue)
		{
			// Exact, case-sensitive match against seven accepted paths.
			return "images/flags/en" == inValue || 
				   "images/flags/ru" == inValue || 
				   "images/flags/de" == inValue || 
				   "images/flags/fr" == inValue || 
				   "images/flags/sp" == inValue || 
				   "images/flags/pt" == inValue || 
				   "images/flags/sound" == inValue;
		}
	}
}
