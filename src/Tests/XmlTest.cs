/*
 * Provides the shared checks behind the XML tests, and every problem is logged through
 * Debug.LogError instead of thrown. Checks therefore keep running after a failure, and one run
 * reports all problems. checkMatching looks up an attribute value among a reference node's
 * children. checkAttributes validates presence, emptiness and type of listed attributes.
 * checkNodesContent dispatches child elements to CheckParams callbacks and reports unknown or
 * missing tags.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace Bravelio.Tests
{
	public abstract class XmlTest
	{
		/// <summary>
		/// Does a linear scan of inOrigNode's element children and stops at the first whose
		/// inOrigAttrName equals the compared value. If the compared attribute is absent, nothing
		/// is checked. A null inOrigNode always counts as a mismatch and prints "&lt;null&gt;".
		/// </summary>
		protected void checkMatching(XmlNode inCompareNode, string inCompareAttrName, XmlNode inOrigNode, string inOrigAttrName)
		{
			XmlAttribute compareAttribute = inCompareNode.Attributes[inCompareAttrName];
			if (compareAttribute != null)
			{
				bool matched = false;
				if (inOrigNode != null)
				{
					foreach (XmlNode childNode in inOrigNode.ChildNodes)
					{
						if (childNode.NodeType != XmlNodeType.Element)
						{
							continue;
						}
						XmlAttribute origAttribute = childNode.Attributes[inOrigAttrName];
						if (origAttribute != null && origAttribute.Value == compareAttribute.Value)
						{
							matched = true;
							break;
						}
					}
				}
				if (!matched)
				{
					trace("Attribute " + inCompareAttrName + "=" + compareAttribute.Value + " doesn't match attribute " + inOrigAttrName + " from <" + ((inOrigNode == null) ? "null" : inOrigNode.Name) + ">");
				}
			}
		}

		/// <summary>
		/// Returns the first index whose Tag equals inName, or -1 when none does.
		/// </summary>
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

		/// <summary>
		/// id is filled only when the "id" entry is processed. Messages for entries listed before
		/// "id" therefore omit "with id=". A missing optional attribute is skipped silently.
		/// </summary>
		protected void checkAttributes(XmlNode inNode, CheckAttrParams[] inParams)
		{
			string id = string.Empty;
			for (int i = 0; i < inParams.Length; i++)
			{
				string attr = inParams[i].Attr;
				XmlAttribute xmlAttribute = inNode.Attributes[attr];
				if (xmlAttribute == null)
				{
					if (inParams[i].IsMandatory)
					{
						trace("<" + inNode.Name + "> " + ((id != string.Empty) ? ("with id=" + id + " ") : string.Empty) + "doesn't contain \"" + attr + "\" attribute ");
					}
					continue;
				}
				if (xmlAttribute.Value == string.Empty)
				{
					trace("<" + inNode.Name + "> " + ((id != string.Empty) ? ("with id=" + id + " ") : string.Empty) + "contains empty \"" + attr + "\" attribute ");
					continue;
				}
				// Only enum, int, float and bool types are validated. Any other non-string type
				// passes.
				if (inParams[i].Type != typeof(string))
				{
					if (inParams[i].Type.IsEnum)
					{
						object enumValue;
						// TryParse accepts names and numeric text, and IsDefined then rejects
						// undeclared numbers. For example, "99" fails unless some member has value
						// 99.
						if (!Enum.TryParse(inParams[i].Type, xmlAttribute.Value, out enumValue) || !Enum.IsDefined(inParams[i].Type, enumValue))
						{
							trace("<" + inNode.Name + "> " + ((id != string.Empty) ? ("with id=" + id + " ") : string.Empty) + " attribute \"" + attr + "\" with type " + inParams[i].Type + " contains wrong value \"" + xmlAttribute.Value + "\"");
						}
						continue;
					}
					int intValue;
					bool isInt = int.TryParse(xmlAttribute.Value, out intValue);
					float floatValue;
					// The float check uses the invariant culture so "1.5" parses the same
					// everywhere. int and bool parsing use the default overloads.
					bool isFloat = float.TryParse(xmlAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue);
					bool boolValue;
					bool isBool = bool.TryParse(xmlAttribute.Value, out boolValue);
					if ((!isFloat && inParams[i].Type == typeof(float)) || (!isInt && inParams[i].Type == typeof(int)) || (!isBool && inParams[i].Type == typeof(bool)))
					{
						trace("<" + inNode.Name + "> " + ((id != string.Empty) ? ("with id=" + id + " ") : string.Empty) + " attribute \"" + attr + "\" " + inParams[i].Type + " contains wrong typed value \"" + xmlAttribute.Value + "\"");
					}
				}
				if (attr == "id")
				{
					id = xmlAttribute.Value;
				}
			}
		}

		protected void checkNodesContent(XmlNode inNode, CheckParams inParam)
		{
			checkNodesContent(inNode, new CheckParams[1] { inParam });
		}

		protected void checkNodesContent(XmlNode inNode, CheckParams[] inParams)
		{
			int paramsCount = inParams.Length;
			bool[] found = new bool[paramsCount];
			// The outer loop runs over params and the inner loop over children. A child whose tag
			// is in no entry is logged once per entry, for example twice with two params. Every
			// matching child calls back, duplicates included.
			for (int i = 0; i < paramsCount; i++)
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
						found[i] = true;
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
							XmlAttribute idAttribute = inNode.Attributes["id"];
							trace("unexpected <" + xmlNode.Name + "> tag inside <" + inNode.Name + ">" + ((idAttribute != null) ? idAttribute.Value : string.Empty));
						}
					}
				}
			}
			// A tag is reported only when it was never seen and its entry is mandatory.
			for (int k = 0; k < found.Length; k++)
			{
				if (!found[k] && inParams[k].IsMandatory)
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
