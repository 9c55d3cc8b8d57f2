/*
 * Describes a unit's muzzle sprite read from XML: the src and glow attributes, an offset from the
 * transform child and an angle range from the angle child. Fields keep their defaults when the
 * matching data is absent. Equality and hashing use src only, and Clone copies every field.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

using Bravelio.Utils;

namespace Bravelio.Entities.Units
{
	public class UnitMuzzleInfo : ICloneable
	{
		private string src;
		private string glow;
		/// <summary>
		/// A 2D offset, not a Unity Transform component.
		/// </summary>
		private Vector2 transform;
		private int min_angle;
		private int max_angle;

		public UnitMuzzleInfo(){}
		public UnitMuzzleInfo( XmlNode inNode )
		{
			XmlAttribute attribute = inNode.Attributes["src"];
				if( attribute != null ) src = attribute.Value;

			attribute = inNode.Attributes["glow"];
				if( attribute != null ) glow = attribute.Value;

			XmlParser.ParseXmlNode( inNode, new[]{ "transform", "angle" },
											new XmlChildMatchDelegate[]{   initializeTransform,
													 initializeAngle } );
		}

		#region Overrides

		/// <summary>
		/// Muzzles with the same src are equal whatever their angles or offset.
		/// </summary>
		public override bool Equals(object obj)
		{
			UnitMuzzleInfo info = obj as UnitMuzzleInfo;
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
			return new UnitMuzzleInfo()
			{
				src		= this.src,
				glow 	= this.glow,
				transform = this.transform,
				min_angle = this.min_angle,
				max_angle = this.max_angle
			};
		}

		#endregion

		public string Src				{ get{ return src; } }
		public string Glow				{ get{ return glow; } }
		public Vector2 Transform 		{ get{ return transform; } }

		public int MinAngle 			{ get{ return min_angle; } }
		public int MaxAngle 			{ get{ return max_angle; } }

		private void initializeTransform( XmlNode inNode )
		{
			XmlAttribute attribute = inNode.Attributes["x"];
			// Both coordinates use the invariant culture, so a decimal point parses the same on
			// any locale.
			if( attribute != null )
			{
				transform = new Vector2( float.Parse( attribute.Value, CultureInfo.InvariantCulture ), float.Parse( inNode.Attributes["y"].Value, CultureInfo.InvariantCulture ) );
			}
		}

		private void initializeAngle( XmlNode inNode )
		{
			XmlAttribute min = inNode.Attributes["min"];
			XmlAttribute max = inNode.Attributes["max"];

			// Min and max are set only together; if either is missing, both stay 0.
			if( min != null && max != null )
			{
				min_angle = int.Parse( min.Value );
				max_angle = int.Parse( max.Value );
			}
		}
	}
}
