/*
 * Holds one army's setup as read from XML: id, icon, sound, name, background layer sources and
 * offsets, units, and the levels with the skills they unlock. The XML constructor reads the
 * attributes first, then hands each known child element to its own initializer through XmlParser.
 * Levels and skills come from a separate InitializeLevels call, so they stay null until it runs.
 * Unit upgrades and skill shells are looked up in Cache by army, which is why the army id must be
 * set before units or levels are parsed; Clear calls Cache's ClearArmy and then reapplies those
 * lookups to the existing units and skills.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Bravelio.Enums;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Units;
using Bravelio.Utils;
using UnityEngine;

namespace Bravelio.Entities.Armies
{
	public class ArmyInfo: IDisposable
	{
		public ArmyInfo(){}

		/// <summary>
		/// A missing attribute leaves its field at the default, while a non-numeric id or snd makes
		/// int.Parse throw a FormatException.
		/// </summary>
		public ArmyInfo(XmlNode inNode)
		{
			XmlAttribute attr = inNode.Attributes["id"]; 
			if(attr!=null)
			{
				army = (Army)int.Parse(attr.Value);
			}
			
			attr = inNode.Attributes["icon"]; 
			if(attr!=null)
			{
				icon = attr.Value;
			}
				
			attr = inNode.Attributes["snd"];
			if(attr!=null)
			{
				sound = (Sounds.Sounds.Sound)int.Parse(attr.Value);
			}
			
			attr = inNode.Attributes["name"];
			if(attr!=null)
			{
				name = attr.Value;
			}
			
			// The tag names and delegates are passed in matching order, so surface goes to
			// initializeSurface, firstback to initializeFrontBack, and units to initializeUnits;
			// keep both lists aligned when adding an element.
			XmlParser.ParseXmlNode(inNode, new string[]{"surface","firstback","secondback","thirdback","sky","skyfx","units"},
				new XmlChildMatchDelegate(initializeSurface),
				new XmlChildMatchDelegate(initializeFrontBack),
				new XmlChildMatchDelegate(initializeSecondBack),
				new XmlChildMatchDelegate(initializeThirdBack),
				new XmlChildMatchDelegate(initializeSkyBack),
				new XmlChildMatchDelegate(initializeSkyFXBack),
				new XmlChildMatchDelegate(initializeUnits));
		}
		
		/// <summary>
		/// These are zero-based positions in the sorted levels list, compared in IsAdsLevel, not
		/// Level Ids: 3 means the fourth level.
		/// </summary>
		static int[] ADS_LEVELS = new int[] {3,7,10,13,15,17,19};

		/// <summary>
		/// Only the containers are new; the Level, UnitInfo and SkillInfo objects are shared, so
		/// setting a unit's UpgradeLevel on the clone also changes it on the source. The Dictionary
		/// and List copy constructors throw on null, so first_back and InitializeLevels must
		/// already be set.
		/// </summary>
		public ArmyInfo Clone()
		{
			return new ArmyInfo() {
				army = this.army,
				sound = this.sound,
				name = this.name,
				icon = this.icon,
				first_back = new Dictionary<string, int>(first_back),
				surface_src = this.surface_src,
				second_backsrc = this.second_backsrc,
				third_backsrc = this.third_backsrc,
				sky_backsrc = this.sky_backsrc,
				skyfx_backsrc = this.skyfx_backsrc,
				second_back_offset = this.second_back_offset,
				third_back_offset = this.third_back_offset,
				sky_back_offset = this.sky_back_offset,
				skyfx_back_offset = this.skyfx_back_offset,
				levels = new List<Level>(levels),
				units = new List<UnitInfo>(units),
				skills = new List<SkillInfo>(skills)
			};
		}
		
        /// <summary>
        /// Must run after the XML constructor, because initializeLevels reads skill shells from
        /// Cache by army.
        /// </summary>
        public void InitializeLevels(XmlNode inArmyNode)
        {
            XmlParser.ParseXmlNode(inArmyNode, "levels", new XmlChildMatchDelegate((n) => initializeLevels(n)));
        }

        public void Clear()
		{
			Cache.Instance.ClearArmy(army);
			var unitUpgrades = Cache.Instance.GetUnitsUpgrades(army);
			foreach (var unit in units)
			{
				// Units with no cached upgrade get -1, and skills with no cached shells get 0.
				unit.UpgradeLevel = unitUpgrades.ContainsKey(unit.Unit) ? unitUpgrades[unit.Unit] : -1;
			}

			var skillShells = Cache.Instance.GetSkillShells(army);

			foreach(var skill in skills)
			{
				skill.Shells = skillShells.ContainsKey(skill.Skill) ? skillShells[skill.Skill] : 0;
			}
		}

		/// <summary>
		/// After this, Levels, Units, GetUnit and the level lookups throw NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			first_back = null;
			levels = null;
			units = null;
		}
		
		#region Fields
        private Army army;
        private string icon;
		private Sounds.Sounds.Sound sound;
        private string name;
        private string surface_src = String.Empty;
        
		/// <summary>
		/// Maps each back element's src to its amount, and stays null when the XML has no firstback
		/// element.
		/// </summary>
		private Dictionary<string, int> first_back;
		private string second_backsrc = String.Empty;
		private Vector3 second_back_offset;
		
        private string third_backsrc = String.Empty;
        private Vector3 third_back_offset;
        private string sky_backsrc = String.Empty;
        private Vector3 sky_back_offset;

        private string skyfx_backsrc = String.Empty;
        private Vector3 skyfx_back_offset;

		private List<Level> levels;
        private List<UnitInfo> units;
		private List<SkillInfo> skills;
		#endregion Fields
		
		
		public string SurfaceSrc
		{
			get{ return surface_src; }
		}
		
		private void initializeSurface(XmlNode inNode)
		{
			surface_src = getSrcAttribute(inNode);
		}
		
		private void initializeFrontBack(XmlNode inNode)
		{
			first_back = new Dictionary<string, int>();
			XmlParser.ParseXmlNode(inNode, "be", new XmlChildMatchDelegate(initializeBackElement));
		}
		
		/// <summary>
		/// Elements without src are skipped, and amount defaults to 0. A repeated src makes
		/// Dictionary.Add throw an ArgumentException.
		/// </summary>
		private void initializeBackElement(XmlNode inNode)
		{
			XmlAttribute attr = inNode.Attributes["src"]; 
			if(attr!=null)
			{
				string src = attr.Value;
				attr = inNode.Attributes["amount"]; 
				int amount = 0;
				
				if(attr!=null)
				{
					amount = int.Parse(attr.Value);
				}

				first_back.Add(src, amount);
			}
		}
		
		private string getSrcAttribute(XmlNode inNode)
		{
			XmlAttribute attr = inNode.Attributes["src"]; 
			if(attr!=null)
			{
				return attr.Value;
			}
			return string.Empty;
		}
	
		/// <summary>
		/// All three of x, y and l must be present, or the offset is the zero vector. x and y are
		/// parsed as ints and l as an invariant-culture float, so x="10" y="-4" l="0.5" gives (10,
		/// -4, 0.5) in any locale.
		/// </summary>
		private Vector3 getPositionAttribute(XmlNode inNode)
		{
			XmlAttribute attrX = inNode.Attributes["x"];
			XmlAttribute attrY = inNode.Attributes["y"];
			XmlAttribute attrL = inNode.Attributes["l"];
			
			if(attrX != null && attrY!=null && attrL!=null)
			{
				return new Vector3(int.Parse(attrX.Value),
				                   int.Parse(attrY.Value),
				                   float.Parse(attrL.Value, CultureInfo.InvariantCulture));
			}
			
			return default(Vector3);
		}
	
		private void initializeSecondBack(XmlNode inNode)
		{
			second_backsrc = getSrcAttribute(inNode);
			second_back_offset = getPositionAttribute(inNode);
		}
		
		private void initializeThirdBack(XmlNode inNode)
		{
			third_backsrc = getSrcAttribute(inNode);
			third_back_offset = getPositionAttribute(inNode);
		}
		
		private void initializeSkyBack(XmlNode inNode)
		{
			sky_backsrc = getSrcAttribute(inNode);
			sky_back_offset = getPositionAttribute(inNode);
		}
		
		private void initializeSkyFXBack(XmlNode inNode)
		{
			skyfx_backsrc = getSrcAttribute(inNode);
			skyfx_back_offset = getPositionAttribute(inNode);
		}
		
		/// <summary>
		/// Sorts levels by Level's own ordering, then builds one cloned SkillInfo per distinct
		/// skill in the order it first appears. For example, levels [S1,S2] and [S2,S3] yield S1,
		/// S2, S3. Cloning lets each army keep its own shell count without touching the shared
		/// skill from Skills.GetSkill.
		/// </summary>
		private void initializeLevels(XmlNode inNode)
		{
			levels = new List<Level>();
			XmlParser.ParseXmlNode(inNode, "l", new XmlChildMatchDelegate(initializeLevel));
			levels.Sort();

			List<Skill> skillsProcessed = new List<Skill>();
			var skillsInShells = Cache.Instance.GetSkillShells(army);

			skills = new List<SkillInfo>();

			foreach(var level in levels)
			{
				foreach(var skill in level.Skills)
				{
					if(!skillsProcessed.Contains(skill))
					{
						skillsProcessed.Add(skill);

						var skillSource = Entities.Skills.Skills.GetSkill(skill);
						var skillClone = (SkillInfo)skillSource.Clone();

						if(skillsInShells.ContainsKey(skill))
						{
							skillClone.Shells = skillsInShells[skill];
						}

						skills.Add(skillClone);
					}
				}
			}
		}
		
		private void initializeLevel(XmlNode inNode)
		{
			Level level = new Level(inNode);
			levels.Add(level);
		}
		
		private void initializeUnits(XmlNode inNode)
		{
			units = new List<UnitInfo>();
			var unit_upgrades = Cache.Instance.GetUnitsUpgrades(army);
			XmlParser.ParseXmlNode(inNode, "u", new XmlChildMatchDelegate((inN) => initializeUnit(inN, unit_upgrades)));
		}
		
		private void initializeUnit(XmlNode inNode, Dictionary<Unit, int> inUnitUpgrades)
		{
			UnitInfo unit = new UnitInfo(inNode, inUnitUpgrades, army);
			units.Add(unit);
		}
		
		#region Public Members
		/// <summary>
		/// Sums the rank of each level, treating levels past the cached ranks as Rank.None, and
		/// divides by the level count. Mathf.RoundToInt rounds .5 to even, so an average of 2.5
		/// becomes 2.
		/// </summary>
		public Rank GetAverageRank()
		{
			Rank[] levelRanks = Cache.Instance.GetLevelRanks(army);
			int rankSum = 0;
			int n = this.levels.Count;
			
			for(int i=0; i<n; i++)
			{
				rankSum += (int)(i<levelRanks.Length?levelRanks[i]:Rank.None);
			}
			
			float average = (float)rankSum/(float)n;
			return (Rank)Mathf.RoundToInt(average);
		}
		
		public Army Army
		{
			get{return army;}
		}
		
		public Sounds.Sounds.Sound Sound
		{
			get{return sound;}
		}
		
		public string Name
		{
			get{return name;}
		}
		
		/// <summary>
		/// Each call builds a new array, but the Level objects in it are shared.
		/// </summary>
		public Level[] Levels
		{
			get{ return levels.ToArray(); }
		}
		
		public UnitInfo[] Units
		{
			get{ return units.ToArray(); }
		}
		
		public string IconSrc
		{
			get{return icon;}
		}
		
		public Dictionary<string, int> FirstBack
		{
			get{return first_back;}
		}
		
		public string SecondBackSrc
		{
			get{return second_backsrc;}
		}
		
		public Vector3 SecondBackOffset
		{
			get{return second_back_offset;}
		}
		
		public string ThirdBackSrc
		{
			get{return third_backsrc;}
		}
		
		public Vector3 ThirdBackOffset
		{
			get{return third_back_offset;}
		}
		
		public string SkyBackSrc
		{
			get{return sky_backsrc;}
		}
		
		public Vector3 SkyBackOffset
		{
			get{return sky_back_offset;}
		}
		
		public string SkyFXBackSrc
		{
			get{return skyfx_backsrc;}
		}

		public SkillInfo[] Skills
		{
			get{ return skills.ToArray(); }
		}

		/// <summary>
		/// Checks level indices 0 through levelRanks.Length inclusive. With 2 cached ranks, levels
		/// 0, 1 and 2 are searched, so the skills of the first unranked level also count.
		/// </summary>
		public bool IsSkillAvailable(Skill inSkill)
		{
			Rank[] levelRanks = Cache.Instance.GetLevelRanks(this.Army);

			for(int i=0; i<=levelRanks.Length && i<this.levels.Count; i++)
				foreach(var skill in this.levels[i].Skills)
					if(skill == inSkill)
						return true;

			return false;
		}
		
		public Vector3 SkyFXBackOffset
		{
			get{return skyfx_back_offset;}
		}
		
		/// <summary>
		/// Compares against the Id of the last level after sorting, and throws
		/// ArgumentOutOfRangeException when levels is empty.
		/// </summary>
		public bool IsLastLevel(int inLevel)
		{
			return inLevel == levels[levels.Count-1].Id;
		}

		/// <summary>
		/// Returns null both for the last level and for a level not found in the list.
		/// </summary>
		public Level GetNextLevel(Level inLevel)
		{
			int ind = levelIndexOf(inLevel);
			
			if(ind < 0 || ind >= levels.Count-1)
			{
				return null;
			}
			
			return levels[ind+1];
		}

		/// <summary>
		/// Matches by Id and throws a plain Exception when no level matches, so callers that might
		/// miss should catch it or check first.
		/// </summary>
		public Level GetLevel(int inLevel)
		{
			foreach(Level level in levels)
			{
				if(level.Id == inLevel)
				{
					return level;
				}
			}
			
			throw new Exception("No level "+inLevel+" for army: "+this.army);
		}

		public UnitInfo GetUnit(Unit inUnit)
		{
			foreach(UnitInfo unit in units)
			{
				if(unit.Unit == inUnit)
				{
					return unit;
				}
			}
			
			throw new Exception("No unit "+inUnit+" for army: "+this.army);
		}
		
		/// <summary>
		/// The match uses Level.Equals, so it depends on how Level defines equality.
		/// </summary>
		private int levelIndexOf(Level inLevel)
		{
			for(int i=0; i<this.levels.Count; i++)
			{
				if(inLevel.Equals(this.levels[i]))
				{
					return i;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// A null or unknown level returns false, since levelIndexOf gives -1 and -1 is not in
		/// ADS_LEVELS.
		/// </summary>
		public bool IsAdsLevel(Level inCurrentLevel)
		{
			if(inCurrentLevel!=null)
			{
				int levelIndex = levelIndexOf(inCurrentLevel);
				foreach(int adsLevelIndex in ADS_LEVELS)
				{
					if(adsLevelIndex == levelIndex)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion Public Members
	}
}
