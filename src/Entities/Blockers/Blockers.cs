/*
 * Keeps one static table from Blocker id to BlockerInfo, filled by Initialize from the b children
 * of a node. GetBlocker returns null for ids never loaded, and level parsing depends on this table
 * being filled first.
 */
using System.Collections.Generic;
using Bravelio.Enums;

using System.Xml;
using XmlNode = System.Xml.XmlNode;
using Bravelio.Utils;
using Bravelio.Entities.Blockers;
using Bravelio.Entities;

namespace Bravelio.Entities.Blockers
{
    public class Blockers
    {
        #region variables

        static Dictionary<Blocker, BlockerInfo> blockers = new Dictionary<Blocker, BlockerInfo>();

        #endregion

        #region public methods

        public static void Initialize(XmlNode inNode)
        {
            XmlParser.ParseXmlNode(inNode, "b", new XmlChildMatchDelegate(initializeBlocker));
        }
        public static BlockerInfo GetBlocker(Blocker inBlocker)
        {
            if (blockers.ContainsKey(inBlocker))
            {
                return blockers[inBlocker];
            }
            return null;
        }

        #endregion

        #region private methods

        static void initializeBlocker(XmlNode inNode)
        {
            BlockerInfo _blocker = new BlockerInfo(inNode);

            // The first node for an id wins; later duplicates, including those from a second
            // Initialize call, are dropped.
            if (!blockers.ContainsKey(_blocker.Blocker))
            {
                blockers.Add(_blocker.Blocker, _blocker);
            }
        }

        #endregion
    }
}
