/*
 * Light transport unit with priority 3 that explodes on death. It is stopped by Hadgehog and
 * Barbwire blockers.
 */
using Bravelio.Enums;

namespace Bravelio.Types.Units
{
	internal class LightTransportUnitType : UnitType
	{
		public override int Priority
		{
			get
			{
				return 3;
			}
		}

		public override bool IsExplodeAfterDeath
		{
			get
			{
				return true;
			}
		}

		public LightTransportUnitType()
		{
		}

		public override bool IsBlockedWith(Blocker inBlocker)
		{
			// Returns true for Hadgehog or Barbwire and false for every other blocker.
			if (inBlocker != Blocker.Hadgehog)
			{
				return inBlocker == Blocker.Barbwire;
			}
			return true;
		}
	}
}
