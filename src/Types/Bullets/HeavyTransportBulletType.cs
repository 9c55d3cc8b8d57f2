/*
 * Tank shell that keeps the default straight flight and explodes on hit.
 */
using Bravelio.Entities.Bullets;

namespace Bravelio.Types.Bullets
{
	internal class HeavyTransportBulletType : BulletType
	{
		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public HeavyTransportBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}
	}
}
