/*
 * Describes player skills read from XML and keeps a static list of them, one entry per skill type.
 * SkillInfo takes its stats from node attributes, while Shells is never read from XML and is only
 * set through its property. Clone builds a separate instance with the same values, so Shells on a
 * clone can change without touching the listed entry. Skills.Initialize fills the list and
 * GetSkill looks entries up by type.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Bravelio.Enums;
using Bravelio.Utils;
using Bravelio.Entities.Blockers;

namespace Bravelio.Entities.Skills
{
    public class SkillInfo : ICloneable
    {
        private Skill skill;
        private string name;
        private string desc;
        private string src;
        private int reloadTime;
        private int duration;
        private int totalPower;
        private int count;
        private bool immediate;
        private int shells;
        private int price;

        /// <summary>
        /// Used only by Clone, which sets every field itself.
        /// </summary>
        private SkillInfo()
        {
        }

        public SkillInfo(XmlNode inNode)
        {
            // Each attribute is optional; a missing one leaves 0, null or false, and int.Parse or
            // bool.Parse throw on malformed text.
            XmlAttribute attr = inNode.Attributes["id"];
            if (attr != null)
            {
                skill = (Skill)(int.Parse(attr.Value));
            }
            attr = inNode.Attributes["name"];
            if (attr != null)
            {
                name = attr.Value;
            }
            attr = inNode.Attributes["desc"];
            if (attr != null)
            {
                desc = attr.Value;
            }
            attr = inNode.Attributes["src"];
            if (attr != null)
            {
                src = attr.Value;
            }
            // The short names map in order to price, reload time, duration, total power, count and
            // the immediate flag.
            attr = inNode.Attributes["p"];
            if (attr != null)
            {
                price = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["rt"];
            if (attr != null)
            {
                reloadTime = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["d"];
            if (attr != null)
            {
                duration = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["tp"];
            if (attr != null)
            {
                totalPower = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["c"];
            if (attr != null)
            {
                count = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["im"];
            if (attr != null)
            {
                immediate = bool.Parse(attr.Value);
            }
        }

        public Object Clone()
        {
            // Shells is copied too, so a clone starts with its source's shell count.
            return new SkillInfo
            {
                name = name,
                desc = desc,
                skill = skill,
                src = src,
                price = price,
                reloadTime = reloadTime,
                duration = duration,
                totalPower = totalPower,
                count = count,
                immediate = immediate,
                shells = shells
            };
        }

        public Skill Skill
        {
            get{ return skill; }
        }

        public String Name
        {
            get { return name; }
        }

        public String Desc
        {
            get { return desc; }
        }

        public String Src
        {
            get { return src; }
        }

        public int Price
        {
            get { return price; }
        }

        public int ReloadTime
        {
            get { return reloadTime; }
        }

        public int Duration
        {
            get { return duration; }
        }

        public int TotalPower
        {
            get { return totalPower; }
        }

        public int Count
        {
            get { return count; }
        }

        public bool Immediate
        {
            get { return immediate; }
        }

        public int Shells
        {
            get { return shells; }
            // The setter lets Game lower the count as a skill is used.
            set { shells = value; }
        }
    }

    public class Skills
    {
        private static List<SkillInfo> skills = new List<SkillInfo>();

        public static void Initialize(XmlNode inRootNode)
        {
            if (inRootNode != null)
            {
                XmlParser.ParseXmlNode(inRootNode, "s", new XmlChildMatchDelegate(initializeSkill));
            }
        }

        public static SkillInfo GetSkill(Skill inSkill)
        {
            // A linear search that returns the stored instance, so a change to its Shells is seen
            // by every later lookup; null when the type was not loaded.
            foreach (SkillInfo skill in skills)
            {
                if (skill.Skill == inSkill) return skill;
            }
            return null;
        }

        private static void initializeSkill(XmlNode inNode)
        {
            SkillInfo skillInfo = new SkillInfo(inNode);
            // A skill type already listed keeps its first definition; duplicates are dropped.
            bool alreadyExists = false;
            foreach (SkillInfo skill in skills)
            {
                if (skill.Skill == skillInfo.Skill)
                {
                    alreadyExists = true;
                    break;
                }
            }
            if (!alreadyExists)
            {
                skills.Add(skillInfo);
            }
        }
    }
}
