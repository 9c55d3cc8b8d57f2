/*
 * Loads rank descriptions from XML into a static table keyed by rank and converts between XP
 * values and ranks. Initialize fills the table and GetRank(Rank) reads it, while GetRank(int) and
 * GetXP convert by arithmetic alone without the table.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Bravelio.Enums;
using Bravelio.Utils;
using Bravelio.Entities.Blockers;

namespace Bravelio.Entities.Ranks
{
    public class RankInfo
    {
        private Rank rank;
        private string name;
        private string src;
        private String medal;

        public RankInfo(XmlNode inNode)
        {
            // Missing attributes leave the field at its default; a non-numeric id makes int.Parse
            // throw.
            XmlAttribute attr = inNode.Attributes["id"];
            if (attr != null)
            {
                rank = (Rank)(int.Parse(attr.Value));
            }
            attr = inNode.Attributes["name"];
            if (attr != null)
            {
                name = attr.Value;
            }
            attr = inNode.Attributes["src"];
            if (attr != null)
            {
                src = attr.Value;
            }
            attr = inNode.Attributes["medal"];
            if (attr != null)
            {
                medal = attr.Value;
            }
        }

        public Rank Rank
        {
            get { return rank; }
        }

        public String Name
        {
            get { return name; }
        }

        public String Src
        {
            get { return src; }
        }

        public String Medal
        {
            get { return medal; }
        }
    }

    public class Ranks
    {
        private static Dictionary<Rank, RankInfo> ranks = new Dictionary<Rank, RankInfo>();

        public static void Initialize(XmlNode inRootNode)
        {
            if (inRootNode != null)
            {
                XmlParser.ParseXmlNode(inRootNode, "r", new XmlChildMatchDelegate(initializeRank));
            }
        }

        public static RankInfo GetRank(Rank inRank)
        {
            if (ranks.ContainsKey(inRank)) return ranks[inRank];
            return null;
        }

        internal static Rank GetRank(int inXP)
        {
            // XP and rank differ by one: XP 3 gives the rank with value 2, and GetXP turns that
            // rank back into 3.
            return (Rank)(inXP - 1);
        }

        internal static int GetXP(Rank inRank)
        {
            return ((int)inRank + 1);
        }

        private static void initializeRank(XmlNode inNode)
        {
            RankInfo rankInfo = new RankInfo(inNode);
            // The first entry for a rank wins; later duplicates, including those from a second
            // Initialize, are ignored since the table is static.
            if (!ranks.ContainsKey(rankInfo.Rank))
            {
                ranks.Add(rankInfo.Rank, rankInfo);
            }
        }
    }
}
