/*
 * Wing rocket that keeps the default straight flight and explodes on hit.
 */
using Bravelio.Entities.Bullets;

namespace Bravelio.Types.Bullets
{
	internal class WingRocketBulletType : BulletType
	{
		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public WingRocketBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}
	}
}
