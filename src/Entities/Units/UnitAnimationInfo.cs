/*
 * Immutable description of one unit animation: its kind, its first and last frame and the sound
 * that goes with it. Null marks an absent animation with frames -1, which IsVisible reports as
 * false.
 */
using System;
using Bravelio.Enums;
using Bravelio.Entities.Sounds;

namespace Bravelio.Entities.Units
{
	public struct UnitAnimationInfo : ICloneable
	{
		private Animations animation;
		private int start;
		private int end;
		private Bravelio.Entities.Sounds.Sounds.Sound sound;
		
		public UnitAnimationInfo( Animations inAnimation, int inStart, int inEnd, Bravelio.Entities.Sounds.Sounds.Sound inSound )
		{
			animation = inAnimation;
			start = inStart;
			end = inEnd;
			sound = inSound;
		}

		public static UnitAnimationInfo Null
		{
			get{ return new UnitAnimationInfo( Animations.None, -1, -1, Bravelio.Entities.Sounds.Sounds.Sound.None ); }
		}
		#region ICloneable Members

		public object Clone()
		{
			return new UnitAnimationInfo()
			{
				animation	= this.animation, 
				start		= this.start, 
				end			= this.end, 
				sound		= this.sound
			};
		}

		#endregion

		/// <summary>
		/// Only the animation kind is compared, so two infos with different frames or sounds are
		/// equal when their kinds match; GetHashCode follows the same rule.
		/// </summary>
		public override bool Equals(object obj)
		{
			return animation == ( ( UnitAnimationInfo )obj ).animation;
		}

		public override int GetHashCode()
		{
			return animation.GetHashCode();
		}

		public bool IsVisible 	{ get{ return start != -1 && end != -1; } }
		public Animations Animation	{ get{ return animation; } }
		public int Start		{ get{ return start; } }
		public int End			{ get{ return end; } }
		/// <summary>
		/// Counts both ends: start 8 and end 15 give 8 frames.
		/// </summary>
		public int FramesAmount { get{ return end - start + 1; } }
		public Bravelio.Entities.Sounds.Sounds.Sound Sound		{ get{ return sound; } }
	};
}
