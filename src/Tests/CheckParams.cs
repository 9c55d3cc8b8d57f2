/*
 * Holds one child-element check: a tag name, the delegate that checks matching children, and a
 * required flag. The two-argument constructor makes the flag true.
 */
using System;
using Bravelio.Utils;

namespace Bravelio.Tests
{
	public class CheckParams : IDisposable
	{
		private String tag;

		private CheckChildDelegate callback;

		private bool isMandatory;

		// Constructor //
		
		public CheckParams (string inTag, CheckChildDelegate inCallback)
		{
			initialize(inTag, inCallback, true);
		}

		public CheckParams(string inTag, CheckChildDelegate inCallback, bool inMandatory)
		{
			initialize(inTag, inCallback, inMandatory);
		}

		private void initialize(String inTag, CheckChildDelegate inCallback, bool inMandatory)
		{
			tag = inTag;
			callback = inCallback;
			isMandatory = inMandatory;
		}

		// Properties //

		public String Tag {
			get {
				return tag;
			}
		}

		public CheckChildDelegate Callback {
			get {
				return callback;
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
			// Only the delegate is cleared; the tag and flag keep their values.
			callback = null;
		}
	}
}
