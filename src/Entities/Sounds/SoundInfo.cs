/*
 * Holds one sound entry read from an XML node: an id parsed as an integer from "id" and a source
 * string from "src", each left at its default when the attribute is absent.
 */
using System;
using System.Xml;

namespace Bravelio.Entities.Sounds
{
    internal class SoundInfo
    {
        private Sounds.Sound sound;
        private String src;

        public SoundInfo(XmlNode inNode)
        {
            XmlAttribute attr = inNode.Attributes["id"];
            if (attr != null)
            {
                sound = (Sounds.Sound)(int.Parse(attr.Value));
            }
            attr = inNode.Attributes["src"];
            if (attr != null)
            {
                src = attr.Value;
            }
        }

        public Sounds.Sound Sound
        {
            get { return sound; }
        }

        public String Src
        {
            get { return src; }
        }
    }
}
