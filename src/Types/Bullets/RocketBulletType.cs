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
			float num = Mathf.Abs(inRelativeEnemyVelocity.x);
			float num2 = Mathf.Abs(inDirection.x);
			float num3 = Mathf.Sin(bulletInfo.Angle);
			float num4 = Mathf.Sin(2f * bulletInfo.Angle);
			float num5 = num * num3 * (num * num3) + num4 * num2 * Physics.gravity.magnitude;
			float num6 = (0f - num * num3 + Mathf.Sqrt(num5)) / num4;
			float num7 = ((!(inDirection.x > 0f)) ? (-1) : 1);
			return new Vector3(num7 * Mathf.Cos(bulletInfo.Angle), Mathf.Sin(bulletInfo.Angle), inDirection.z * Mathf.Cos(bulletInfo.Angle) / num2) * num6;
		}

		public override bool IsAngleProperForAttack(float inAngle)
		{
			return Math.Abs(bulletInfo.Angle - Mathf.PI * inAngle / 180f) < 0.01f;
		}
	}
}
