/*
 * Scans every class in the running assembly, except delegates and ITest implementers, and logs an
 * error when a class that holds object references cannot release them. A MonoBehaviour subclass
 * must have an OnDestroy method, and any other class must implement IDisposable.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using Bravelio.Entities;
using UnityEngine;

namespace Bravelio.Tests
{
	public class DisposingTest : ITest
	{

		// Constructor //

		public DisposingTest()
		{

		}

		// Public //
		
		public void Run()
		{
			Assembly assem = Assembly.GetExecutingAssembly();
			Type[] types = assem.GetTypes();
			foreach (Type t in types) {

				if (t.IsClass && !t.IsSubclassOf(typeof(Delegate)) && t.GetInterface((typeof(ITest)).Name) == null) {
					if (t.IsSubclassOf(typeof(MonoBehaviour))) {
						// The lookup also finds public or protected OnDestroy methods declared on
						// a base class.
						MethodInfo method = t.GetMethod("OnDestroy", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
						if (method == null) {
							if (containsObjects(t)) {
								trace("Class " + t.Name + " should implement OnDestroy() method");
							}
						}
					} else {
						if (t.GetInterface((typeof(IDisposable)).Name) == null) {
							// Types whose names match the "<word>c_" pattern are skipped.
							if (!new Regex(@"<(\w|_)+>c_.+").IsMatch(t.Name) && containsObjects(t)) {
								trace(t + ", " + t.BaseType.Name);
								trace("Class " + t.Name + " should extend MonoBehaviour or implement IDisposable interface.");
							}

						}
					}
				}
			}
		}

		private bool containsObjects(Type inType)
		{
			// Only non-public instance fields count. A field counts when its type is a class other
			// than String, so arrays and delegates count but structs, enums and interface-typed
			// fields do not.
			FieldInfo[] fields = inType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (FieldInfo field in fields) {
				Type t = field.FieldType;
				if (!t.IsPrimitive && !t.IsEnum && t != typeof(String) && t.IsClass) {
					return true;
				}
			}
			return false;
		}

		private void trace(String inString)
		{
			UnityEngine.Debug.LogError(inString);
		}
	}
}
