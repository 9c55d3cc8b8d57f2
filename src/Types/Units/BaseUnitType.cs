/*
 * Base unit that never moves and explodes on death. It attacks beyond the screen and is never
 * blocked. It is placed on the lowest of three ground hits under its width.
 */
using Bravelio.Collections;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Types.Units
{
	internal class BaseUnitType : UnitType
	{
		public override bool IsExplodeAfterDeath
		{
			get
			{
				return true;
			}
		}

		public override bool AttackBeyondScreen
		{
			get
			{
				return true;
			}
		}

		public BaseUnitType()
		{
		}

		public override bool IsBlockedWith(Blocker inBlocker)
		{
			return false;
		}

		public override RigidbodyConstraints GetRigidbodyConstraints(bool inAttackOrBlock)
		{
			return RigidbodyConstraints.FreezeAll;
		}

		public override Vector3 GetInitialPosition(Ray inRay, float inWidth, float inColliderCenterPosition)
		{
			bool isOnFront = true;
			float lowestY = float.MaxValue;
			// Three rays start at offsets of −0.5, 0 and +0.5 times the width; a width of 4 gives
			// −2, 0 and 2. Each ray casts down up to 150 against FrontCollider. If any ray misses,
			// the unplaced origin is returned.
			for (float rayIndex = 0f; rayIndex < 3f; rayIndex += 1f)
			{
				Ray ray = new Ray(inRay.origin + new Vector3(inWidth * (rayIndex / 2f - 0.5f), 0f, 0f), Vector3.down);
				RaycastHit hitInfo;
				isOnFront &= GameObjectCollection.FrontCollider.Raycast(ray, out hitInfo, 150f);
				if (!isOnFront)
				{
					return inRay.origin;
				}
				if (!(hitInfo.point.y >= lowestY))
				{
					lowestY = hitInfo.point.y;
				}
			}
			// Using the lowest hit plus the collider's center height rests the collider on the
			// lowest ground under it.
			return new Vector3(inRay.origin.x, lowestY + inColliderCenterPosition, inRay.origin.z);
		}

		public override Quaternion GetInitialRotation(Ray inRay)
		{
			return Quaternion.Euler(Vector3.up);
		}
	}
}
