/*
 * Describes a unit's body sprite built from an XML node: the src and glow attributes, one frame
 * range per animation state and an optional muzzle point. The constructor hands the m, p, a, d and
 * mp children to their initializers. Each state initializer parses a frame range and then
 * recomputes the total frame count. Equality and hashing rest on src alone.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

using Bravelio.Enums;
using Bravelio.Utils;
using Bravelio.Entities.Sounds;

namespace Bravelio.Entities.Units
{
	public class UnitBodyInfo : ICloneable
	{
		private UnitAnimationInfo move_animation;
		private UnitAnimationInfo prepare_animation;
		private UnitAnimationInfo attack_animation;
		private UnitAnimationInfo death_animation;

		private int total_frames;

		private string src;
		private string glow;
		/// <summary>
		/// Stays zero unless an mp child has both x and y.
		/// </summary>
		private Vector2 muzzle_point;

		public UnitBodyInfo(){}
		public UnitBodyInfo( XmlNode inNode )
		{
			XmlAttribute attribute = inNode.Attributes["src"];
				if( attribute != null ) src = attribute.Value;
			attribute = inNode.Attributes["glow"];
				if( attribute != null ) glow = attribute.Value;

			// Tag names and handlers are listed in matching order, so a new child type needs an
			// entry at the same position in both arrays.
			XmlParser.ParseXmlNode( inNode, new[]{ "m", "p", "a", "d", "mp" }, new XmlChildMatchDelegate[]
				{
					initializeMovement,
					initializePrepare,
					initializeAttacking,
					initializeDeath,
					initializeMuzzlePoint
				} );
		
		}
	
		#region Overridets

		/// <summary>
		/// Bodies with the same src are equal whatever their animations; two null srcs also compare
		/// equal and hash to 0.
		/// </summary>
		public override bool Equals(object obj)
		{
			UnitBodyInfo info = obj as UnitBodyInfo;
			return info != null && src == info.src;
		}

		public override int GetHashCode()
		{
			return src != null ? src.GetHashCode() : 0;
		}
		
		#endregion
		
		#region [IClonenable member]

		public object Clone()
		{
			// Uses the empty constructor, so no XML is parsed; the animation structs are copied
			// through their own Clone.
			UnitBodyInfo clonned =  new UnitBodyInfo();
			clonned.total_frames = total_frames;
			clonned.src = src;
			clonned.glow = glow;
			clonned.muzzle_point = muzzle_point;
			clonned.move_animation = ( UnitAnimationInfo )this.move_animation.Clone();
			clonned.prepare_animation = ( UnitAnimationInfo )prepare_animation.Clone();
			clonned.attack_animation = ( UnitAnimationInfo )attack_animation.Clone();
			clonned.death_animation = ( UnitAnimationInfo )death_animation.Clone();
			
			return clonned;
		}

		#endregion

		public string Src						{ get{ return src; } }
		public string Glow						{ get{ return glow; } }

		public UnitAnimationInfo Move			{ get{ return move_animation; } }
		public UnitAnimationInfo Prepare		{ get{ return prepare_animation; } }
		public UnitAnimationInfo Attack			{ get{ return attack_animation; } }
		public UnitAnimationInfo Death			{ get{ return death_animation; } }

		public int TotalFrames					{ get{ return total_frames; } }
		public Vector2 MuzzlePoint				{ get{ return muzzle_point; } }

		/// <summary>
		/// Shared by the four state handlers: it stores the parsed range in the given field and
		/// then refreshes total_frames, since each child can extend the frame count.
		/// </summary>
		private void initializeState( XmlNode inNode, Animations inState, out UnitAnimationInfo animation )
		{
			animation = getAnimationInfo( inNode, inState );
			updateTotalFrames();
		}


		private void initializeMovement( XmlNode inNode )
		{
			initializeState( inNode, Animations.Move, out move_animation );
		}

		private void initializePrepare( XmlNode inNode )
		{
			initializeState( inNode, Animations.Prepare, out prepare_animation );
		}
		
		private void initializeAttacking( XmlNode inNode )
		{
			initializeState( inNode, Animations.Attack, out attack_animation );
		}

		private void initializeDeath( XmlNode inNode )
		{
			initializeState( inNode, Animations.Death, out death_animation );
		}

		private void initializeMuzzlePoint( XmlNode inNode )
		{
			XmlAttribute x = inNode.Attributes["x"], y = inNode.Attributes["y"];

			if( x != null && y != null )
			{
				// Invariant culture makes a decimal point parse the same on any locale.
				muzzle_point =	new Vector2( float.Parse( x.Value, CultureInfo.InvariantCulture ),
											 float.Parse( y.Value, CultureInfo.InvariantCulture ));
			}
		}

		private UnitAnimationInfo getAnimationInfo( XmlNode inNode, Animations inState )
		{
			XmlAttribute start = inNode.Attributes["start"];
			XmlAttribute end = inNode.Attributes["end"];

			// Both start and end are required; otherwise the state gets UnitAnimationInfo.Null and
			// is not visible. A missing snd becomes -1, which is Sound.None.
			if ( start != null && end != null )
			{
				XmlAttribute attribute = inNode.Attributes["snd"];
				return new UnitAnimationInfo( inState,
                                              int.Parse( start.Value ),
                                              int.Parse( end.Value ),
                                              (Bravelio.Entities.Sounds.Sounds.Sound)( attribute != null ? int.Parse( attribute.Value ): -1 ));
			}
			
			return UnitAnimationInfo.Null;
		}

		/// <summary>
		/// Takes the largest end frame of move, attack and death, then adds one to turn the last
		/// index into a count: ends 7, 15 and 23 give 24. The prepare range is left out, and a
		/// state not yet parsed still holds its default end of 0.
		/// </summary>
		private void updateTotalFrames()
		{
			total_frames = move_animation.End;
			if( attack_animation.End > total_frames )
				total_frames = attack_animation.End;
			if( death_animation.End > total_frames )
				total_frames = death_animation.End;
			
			total_frames++;
		}
	}
}
