/*
 * Holds one unit type's data for an army: names and asset paths, price and reward, bullet kind,
 * body and muzzle graphics, and per-level stats keyed by upgrade level. The constructor reads the
 * node's attributes and its body, muzzle and upgrades children, then works out the next upgrade
 * level. The current level selects the cached stats, the upgrade price, the progress and a bullet
 * set up with that level's attack values.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

using Bravelio.Enums;
using Bravelio.Utils;
using Bravelio.Entities.Bullets;

namespace Bravelio.Entities.Units
{
	public class UnitInfo : IDisposable, IIntroducable, ICloneable
    {
		private Army army;
		private Bravelio.Enums.Unit unit;
		private string name;
		private string icon_src;
		private string intro_src;
		private string upgrade_src;
		private Bullet bullet;
		private bool isEnemy;

		private int price;
		private int reward;

		private int upgrade_level;
		/// <summary>
		/// The smallest level in unitLevels above the current one, or the current level when none
		/// is higher; IsTopLevel checks for the latter.
		/// </summary>
		private int next_upgrade_level = -1;

		private UnitLevelInfo level_info;

		private UnitBodyInfo body;
		private UnitMuzzleInfo muzzle;

		private Dictionary<int, UnitLevelInfo> unitLevels;
	
		public UnitInfo(){}
		public UnitInfo( XmlNode inNode, Dictionary<Bravelio.Enums.Unit,int> inUnitUpgrades, Army inArmy )
        {
			XmlAttribute attribute = inNode.Attributes["id"];
			if( attribute != null )
			{
				// Unit is read first because the upgradeLevel setter below clamps by unit type.
				unit = (Bravelio.Enums.Unit)( int.Parse( attribute.Value ));
			}

			if( inUnitUpgrades.ContainsKey( unit ) )
			{
				upgradeLevel = inUnitUpgrades[ unit ];
			}
			else
			{
				// A unit with no saved upgrade gets -1, which the setter raises to 0 for Base,
				// Soldier and Unique.
				upgradeLevel = -1;
			}

			attribute = inNode.Attributes["name"];
			if( attribute != null )
			{
				name = attribute.Value;
			}
			
			attribute = inNode.Attributes["icon"];
			if( attribute != null )
			{
				icon_src = attribute.Value;
			}

			attribute = inNode.Attributes["intro"];
			if( attribute != null )
			{
				intro_src = attribute.Value;
			}
			
			attribute = inNode.Attributes["upg"];
			if( attribute != null )
			{
				upgrade_src = attribute.Value;

            }

			attribute = inNode.Attributes["p"];
			if( attribute != null )
			{
				this.price = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["r"];
			if( attribute != null )
			{
				this.reward = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["bullet_id"];
			if( attribute != null )
			{
				this.bullet = ( Bullet )( int.Parse( attribute.Value ));
			}


			this.army = inArmy;
			this.unitLevels = new Dictionary<int, UnitLevelInfo>();

            XmlParser.ParseXmlNode(inNode, new[] { "body", "muzzle", "upgrades" }, new XmlChildMatchDelegate[] {
					initializeBody,
					initializeMuzzle,
					onUpgradesParsed
				} );

			// Runs after the upgrades child is parsed, since it scans unitLevels.
			updateNextLevel();
		}

		#region [ICloneable member]
		
		public object Clone()
		{
			UnitInfo clonned = new UnitInfo();
			clonned.army = this.army;
			clonned.unit = this.unit;
			clonned.name = this.name;
			clonned.icon_src = this.icon_src;
			clonned.intro_src = this.intro_src;
			clonned.upgrade_src = this.upgrade_src;
			clonned.bullet = this.bullet;
			clonned.isEnemy = this.isEnemy;
			clonned.price = this.price;
			clonned.reward = this.reward;
			// This goes through the private setter, which clears level_info, so level_info is
			// copied only afterwards.
			clonned.upgradeLevel = this.upgradeLevel;
			clonned.next_upgrade_level = this.next_upgrade_level;
			clonned.body = ( UnitBodyInfo )this.body.Clone();
			clonned.muzzle = ( UnitMuzzleInfo )this.muzzle.Clone();
			clonned.level_info = this.level_info != null ? ( UnitLevelInfo )this.level_info.Clone() : null;

			clonned.unitLevels = new Dictionary<int, UnitLevelInfo>();
			foreach( KeyValuePair< int, UnitLevelInfo > pair in unitLevels )
			{
				clonned.unitLevels.Add( pair.Key, ( UnitLevelInfo )pair.Value.Clone() );
			}
			return clonned;
		}
		#endregion
		
		public bool IsEnemy
		{
			get{ return isEnemy; }
			set{ isEnemy = value; }
		}

		public void Dispose()
		{
			unitLevels = null;
			body = null;
			muzzle = null;
		}

		/// <summary>
		/// Keeps the smallest level greater than the current one. With levels 0, 1 and 3 at level
		/// 1, next becomes 3; at level 3 nothing is higher, so next stays 3. The second test lets
		/// the first higher level replace the starting value.
		/// </summary>
		private void updateNextLevel()
		{
			next_upgrade_level = upgradeLevel;
			foreach( KeyValuePair<int, UnitLevelInfo> pair in unitLevels )
			{
				if( upgradeLevel < pair.Value.UpgradeLevel )
				{
					if( pair.Value.UpgradeLevel < next_upgrade_level || upgradeLevel == next_upgrade_level )
					{
						next_upgrade_level = pair.Value.UpgradeLevel;
					}
				}
			}
		}

		public Army Army 					{ get{ return army; } }
		public Bravelio.Enums.Unit Unit 				{ get{ return unit; } }
	    public string Name 					{ get{ return this.name; } }
		public string IconSrc 				{ get{ return icon_src; } }
		public string UpgradeSrc			{ get{ return upgrade_src; } }
		public string Intro					{ get{ return intro_src; } }
		public bool IsIntroducable			{ get{ return unit != Bravelio.Enums.Unit.Base; } }

		public int Price 					{ get{ return price; } }
		public int Reward 					{ get{ return reward; } }

		public BulletInfo Bullet	
		{
			get
			{
				if( levelInfo != null )
				{
					// Built only when the current level has stats; the bullet gets this unit's
					// side and the level's attack power, distance and damage area.
					BulletInfo bullet_info = Bullets.Bullets.GetBullet( bullet );
					bullet_info.Initialize( isEnemy, levelInfo.AttackPower, levelInfo.AttackDistance, levelInfo.DamageArea );
					return bullet_info;
				}
				
				return null;
			}
		}
		
		/// <summary>
		/// The price stored on the next level's entry, or -1 when that level has no entry.
		/// </summary>
		public int UpgradePrice				{ get{ return unitLevels.ContainsKey( this.next_upgrade_level ) ? unitLevels[ next_upgrade_level ].UpgradePrice : -1; } }
		public UnitLevelInfo LevelInfo 		{ get{ return levelInfo; } }

		private UnitLevelInfo levelInfo
		{
			get
			{
				// Looked up once and cached. The upgradeLevel setter clears the cache, so a level
				// change is picked up on the next read.
				level_info = level_info ?? ( unitLevels.ContainsKey( upgradeLevel ) ? unitLevels[ upgradeLevel ] : null );
				return level_info;
			}
		}

    	private int upgradeLevel
    	{
    		get{ return upgrade_level; }
    		set
    		{
    			// Base, Soldier and Unique never keep a negative level, so -1 becomes 0. Other
    			// units keep negative values, which match no entry unless the XML defines one.
    			upgrade_level = (( unit == Bravelio.Enums.Unit.Base ||
    						 	   unit == Bravelio.Enums.Unit.Soldier ||
    						 	   unit == Bravelio.Enums.Unit.Unique ) && value < 0) ? 0 : value;

    			level_info = null;
    		}
    	}
    
		/// <summary>
		/// The public setter also recomputes the next level; the private one used while parsing
		/// does not.
		/// </summary>
		public int UpgradeLevel 			{ get{ return upgradeLevel; } set{ upgradeLevel = value; updateNextLevel(); } }

		/// <summary>
		/// The share of defined levels at or below the current one: levels 0, 1 and 3 at level 1
		/// give 2/3. With no levels this is 0/0, which is NaN in float.
		/// </summary>
		public float UpgradeProgress		{ get{ return ( float )getUpgradeLevelIndex() / ( float )unitLevels.Count; } }
		public int NextUpgradeLevel			{ get{ return next_upgrade_level; } }

		public bool IsTopLevel()
		{
			return upgradeLevel == next_upgrade_level;
		}

    	public UnitBodyInfo Body 			{ get{ return body; } }
    	public UnitMuzzleInfo Muzzle 		{ get{ return muzzle; } }

    	private void onUpgradesParsed( XmlNode inNode )
    	{
    		XmlParser.ParseXmlNode( inNode, "upgrade", initializeUnitProperties );
    	}

		private void initializeBody( XmlNode inNode )
		{
			body = new UnitBodyInfo( inNode );
		}

		private void initializeMuzzle( XmlNode inNode )
		{
			muzzle = new UnitMuzzleInfo( inNode );
		}

		private void initializeUnitProperties( XmlNode inNode )
		{
			UnitLevelInfo unitLevel = new UnitLevelInfo( inNode );
			// Keyed by the level's id; a second upgrade with the same id makes Dictionary.Add
			// throw.
			unitLevels.Add( unitLevel.UpgradeLevel, unitLevel );
		}

		private int getUpgradeLevelIndex()
		{
			int index = 0;
			foreach( var pair in unitLevels )
			{
				if( pair.Key <= upgradeLevel )
				{
					index ++;
				}
			}

			return index;
		}
    }
}
