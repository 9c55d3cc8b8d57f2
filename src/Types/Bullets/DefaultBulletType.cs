/*
 * Keeps every BulletType default; Create returns it for null or unlisted bullets.
 */
using Bravelio.Entities.Bullets;

namespace Bravelio.Types.Bullets
{
	internal class DefaultBulletType : BulletType
	{
		public DefaultBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}
	}
}
