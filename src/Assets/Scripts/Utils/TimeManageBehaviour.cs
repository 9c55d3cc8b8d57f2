/*
 * Drives Time.timeScale from TimeManager's state: stopping sets it to 0 and disables Update, and
 * returning to normal sets it to 1 and re-enables it. Each frame Update moves the scale 0.02
 * toward 0.3 when slowing down, toward 2 when speeding up, or back toward 1.
 */
using UnityEngine;
using Bravelio.Utils;

public class TimeManageBehaviour : MonoBehaviour
{
	private const float MIN_TIME_SCALE = 0.3f;
	private const float MAX_TIME_SCALE = 2f;
	private const float CHANGE_PER_FRAME = 0.02f;

	private void Start()
	{
		TimeManager inst = TimeManager.Instance;
		inst.OnStopped += onStopped;
		inst.OnSetNormal += onSetNormal;
		inst.SetNormal();
	}

	private void onSetNormal()
	{
		Time.timeScale = 1;
		enabled = true;
	}
	
	private void onStopped()
	{
		Time.timeScale = 0;
		enabled = false;
	}
	
	private void OnDestroy()
	{
		TimeManager inst = TimeManager.Instance;
		inst.OnStopped -= onStopped;
		inst.OnSetNormal -= onSetNormal;
		inst.Dispose();
	}
	
	private void Update()
	{
		if (TimeManager.Instance.IsSlowDown)
		{
			if (Time.timeScale > MIN_TIME_SCALE)
				Time.timeScale -= CHANGE_PER_FRAME;
		}
		else if (TimeManager.Instance.IsSpeedUp)
		{
			if (Time.timeScale < MAX_TIME_SCALE)
				Time.timeScale += CHANGE_PER_FRAME;
		}
		else
		{
			// For example, 1.05 steps to 1.03, then 1.01, whose delta of 0.01 is inside the band
			// and snaps to 1.
			float delta = Time.timeScale - 1;
			if (delta <= -CHANGE_PER_FRAME)
				Time.timeScale += CHANGE_PER_FRAME;
			else if (delta >= CHANGE_PER_FRAME)
				Time.timeScale -= CHANGE_PER_FRAME;
			else if (delta < CHANGE_PER_FRAME && delta > -CHANGE_PER_FRAME)
				Time.timeScale = 1;
		}
	}
}
