/*
 * Rocket fired at the fixed angle bulletInfo.Angle, in radians, under gravity. It explodes on hit.
 * Its speed is chosen so that it lands on a target that closes in while the rocket flies.
 * IsAngleProperForAttack accepts a degree angle within 0.01 radians of the rocket's angle.
 */
using System;
using Bravelio.Entities.Bullets;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	internal class RocketBulletType : BulletType
	{
		public override bool UseBulletGravity
		{
			get
			{
				return true;
			}
		}

		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public RocketBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			float enemySpeedX = Mathf.Abs(inRelativeEnemyVelocity.x);
			float distanceX = Mathf.Abs(inDirection.x);
			float sinAngle = Mathf.Sin(bulletInfo.Angle);
			float sinDoubleAngle = Mathf.Sin(2f * bulletInfo.Angle);
			// The speed v is the positive root of sin2θ·v² + 2u·sinθ·v − g·d = 0. That is d =
			// (v·cosθ + u)·t, with flight time t = 2v·sinθ/g and u the target's |x| speed. For u
			// 0, θ 45° and d 10, v = √(9.81·10) ≈ 9.9.
			float discriminant = enemySpeedX * sinAngle * (enemySpeedX * sinAngle) + sinDoubleAngle * distanceX * Physics.gravity.magnitude;
			float speed = (0f - enemySpeedX * sinAngle + Mathf.Sqrt(discriminant)) / sinDoubleAngle;
			float directionSign = ((!(inDirection.x > 0f)) ? (-1) : 1);
			// Splits the speed into x and y by the launch angle. z is scaled by z/|x| so it is
			// reached together with x.
			return new Vector3(directionSign * Mathf.Cos(bulletInfo.Angle), Mathf.Sin(bulletInfo.Angle), inDirection.z * Mathf.Cos(bulletInfo.Angle) / distanceX) * speed;
		}

		public override bool IsAngleProperForAttack(float inAngle)
		{
			// Converts degrees to radians first; for example, 45 becomes about 0.785.
			return Math.Abs(bulletInfo.Angle - Mathf.PI * inAngle / 180f) < 0.01f;
		}
	}
}
