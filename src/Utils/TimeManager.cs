/*
 * Holds a lazily created shared time state: slow-down and speed-up flags that exclude each other,
 * and a stopped flag. StopTime raises OnStopped and SetNormal raises OnSetNormal, while the other
 * setters raise nothing.
 */
using System;
using UnityEngine;

namespace Bravelio.Utils
{
	internal class TimeManager : IDisposable
	{
		private TimeManager() { }
		static TimeManager instance;
		
		public static TimeManager Instance 
		{
			get {
				instance = instance ?? new TimeManager ();
				return instance;
			}
		}
	
		public bool IsStopped { get; private set; }
		public bool IsSlowDown { get; private set; }
		public bool IsSpeedUp { get; private set; }
		/// <summary>
		/// IsNormal ignores IsStopped, so a stopped manager can still report normal.
		/// </summary>
		public bool IsNormal { get { return !this.IsSlowDown && !this.IsSpeedUp; } }
		
		public void Dispose() 
		{
			// Clearing the static field makes the next Instance read build a fresh manager without
			// the old flags or handlers.
			instance = null;
		}
		
		public void SlowDown()
		{
			this.IsSlowDown = true;
			this.IsSpeedUp = false;
		}
		
		public void SpeedUp()
		{
			this.IsSpeedUp = true;
			this.IsSlowDown = false;
		}
	
		public void Revert()
		{
			this.IsSpeedUp = this.IsSlowDown = false;
		}
		
		public void SetNormal()
		{
			this.Revert();
			this.IsStopped = false;
			if(this.OnSetNormal != null)
			{
				this.OnSetNormal();
			}
		}
		
		public event Action OnStopped;
		public event Action OnSetNormal;
		
		public void StopTime()
		{
			this.IsStopped = true;
			if(this.OnStopped != null)
			{
				this.OnStopped();
			}
		}
	}
}
