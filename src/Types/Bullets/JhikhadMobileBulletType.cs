/*
 * Explodes on hit and flies straight along the aim at BULLET_VELOCITY, the same formula the base
 * uses.
 */
using Bravelio.Entities.Bullets;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	internal class JhikhadMobileBulletType : BulletType
	{
		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public JhikhadMobileBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			return inDirection.normalized * BULLET_VELOCITY;
		}
	}
}
