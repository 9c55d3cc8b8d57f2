/*
 * Keeps five independent pause flags of a battle and reports whether any of them is set. Player
 * pause, exit and introduction are switched on and off through their methods. Level completion and
 * game over are only ever set, and they go back to false only through Clear.
 */
namespace Bravelio.Entities.Game
{
    /// <summary>
    /// The pauses of a battle: paused by the player, exiting, introducing new units, complete or lost.
    /// </summary>
    internal class GameState : IGameState
    {
        #region variables

        private bool isPaused;
        private bool isExiting;
        private bool isIntroducing;
        private bool isLevelComplete;
        private bool isGameOver;

        #endregion

        #region access

        public bool IsAnyPause
        {
            // True while any one flag is set, so a single check stops the battle for all five
            // reasons.
            get { return isPaused || isExiting || isIntroducing || isLevelComplete || isGameOver; }
        }

        public bool IsPaused
        {
            get { return isPaused; }
        }

        public bool IsExiting
        {
            get { return isExiting; }
        }

        public bool IsIntroducing
        {
            get { return isIntroducing; }
        }

        public bool IsLevelComplete
        {
            get { return isLevelComplete; }
        }

        public bool IsGameOver
        {
            get { return isGameOver; }
        }

        #endregion

        #region public methods

        public void Pause(bool inPause)
        {
            isPaused = inPause;
        }

        public void Introduce(bool inIntroduce)
        {
            isIntroducing = inIntroduce;
        }

        public void Exit(bool inExit)
        {
            isExiting = inExit;
        }

        public void GameOver()
        {
            // Nothing but Clear unsets this flag, and Clear resets all five flags together.
            isGameOver = true;
        }

        public void LevelComplete()
        {
            isLevelComplete = true;
        }

        public void Clear()
        {
            isPaused = isExiting = isIntroducing = isLevelComplete = isGameOver = false;
        }

        #endregion
    }
}
