/*
 * Fire stream bullet that lives for 3 of the lifetime units and moves at speed 0.1 along the aim
 * direction.
 */
using Bravelio.Entities.Bullets;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	internal class FireStreamBulletType : BulletType
	{
		public override int Lifetime
		{
			get
			{
				return 3;
			}
		}

		public FireStreamBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			return inDirection.normalized / 10f;
		}
	}
}
