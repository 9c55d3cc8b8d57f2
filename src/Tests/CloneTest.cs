using System;
using System.Collections;
using System.Reflection;

namespace Bravelio.Tests
{
	/// <summary>
	/// Base of the tests that check a clone holds the same values as its original.
	/// </summary>
	public abstract class CloneTest : XmlTest
	{
		private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Traces each field of the original whose value differs in the clone.</summary>
		protected void checkForEquality(object inOriginal, object inClone)
		{
			// DeclaredOnly leaves out inherited fields, so each base type is walked explicitly.
			for (Type type = inOriginal.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(FIELDS))
				{
					object original = field.GetValue(inOriginal);
					object clone = field.GetValue(inClone);
					if (!areEqual(original, clone))
					{
						trace(type.Name + "." + field.Name + " of the clone differs: " + original + " != " + clone);
					}
				}
			}
		}

		/// <summary>
		/// Values are equal when Equals says so, or when collections hold equal items, or when objects of the game
		/// (and structures) have equal fields.
		/// </summary>
		private bool areEqual(object inOriginal, object inClone)
		{
			if (Equals(inOriginal, inClone))
			{
				return true;
			}
			if (inOriginal == null || inClone == null || inOriginal.GetType() != inClone.GetType())
			{
				return false;
			}
			Type type = inOriginal.GetType();
			// Collections compare item by item in enumeration order. Strings are excluded because
			// Equals already decided them.
			if (inOriginal is IEnumerable && !(inOriginal is string))
			{
				IEnumerator clone = ((IEnumerable)inClone).GetEnumerator();
				foreach (object item in (IEnumerable)inOriginal)
				{
					if (!clone.MoveNext() || !areEqual(item, clone.Current))
					{
						return false;
					}
				}
				// Fails when the clone has extra items.
				return !clone.MoveNext();
			}
			// Primitives, enums and classes from other assemblies get no field comparison, so if
			// Equals failed they count as different. Structures and classes of this assembly are
			// compared field by field.
			if (type.IsPrimitive || type.IsEnum || (!type.IsValueType && type.Assembly != typeof(CloneTest).Assembly))
			{
				return false;
			}
			for (; type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(FIELDS))
				{
					if (!areEqual(field.GetValue(inOriginal), field.GetValue(inClone)))
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
