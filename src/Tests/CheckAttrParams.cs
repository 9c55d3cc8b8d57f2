/*
 * Holds one attribute check: an attribute name, its expected Type, and whether the attribute is
 * required.
 */
using System;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class CheckAttrParams : IDisposable
	{
		private String attribute;

		private Type type;
	
		private bool isMandatory;

		// Constructor //
		
		public CheckAttrParams (String inAttr, Type inType)
		{
			// The two-argument form marks the attribute as mandatory.
			initialize(inAttr, inType, true);
		}

		public CheckAttrParams(String inAttr, Type inType, bool inMandatory)
		{
			initialize(inAttr, inType, inMandatory);
		}

		private void initialize(String inAttr, Type inType, bool inMandatory)
		{
			attribute = inAttr;
			type = inType;
			isMandatory = inMandatory;
		}

		// Properties //

		public String Attr {
			get {
				return attribute;
			}
		}

		public Type Type {
			get {
				return type;
			}
		}

		public bool IsMandatory {
			get {
				return isMandatory;
			}
		}

		// Public //

		public void Dispose()
		{
			type = null;
		}
	}
}
