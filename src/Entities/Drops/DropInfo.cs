/*
 * Describes one drop type. The id and source come from XML, while the amount is set later by
 * whoever holds a copy, as Level does for each drop it lists. Clone copies all three fields into a
 * new object, and with no Equals override, two copies are distinct dictionary keys.
 */
#region using

using System;
using XmlNode = System.Xml.XmlNode;
using XmlNodeList = System.Xml.XmlNodeList;
using XmlAttribute = System.Xml.XmlAttribute;
using System.Xml;
using Bravelio.Utils;
using Bravelio.Enums;

#endregion

namespace Bravelio.Entities.Drops
{
    public class DropInfo : ICloneable
    {
        #region DropInfo(..)

        /// <summary>
        /// Reached only through Clone.
        /// </summary>
        DropInfo()
        { }
        public DropInfo(XmlNode inNode)
        {
            XmlAttribute attr = inNode.Attributes["id"];

            if (attr != null)
            {
                drop = (Drop)(int.Parse(attr.Value));
            }
            attr = inNode.Attributes["src"];
            if (attr != null)
            {
                src = attr.Value;
            }

        }

        #endregion

        #region variables

        Drop drop;
        string src;
        int amount;

        #endregion

        #region ICloneable implementation

        public object Clone()
        {
            return new DropInfo()
                   {
                   	drop = drop,
                   	src = src,
                   	amount = amount
                   };
        }

        #endregion

        #region access

        /// <summary>
        /// Not read from XML; stays 0 until set.
        /// </summary>
        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }
        public Drop Drop
        {
            get { return drop; }
        }
        public string Src
        {
            get { return src; }
        }

        #endregion

    }
}
