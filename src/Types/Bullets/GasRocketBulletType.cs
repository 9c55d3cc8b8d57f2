/*
 * Gas rocket that falls under gravity, leaves a cloud after hitting and harms no unit itself. Its
 * length scale is 10.
 */
using Bravelio.Entities.Bullets;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	internal class GasRocketBulletType : BulletType
	{
		public override float LengthScale
		{
			get
			{
				return 10f;
			}
		}

		public override bool IsCloudAfterHit
		{
			get
			{
				return true;
			}
		}

		public override bool UseBulletGravity
		{
			get
			{
				return true;
			}
		}

		public GasRocketBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			float distanceX = Mathf.Abs(inDirection.x);
			// The denominator is the time t to fall |y| from rest, so the horizontal speed covers
			// |x| in exactly that time. With g 9.81, x 20 and y −4.905, t is 1 and speed is 20.
			float horizontalSpeed = distanceX / Mathf.Sqrt(2f * Mathf.Abs(inDirection.y) / Physics.gravity.magnitude);
			float directionSign = ((!(inDirection.x > 0f)) ? (-1) : 1);
			// The shell starts with no vertical speed. The z part works out to z/t, so depth is
			// covered in the same time as x.
			return new Vector3(directionSign, 0f, inDirection.z / distanceX) * horizontalSpeed;
		}

		public override bool IsHarming(Unit inUnit)
		{
			return false;
		}
	}
}
