using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace Bravelio.Tests
{
	public abstract class XmlTest
	{
		protected void checkMatching(XmlNode inCopmareNode, string inCompareAttrName, XmlNode inOrigNode, string inOrigAttrName)
		{
			XmlAttribute xmlAttribute = inCopmareNode.Attributes[inCompareAttrName];
			if (xmlAttribute != null)
			{
				bool flag = false;
				if (inOrigNode != null)
				{
					foreach (XmlNode childNode in inOrigNode.ChildNodes)
					{
						if (childNode.NodeType != XmlNodeType.Element)
						{
							continue;
						}
						XmlAttribute xmlAttribute2 = childNode.Attributes[inOrigAttrName];
						if (xmlAttribute2 != null && xmlAttribute2.Value == xmlAttribute.Value)
						{
							flag = true;
							break;
						}
					}
				}
				if (!flag)
				{
					trace("Attribute " + inCompareAttrName + "=" + xmlAttribute.Value + " doesn't match attribute " + inOrigAttrName + " from <" + ((inOrigNode == null) ? "null" : inOrigNode.Name) + ">");
				}
			}
		}

		protected int getIndexByNodeName(CheckParams[] inList, string inName)
		{
			for (int i = 0; i < inList.Length; i++)
			{
				if (inList[i].Tag == inName)
				{
					return i;
				}
			}
			return -1;
		}

		protected void checkAttributes(XmlNode inNode, CheckAttrParams inParams)
		{
			checkAttributes(inNode, new CheckAttrParams[1] { inParams });
		}

		protected void checkAttributes(XmlNode inNode, CheckAttrParams[] inParams)
		{
			string text = string.Empty;
			for (int i = 0; i < inParams.Length; i++)
			{
				string attr = inParams[i].Attr;
				XmlAttribute xmlAttribute = inNode.Attributes[attr];
				if (xmlAttribute == null)
				{
					if (inParams[i].IsMandatory)
					{
						trace("<" + inNode.Name + "> " + ((text != string.Empty) ? ("with id=" + text + " ") : string.Empty) + "doesn't contain \"" + attr + "\" attribute ");
					}
					continue;
				}
				if (xmlAttribute.Value == string.Empty)
				{
					trace("<" + inNode.Name + "> " + ((text != string.Empty) ? ("with id=" + text + " ") : string.Empty) + "contains empty \"" + attr + "\" attribute ");
					continue;
				}
				if (inParams[i].Type != typeof(string))
				{
					if (inParams[i].Type.IsEnum)
					{
						object obj;
						if (!Enum.TryParse(inParams[i].Type, xmlAttribute.Value, out obj) || !Enum.IsDefined(inParams[i].Type, obj))
						{
							trace("<" + inNode.Name + "> " + ((text != string.Empty) ? ("with id=" + text + " ") : string.Empty) + " attribute \"" + attr + "\" with type " + inParams[i].Type + " contains wrong value \"" + xmlAttribute.Value + "\"");
						}
						continue;
					}
					int result;
					bool flag = int.TryParse(xmlAttribute.Value, out result);
					float result2;
					bool flag2 = float.TryParse(xmlAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result2);
					bool result3;
					bool flag3 = bool.TryParse(xmlAttribute.Value, out result3);
					if ((!flag2 && inParams[i].Type == typeof(float)) || (!flag && inParams[i].Type == typeof(int)) || (!flag3 && inParams[i].Type == typeof(bool)))
					{
						trace("<" + inNode.Name + "> " + ((text != string.Empty) ? ("with id=" + text + " ") : string.Empty) + " attribute \"" + attr + "\" " + inParams[i].Type + " contains wrong typed value \"" + xmlAttribute.Value + "\"");
					}
				}
				if (attr == "id")
				{
					text = xmlAttribute.Value;
				}
			}
		}

		protected void checkNodesContent(XmlNode inNode, CheckParams inParam)
		{
			checkNodesContent(inNode, new CheckParams[1] { inParam });
		}

		protected void checkNodesContent(XmlNode inNode, CheckParams[] inParams)
		{
			int num = inParams.Length;
			bool[] array = new bool[num];
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < inNode.ChildNodes.Count; j++)
				{
					XmlNode xmlNode = inNode.ChildNodes.Item(j);
					if (xmlNode == null || xmlNode.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					if (xmlNode.Name == inParams[i].Tag)
					{
						array[i] = true;
						if (inParams[i].Callback != null)
						{
							inParams[i].Callback(xmlNode);
						}
					}
					else
					{
						int indexByNodeName = getIndexByNodeName(inParams, xmlNode.Name);
						if (indexByNodeName == -1)
						{
							XmlAttribute xmlAttribute = inNode.Attributes["id"];
							trace("unexpected <" + xmlNode.Name + "> tag inside <" + inNode.Name + ">" + ((xmlAttribute != null) ? xmlAttribute.Value : string.Empty));
						}
					}
				}
			}
			for (int k = 0; k < array.Length; k++)
			{
				if (!array[k] && inParams[k].IsMandatory)
				{
					trace("<" + inParams[k].Tag + "> doesn't exist");
				}
			}
		}

		protected void trace(string inString)
		{
			UnityEngine.Debug.LogError(inString);
		}
	}
}
