/*
 * Artillery shell with length scale 10 that explodes on hit. It never harms Picker units; every
 * other unit is left to the base rule.
 */
using Bravelio.Entities.Bullets;
using Bravelio.Enums;

namespace Bravelio.Types.Bullets
{
	internal class ArtilleryBulletType : BulletType
	{
		public override float LengthScale
		{
			get
			{
				return 10f;
			}
		}

		public override bool IsExplodeAfterHit
		{
			get
			{
				return true;
			}
		}

		public ArtilleryBulletType(BulletInfo inBullet)
			: base(inBullet)
		{
		}

		public override bool IsHarming(Unit inUnit)
		{
			if (inUnit == Unit.Picker)
			{
				return false;
			}
			return base.IsHarming(inUnit);
		}
	}
}
