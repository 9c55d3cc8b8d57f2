using UnityEngine;
using System.Xml;
using Bravelio.Enums;
using Bravelio.Collections;
using System.Collections.Generic;

namespace Bravelio.Utils
{
	public class Localizer
	{
		static Dictionary<Locale, Dictionary<string, string>> dict = new Dictionary<Locale, Dictionary<string, string>>();
		
		public Localizer()
		{	
		}

		public static string Localize(string inString)
		{
			Dictionary<string, string> d;
			Locale locale = Cache.Instance.Locale;
			if(!dict.ContainsKey(locale))
			{
				d = new Dictionary<string, string>();
				XmlNode root = XmlParser.LoadAndGetRoot(ResourcesCollection.LocalizedText(locale));
				for(int i = 0; i < root.ChildNodes.Count; i++)
				{
					XmlNode child = root.ChildNodes.Item(i);
					if(child.NodeType == XmlNodeType.Element)
					{
						XmlAttribute keyAttribute = child.Attributes["key"];
						if(keyAttribute != null)
						{
							if(!d.ContainsKey(keyAttribute.Value))
							{
								d.Add(keyAttribute.Value, child.Attributes["text"].Value.Replace("\\n", "\n"));
							}
							else
							{
								Debug.Tracer.Trace("DUPLICATED: " + keyAttribute.Value + " in " + locale + " dictionary.");
							}
						}
					}
				}
				dict.Add(locale, d);
			}
			else
			{
				d = dict[locale];
			}
			return d.ContainsKey(inString) ? d[inString] : inString;
		}
	}
}
