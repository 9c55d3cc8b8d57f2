/*
 * Self-exploding bullet that drops straight down at 100 and explodes on hit.
 */
using Bravelio.Entities.Bullets;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	internal class SelfExplodedBulletType : BulletType
	{
		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public SelfExplodedBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			return Vector3.down * 100f;
		}
	}
}
