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
            XmlAttribute id = inNode.Attributes["id"];

            if (id != null)
            {
                blocker = (Blocker)(int.Parse(id.Value));
            }
            id = inNode.Attributes["name"];
            if (id != null)
            {
                nameKey = id.Value;
            }
            id = inNode.Attributes["src"];
            if (id != null)
            {
                src = id.Value;
            }
            id = inNode.Attributes["intro"];
            if (id != null)
            {
                intro = id.Value;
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
