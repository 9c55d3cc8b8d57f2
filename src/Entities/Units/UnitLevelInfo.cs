/*
 * Holds one upgrade level's unit stats parsed from XML attributes. Most stats are kept twice: the
 * orig_ copy keeps the parsed value, and the working copy can be changed through setters and
 * restored by Reset. Equality compares every field, hashing uses only the level id, and Clone
 * copies every field through the private constructor.
 */
using System.Xml;
using System;
using System.Globalization;

namespace Bravelio.Entities.Units
{
	public class UnitLevelInfo : IDisposable, ICloneable
	{	
		private int upgrade_level;
		/// <summary>
		/// orig_ fields are written only by the constructor and Clone, which gives Reset a fixed
		/// baseline.
		/// </summary>
		private int orig_velocity;
		private float orig_create_time;
		private float orig_aiming_time;
		private float orig_reload_time;
		private int orig_health;
		private int orig_attack_distance;
		private int orig_attack_power;
		private int orig_damage_area;
		private int velocity;
		private float create_time;
		private float aiming_time;
		private float reload_time;
		private int upgrade_price;
		private int health;
		private int attack_distance;
		private int attack_power;
		private int damage_area;
		private bool one_shot;
		/// <summary>
		/// Stays int.MaxValue when no vis attribute is given.
		/// </summary>
		private int visibilityDistance = int.MaxValue;

		/// <summary>
		/// Used only by Clone, which fills every field itself.
		/// </summary>
		private UnitLevelInfo(){}
		public UnitLevelInfo( XmlNode inNode )
		{
			XmlAttribute attribute = inNode.Attributes["id"];
			
			if( attribute != null )
			{
				upgrade_level = int.Parse( attribute.Value );
			}
			
			attribute = inNode.Attributes["v"];
			if( attribute != null )
			{
				// Each stat is parsed once into both its baseline and its working copy; a missing
				// attribute leaves both at 0.
				orig_velocity = velocity = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["ct"];
			if( attribute != null )
			{
				// Times use the invariant culture, so 0.5 reads as one half on any locale; the
				// integer attributes are parsed with the current culture.
				orig_create_time = create_time = float.Parse( attribute.Value, CultureInfo.InvariantCulture );
			}

			attribute = inNode.Attributes["at"];
			if( attribute != null )
			{
				orig_aiming_time = aiming_time = float.Parse( attribute.Value, CultureInfo.InvariantCulture );
			}

			attribute = inNode.Attributes["rt"];
			if( attribute != null )
			{
				orig_reload_time = reload_time = float.Parse( attribute.Value, CultureInfo.InvariantCulture );
			}

			attribute = inNode.Attributes["up"];
			if( attribute != null )
			{
				// upgrade_price has no baseline copy, and Reset leaves it alone.
				upgrade_price = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["h"];
			if( attribute != null )
			{
				orig_health = health = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["ad"];
			if( attribute != null )
			{
				orig_attack_distance = attack_distance = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["ap"];
			if( attribute != null )
			{
				orig_attack_power = attack_power = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["da"];
			if( attribute != null )
			{
				orig_damage_area = damage_area = int.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["oneshot"];
			if( attribute != null )
			{
				// bool.Parse accepts true or false in any letter case; other text throws
				// FormatException.
				one_shot = bool.Parse( attribute.Value );
			}

			attribute = inNode.Attributes["vis"];
			if( attribute != null )
			{	
				visibilityDistance = int.Parse( attribute.Value );
			}
		}

		/// <summary>
		/// Restores the eight stats that have baselines. upgrade_price, one_shot and
		/// visibilityDistance keep their current values, including any set through OneShot or
		/// VisibilityDistance.
		/// </summary>
		public void Reset()
		{
			velocity 			= orig_velocity;
			create_time 		= orig_create_time;
			aiming_time 		= orig_aiming_time;
			reload_time			= orig_reload_time;
			health 				= orig_health;
			attack_distance 	= orig_attack_distance;
			attack_power 		= orig_attack_power;
			damage_area 		= orig_damage_area;
		}

		/// <summary>
		/// Equal objects share upgrade_level, so hashing on it alone stays consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return upgrade_level.GetHashCode();
		}

		/// <summary>
		/// Baseline and working values are both compared, so a level whose velocity was changed no
		/// longer equals a fresh copy parsed from the same node.
		/// </summary>
		public override bool Equals(object obj)
		{
			UnitLevelInfo info = obj as UnitLevelInfo;
			return info != null && info.upgrade_level == upgrade_level
				&& info.orig_velocity == orig_velocity
				&& info.orig_create_time == orig_create_time
				&& info.orig_aiming_time == orig_aiming_time
				&& info.orig_reload_time == orig_reload_time
				&& info.orig_health == orig_health
				&& info.orig_attack_distance == orig_attack_distance
				&& info.orig_attack_power == orig_attack_power
				&& info.orig_damage_area == orig_damage_area
				&& info.velocity == velocity
				&& info.create_time == create_time
				&& info.aiming_time == aiming_time
				&& info.reload_time == reload_time
				&& info.upgrade_price == upgrade_price
				&& info.health == health
				&& info.attack_distance == attack_distance
				&& info.attack_power == attack_power
				&& info.damage_area == damage_area
				&& info.one_shot == one_shot
				&& info.visibilityDistance == visibilityDistance;
		}

		#region ICloneable Members
		
		public object Clone()
		{
            return new UnitLevelInfo()
            {
                upgrade_level           = this.upgrade_level,
                orig_velocity			= this.orig_velocity,
                orig_create_time        = this.orig_create_time,
                orig_aiming_time        = this.orig_aiming_time,
                orig_reload_time        = this.orig_reload_time,
                orig_health             = this.orig_health,
                orig_attack_distance    = this.orig_attack_distance,
                orig_attack_power       = this.orig_attack_power,
                orig_damage_area        = this.orig_damage_area,
                velocity                = this.velocity,
                create_time             = this.create_time,
                aiming_time             = this.aiming_time,                
                reload_time 			= this.reload_time,
                upgrade_price           = this.upgrade_price,
                health                  = this.health,
                attack_distance         = this.attack_distance,
                attack_power            = this.attack_power,
                damage_area             = this.damage_area,
                one_shot                = this.one_shot,
                visibilityDistance      = this.visibilityDistance
            };
		}

		#endregion

		#region IDisposable Members
		
		public void Dispose(){}
		
		#endregion

		public int UpgradeLevel				{ get{ return upgrade_level; } }
		public float CreateTime 			{ get{ return create_time; } }
		public float AimingTime 			{ get{ return aiming_time; } }
		/// <summary>
		/// Velocity, AttackPower and AttackDistance change only the working value; Reset brings
		/// them back.
		/// </summary>
		public int Velocity 				{ get{ return velocity; } set{ velocity = value; } }
		public int AttackPower 				{ get{ return attack_power; } set{ attack_power = value; } }
		public int Health					{ get{ return health; } }
		public int AttackDistance 			{ get{ return attack_distance; } set{ attack_distance = value; } }
		public int DamageArea				{ get{ return damage_area; } }
		public int UpgradePrice				{ get{ return upgrade_price; } }
		public float ReloadTime 			{ get{ return reload_time; } }
		public bool OneShot 				{ get{ return one_shot; } set{ one_shot = value; } }
		public int VisibilityDistance 		{ get{ return visibilityDistance; } set{ visibilityDistance = value; } }
   	}
}
