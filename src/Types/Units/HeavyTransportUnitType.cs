/*
 * Heavy transport unit with priority 4 that explodes on death. Only a Hadgehog blocker stops it.
 */
using Bravelio.Enums;

namespace Bravelio.Types.Units
{
	internal class HeavyTransportUnitType : UnitType
	{
		public override int Priority
		{
			get
			{
				return 4;
			}
		}

		public override bool IsExplodeAfterDeath
		{
			get
			{
				return true;
			}
		}

		public HeavyTransportUnitType()
		{
		}

		public override bool IsBlockedWith(Blocker inBlocker)
		{
			return inBlocker == Blocker.Hadgehog;
		}
	}
}
