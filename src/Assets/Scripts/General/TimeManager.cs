/*
 * Drives Unity's global Time.timeScale once per frame from three flags: a stop latch pins it at 0,
 * the slow and speed modes step it toward min_time_scale or max_time_scale, and otherwise it eases
 * back to 1.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{	
	/// <summary>
	/// Set by StopTime and cleared only by SetNormalImmediate, so SetNormal alone does not resume
	/// time.
	/// </summary>
	private bool isStopped = false;
	private bool isSlowingDownTime = false;
	private bool isSpeedingUp = false;
	
	[SerializeField] private float min_time_scale = 0.3f;
	[SerializeField] private float max_time_scale = 1.50f;
	[SerializeField] private float change_per_frame = 0.02f;
	
	
	
	public void SlowDown()
	{
		isSlowingDownTime = true;
		isSpeedingUp = false;
	}
	
	public void SpeedUp()
	{
		isSpeedingUp = true;
		isSlowingDownTime = false;
	}
	
	public void SetNormal()
	{
		isSlowingDownTime = false;
		isSpeedingUp = false;	
	}
	
	public void SetNormalImmediate()
	{
		isSlowingDownTime = isSpeedingUp = false;
		isStopped = false;
		
		Time.timeScale = 1.0f;
	}
	
	
	public void StopTime()
	{
		isStopped = true;
	}
	
	
	// Update is called once per frame
	private void Update ()
	{
		if (isStopped)
		{
			Time.timeScale = 0.0f;
			return;
		}
		
		if (isSlowingDownTime)
		{
			if (Time.timeScale > min_time_scale)
			{
				Time.timeScale -= change_per_frame;
			}
		}
		else if (isSpeedingUp)
		{
			if (Time.timeScale < max_time_scale)
			{
				Time.timeScale += change_per_frame;
			}
		}
		else
		{
			// Offset from normal speed: each frame moves one step toward 1, and snaps to exactly 1
			// once it is within one step, e.g. 1.01 gives s=0.01 and snaps.
			float s = Time.timeScale - 1.0f;
			if(s <= -change_per_frame)
				Time.timeScale = Time.timeScale + change_per_frame;
			else if(s >= change_per_frame)
				Time.timeScale = Time.timeScale - change_per_frame;
			else if(s < change_per_frame && s > -change_per_frame)
				Time.timeScale = 1;
		}
	}
}
