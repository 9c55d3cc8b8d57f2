/*
 * Sets up a level when the scene loads and times it. Awake initializes the game with a clone of
 * the player's current level and subscribes to static Game events. A repeating coroutine reports
 * elapsed time to GameController every half second once the level has started. Completing or
 * losing the level stops time after one second.
 */
using System.Collections;
using UnityEngine;
using Bravelio.Controllers;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Game;
using Bravelio.Enums;
using Bravelio.Ads;
using Bravelio.Utils;

public class MainSceneBehaviour : MonoBehaviour
{
	public const int STAGE_WIDTH = 1280;
	public const int STAGE_HEIGHT = 800;
	
	private const float HANDLE_TIME_DELAY = 0.5f;
	
	private bool isStarted;
	private float start_time;
	
	private void Awake()
	{
		IGame game = GameCreator.Instance.Game;
		game.Initialize((Level)PlayerInfo.Instance.CurrentLevel.Clone());
		
		Game.StartLevelEvent += onStarted;
		Game.LevelCompleteEvent += onLevelComplete;
		Game.GameOverEvent += onGameOver;
	}
	
	private void Start()
	{
		AdsManager.Show(false);
		StartCoroutine(handleTime());
	}

	/// <summary>
	/// Restarts itself after each wait, so it runs for the scene's lifetime; WaitForSeconds counts
	/// scaled time, so reports stall while Time.timeScale is 0.
	/// </summary>
	private IEnumerator handleTime()
	{
		yield return new WaitForSeconds(HANDLE_TIME_DELAY);
		if (isStarted)
			GameController.Instance.HandleTime(Time.time - start_time);
		
		StartCoroutine(handleTime());
	}
	
	private void OnApplicationPause(bool inPause)
	{
		if (inPause)
			GameController.Instance.Pause(true);
	}
	
	private void OnDestroy()
	{
		// These events are static and would keep calling this destroyed behaviour if not removed.
		Game.StartLevelEvent -= onStarted;
		Game.LevelCompleteEvent -= onLevelComplete;
		Game.GameOverEvent -= onGameOver;
		
		GameCreator.Instance.Game.Dispose();
		GameCreator.Instance.Dispose();
		GameController.Instance.Dispose();
	}
	
	private void onStarted(Level inLevel)
	{
		isStarted = true;
		start_time = Time.time;
	}
	
	private void onLevelComplete(float inLevelTime, int inLevelXP, Rank inNewRank, Level inLevel, 
		LevelStatistics inLevelStatistics, bool inLastLevel)
	{
		StartCoroutine(pauseWithDelay(1));
	}
	
	private void onGameOver()
	{
		StartCoroutine(pauseWithDelay(1));
	}
	
	private IEnumerator pauseWithDelay(float inDelay)
	{
		yield return new WaitForSeconds(inDelay);
		TimeManager.Instance.StopTime();
	}
}
