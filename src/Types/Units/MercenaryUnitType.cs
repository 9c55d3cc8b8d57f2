/*
 * Mercenary unit with priority 1 that shows its muzzle only while attacking and is blocked only by
 * Barbwire. It keeps the base rigidbody constraints and also freezes rotation about z. Its initial
 * rotation does not depend on the ray.
 */
using UnityEngine;
using Bravelio.Enums;

namespace Bravelio.Types.Units
{
	internal class MercenaryUnitType : UnitType
	{
		public override int Priority
		{
			get
			{
				return 1;
			}
		}

		public MercenaryUnitType()
		{
		}

		public override bool IsMuzzleVisible(bool inAttacking)
		{
			return inAttacking;
		}

		public override bool IsBlockedWith(Blocker inBlocker)
		{
			return inBlocker == Blocker.Barbwire;
		}

		public override RigidbodyConstraints GetRigidbodyConstraints(bool inAttackOrBlock)
		{
			return base.GetRigidbodyConstraints(inAttackOrBlock) | RigidbodyConstraints.FreezeRotationZ;
		}

		public override Quaternion GetInitialRotation(Ray inRay)
		{
			return Quaternion.Euler(Vector3.up);
		}
	}
}
