/*
 * Keeps a static table from Drop id to DropInfo, filled by Initialize from the d children of a
 * root node. A null root leaves the table as it is, and GetDrop returns null for ids never loaded.
 */
using System.Collections.Generic;
using Bravelio.Enums;

using System.Xml;
using XmlNode = System.Xml.XmlNode;
using Bravelio.Utils;
using Bravelio.Entities.Blockers;
using Bravelio.Entities;

namespace Bravelio.Entities.Drops
{
    public class Drops
    {
        #region variables

        static Dictionary<Drop, DropInfo> drops = new Dictionary<Drop, DropInfo>();

        #endregion

        #region public methods

        public static void Initialize(XmlNode inRootNode)
        {
            if (inRootNode != null)
            {
                XmlParser.ParseXmlNode(inRootNode, "d", new XmlChildMatchDelegate(initializeDrop));
            }
        }
        public static DropInfo GetDrop(Drop inDrop)
        {
            if (drops.ContainsKey(inDrop))
            {
                return drops[inDrop];
            }
            return null;
        }

        #endregion

        #region private methods

        static void initializeDrop(XmlNode inNode)
        {
            DropInfo _drop = new DropInfo(inNode);

            // The first node for an id wins, and later duplicates are dropped. GetDrop returns
            // this shared instance, so Level clones it before changing Amount.
            if (!drops.ContainsKey(_drop.Drop))
            {
                drops.Add(_drop.Drop, _drop);
            }
        }

        #endregion
    }
}
