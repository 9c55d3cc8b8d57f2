/*
 * Gives each bullet kind its flight and damage rules, behind virtual members that subclasses
 * override. Create maps a BulletInfo's Bullet value to a subclass. Defaults: straight flight at
 * BULLET_VELOCITY, no gravity, no explosion or cloud, unlimited lifetime, any angle and every unit
 * harmed.
 */
using System;
using Bravelio.Entities.Bullets;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	public class BulletType : IDisposable
	{
		protected BulletInfo bulletInfo;

		/// <summary>
		/// Subclasses read this field as their straight-line speed.
		/// </summary>
		protected int BULLET_VELOCITY = 2000;

		public virtual float LengthScale
		{
			get
			{
				return 1f;
			}
		}

		public virtual int Lifetime
		{
			get
			{
				// int.MaxValue here means effectively no lifetime limit.
				return int.MaxValue;
			}
		}

		public virtual bool UseBulletGravity
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsExplodeAfterHit
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsCloudAfterHit
		{
			get
			{
				return false;
			}
		}

		protected BulletType()
		{
		}

		protected BulletType(BulletInfo inBullet)
		{
			bulletInfo = inBullet;
		}

		/// <summary>
		/// RPG shares the Rocket behaviour. A null info, or a Bullet value with no case, gets
		/// DefaultBulletType, which still holds the null.
		/// </summary>
		public static BulletType Create(BulletInfo inBullet)
		{
			if (inBullet != null)
			{
				switch (inBullet.Bullet)
				{
				case global::Bravelio.Enums.Bullet.Rocket:
					return new RocketBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.RPG:
					return new RocketBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.WingRocket:
					return new WingRocketBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.Tank:
					return new HeavyTransportBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.SelfExploded:
					return new SelfExplodedBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.Mine:
					return new MineBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.Artillery:
					return new ArtilleryBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.GasRocket:
					return new GasRocketBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.FireStream:
					return new FireStreamBulletType(inBullet);
				case global::Bravelio.Enums.Bullet.JhikhadMobile:
					return new JhikhadMobileBulletType(inBullet);
				}
			}
			return new DefaultBulletType(inBullet);
		}

		public virtual Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			// For example, direction (3,4,0) normalizes to (0.6,0.8,0), giving velocity
			// (1200,1600,0). A zero direction yields a zero velocity.
			return inDirection.normalized * BULLET_VELOCITY;
		}

		public virtual bool IsAngleProperForAttack(float inAngle)
		{
			return true;
		}

		public virtual bool IsHarming(Unit inUnit)
		{
			return true;
		}

		/// <summary>
		/// Subclasses that read bulletInfo, such as the rocket, need it while in use, so calls
		/// after Dispose fail there.
		/// </summary>
		public void Dispose()
		{
			bulletInfo = null;
		}
	}
}
