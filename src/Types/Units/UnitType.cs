using Bravelio.Collections;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Types.Units
{
	/// <summary>
	/// How a kind of unit moves, stands, is blocked and dies; the plain infantry's way unless a subclass says otherwise.
	/// </summary>
	internal class UnitType
	{
		/// <summary>
		/// Set only by Create; an instance made with new keeps the enum's default.
		/// </summary>
		private Unit unit;

		/// <summary>Order in which the enemies are attacked: the lower first, the base last.</summary>
		public virtual int Priority
		{
			get
			{
				switch (unit)
				{
				case Unit.Base:
					return int.MaxValue;
				case Unit.Rocket:
					return 2;
				}
				return 0;
			}
		}

		public virtual bool IsExplodeAfterDeath
		{
			get
			{
				return false;
			}
		}

		/// <summary>Whether the unit attacks before it comes into the screen.</summary>
		public virtual bool AttackBeyondScreen
		{
			get
			{
				return false;
			}
		}

		/// <summary>Degrees the muzzle of a rocket launcher turns by in a frame while aiming.</summary>
		public virtual float AngleStep
		{
			get
			{
				return 1f;
			}
		}

		public UnitType()
		{
		}

		/// <summary>
		/// Picks the subclass for the unit. Units without a case get the plain type.
		/// </summary>
		public static UnitType Create(UnitInfo inUnit)
		{
			UnitType unitType;
			switch (inUnit.Unit)
			{
			case Unit.Base:
				unitType = new BaseUnitType();
				break;
			case Unit.Mercenary:
				unitType = new MercenaryUnitType();
				break;
			case Unit.LightTransport:
				unitType = new LightTransportUnitType();
				break;
			case Unit.HeavyTransport:
				unitType = new HeavyTransportUnitType();
				break;
			default:
				unitType = new UnitType();
				break;
			}
			// Set after construction in every branch, so subclasses also carry the unit for
			// Priority.
			unitType.unit = inUnit.Unit;
			return unitType;
		}

		public virtual bool IsMuzzleVisible(bool inAttacking)
		{
			return true;
		}

		public virtual bool IsBlockedWith(Blocker inBlocker)
		{
			return inBlocker == Blocker.Barbwire;
		}

		/// <summary>The unit keeps its depth and stands upright; it stops moving while it attacks, is blocked or dead.</summary>
		public virtual RigidbodyConstraints GetRigidbodyConstraints(bool inAttackOrBlock)
		{
			RigidbodyConstraints constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			return inAttackOrBlock ? constraints | RigidbodyConstraints.FreezePositionX : constraints;
		}

		/// <summary>The point where the unit stands on the front below the ray's origin (the origin if the front is not there).</summary>
		public virtual Vector3 GetInitialPosition(Ray inRay, float inWidth, float inColliderCenterPosition)
		{
			RaycastHit hitInfo;
			// Collider.Raycast tests only the front collider, over any distance, so other objects
			// can't block the hit.
			if (GameObjectCollection.FrontCollider.Raycast(inRay, out hitInfo, float.PositiveInfinity))
			{
				return new Vector3(inRay.origin.x, hitInfo.point.y + inColliderCenterPosition, inRay.origin.z);
			}
			return inRay.origin;
		}

		/// <summary>The unit leans along the front's surface below it.</summary>
		public virtual Quaternion GetInitialRotation(Ray inRay)
		{
			RaycastHit hitInfo;
			if (GameObjectCollection.FrontCollider.Raycast(inRay, out hitInfo, float.PositiveInfinity))
			{
				return Quaternion.FromToRotation(Vector3.up, hitInfo.normal);
			}
			return Quaternion.identity;
		}
	}
}
