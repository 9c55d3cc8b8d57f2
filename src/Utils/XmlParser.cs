/*
 * Turns XML from a Unity Resources text asset or from raw bytes into its root element, and walks a
 * node's children by tag name to hand each match to a callback. Bytes are decoded with byte order
 * mark detection before XmlDocument loads them.
 */
using UnityEngine;
using System.IO;
using System.Xml;

namespace Bravelio.Utils
{
	public class XmlParser
	{
		public XmlParser()
		{
		}
			
		public static XmlNode LoadAndGetRoot(string inSrc)
		{
			TextAsset textAsset = Resources.Load(inSrc, typeof(TextAsset)) as TextAsset;
			return parseRoot(textAsset.bytes);
		}

		public static XmlNode GetRoot(byte[] inXmlBytes)
		{
			return parseRoot(inXmlBytes);
		}
		
		private static XmlNode parseRoot(byte[] inXmlBytes)
		{
			string xmlStr = getXmlTextWithoutBOM(inXmlBytes);
			
			XmlTextReader xmlReader = new XmlTextReader(new StringReader(xmlStr));
			// With XmlResolver null on both reader and document, no external entities or DTDs are
			// fetched.
			xmlReader.XmlResolver = null;
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(xmlReader);
			
			XmlNodeList nodeList = xmlDocument.ChildNodes;
			XmlNode xmlRoot = null;
			
			// The root is the first element child of the document, which skips the declaration and
			// comments; if there is none, an error is logged and null is returned.
			for(int i = 0; i < nodeList.Count; i++)
			{
				if(nodeList.Item(i).NodeType == XmlNodeType.Element)
				{
					xmlRoot = nodeList.Item(i);
					break;
				}
			}
			
			if (xmlRoot != null)
			{
				return xmlRoot;
			} 
			else 
			{
				UnityEngine.Debug.LogError ("Xml can't be without root node");
				return null;
			}
		}
		
		private static string getXmlTextWithoutBOM(byte[] bytes)
	    {
	        MemoryStream ms = new MemoryStream(bytes);
	        // Passing true lets StreamReader detect the encoding from a byte order mark and leave
	        // the mark out of the text.
	        StreamReader sr = new StreamReader(ms, true);
	        string xmlText = sr.ReadToEnd();
	        sr.Close();ms.Close();
	        return xmlText;
	    }
		
		public static void ParseXmlNode(XmlNode inNode, string inTag, XmlChildMatchDelegate inDelegate)
		{
			ParseXmlNode(inNode, new string[]{inTag}, new XmlChildMatchDelegate[]{inDelegate});
		}
		
		public static void ParseXmlNode(XmlNode inNode, string[] inTags, params XmlChildMatchDelegate[] inDelegates)
		{
			XmlNodeList nodeList = inNode.ChildNodes;
			
			// Tags form the outer loop, so callbacks run grouped in inTags order, not document
			// order. Each tag pairs with the delegate at the same index, and a null delegate skips
			// that tag.
			for(int i = 0; i < inTags.Length; i++)
			{
				for (int j = 0; j < nodeList.Count; j++) 
				{
					XmlNode childNode = nodeList.Item(j);
					
					if (childNode.NodeType == XmlNodeType.Element 
						&& childNode.Name == inTags[i]
					    && inDelegates[i] != null) 
					{
						inDelegates[i](childNode);
					}
				}
			}
			
			
		}
		
		private static int getIndexByNodeName (string[] inTags, string inName) 
		{ 
			for (int i = 0; i < inTags.Length; ++i) 
			{	
				if ( inTags [ i ] == inName ) 
				{ 
					return i;
				} 
			}
			return -1;
		}
	}
	
}
