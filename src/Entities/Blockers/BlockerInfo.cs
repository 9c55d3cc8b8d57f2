/*
 * Holds one blocker type read from an XML node: its Blocker id, a localization key for the name,
 * an asset source and intro text, each of which keeps its default when the attribute is missing.
 * Name is localized again on every read. The IIntroducable members report the intro text and that
 * a blocker can always be introduced.
 */
#region using

using XmlNode = System.Xml.XmlNode;
using XmlNodeList = System.Xml.XmlNodeList;
using XmlAttribute = System.Xml.XmlAttribute;
using System.Xml;
using Bravelio.Utils;
using Bravelio.Enums;

#endregion

namespace Bravelio.Entities.Blockers
{
    public class BlockerInfo : IIntroducable
    {
        #region BlockerInfo(..)

        public BlockerInfo(XmlNode inNode)
        {
            XmlAttribute attr = inNode.Attributes["id"];

            if (attr != null)
            {
                // A non-integer id makes int.Parse throw; a missing id leaves the default Blocker
                // value, 0.
                blocker = (Blocker)(int.Parse(attr.Value));
            }
            attr = inNode.Attributes["name"];
            if (attr != null)
            {
                nameKey = attr.Value;
            }
            attr = inNode.Attributes["src"];
            if (attr != null)
            {
                src = attr.Value;
            }
            attr = inNode.Attributes["intro"];
            if (attr != null)
            {
                intro = attr.Value;
            }
        }

        #endregion

        #region variables

        Blocker blocker;
        string nameKey;
        string src;
        string intro;

        #endregion

        #region access

        public Blocker Blocker
        {
            get { return blocker; }
        }
        public string Name { get { return Localizer.Localize(nameKey); } }
        public string Src
        {
            get { return src; }
        }

        #endregion

        #region IIntroducable implementation

        public string Intro
        {
            get { return intro; }
        }
        public bool IsIntroducable
        {
            get { return true; }
        }

        #endregion
    }
}
