/*
 * Mine that sits still, explodes on hit and harms every unit except Base.
 */
using Bravelio.Entities.Bullets;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Types.Bullets
{
	internal class MineBulletType : BulletType
	{
		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public MineBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override Vector3 GetBulletVelocity(Vector3 inDirection, Vector3 inRelativeEnemyVelocity)
		{
			return Vector3.zero;
		}

		public override bool IsHarming(Unit inUnit)
		{
			return inUnit != Unit.Base;
		}
	}
}
