/*
 * Translates text keys for the locale held in Cache.Instance. The first call for a locale loads
 * that locale's table from its XML resource through XmlParser and caches it in a static dictionary
 * for the rest of the run.
 */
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

		public static string Localize(string inKey)
		{
			Dictionary<string, string> texts;
			Locale locale = Cache.Instance.Locale;
			if(!dict.ContainsKey(locale))
			{
				texts = new Dictionary<string, string>();
				XmlNode root = XmlParser.LoadAndGetRoot(ResourcesCollection.LocalizedText(locale));
				for(int i = 0; i < root.ChildNodes.Count; i++)
				{
					XmlNode child = root.ChildNodes.Item(i);
					if(child.NodeType == XmlNodeType.Element)
					{
						XmlAttribute keyAttribute = child.Attributes["key"];
						if(keyAttribute != null)
						{
							// On a repeated key the first text is kept and the repeat is only
							// traced. Each keyed element must also carry a text attribute.
							if(!texts.ContainsKey(keyAttribute.Value))
							{
								// The literal two characters backslash and n in the text become a
								// real line break.
								texts.Add(keyAttribute.Value, child.Attributes["text"].Value.Replace("\\n", "\n"));
							}
							else
							{
								Debug.Tracer.Trace("DUPLICATED: " + keyAttribute.Value + " in " + locale + " dictionary.");
							}
						}
					}
				}
				dict.Add(locale, texts);
			}
			else
			{
				texts = dict[locale];
			}
			// Unknown keys come back unchanged, so a missing translation shows the key itself.
			return texts.ContainsKey(inKey) ? texts[inKey] : inKey;
		}
	}
}
