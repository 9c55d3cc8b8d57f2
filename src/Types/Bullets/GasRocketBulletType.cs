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
			float num = Mathf.Abs(inDirection.x);
			float num2 = num / Mathf.Sqrt(2f * Mathf.Abs(inDirection.y) / Physics.gravity.magnitude);
			float num3 = ((!(inDirection.x > 0f)) ? (-1) : 1);
			return new Vector3(num3, 0f, inDirection.z / num) * num2;
		}

		public override bool IsHarming(Unit inUnit)
		{
			return false;
		}
	}
}
