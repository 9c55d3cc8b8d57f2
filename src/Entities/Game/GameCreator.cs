using System;

namespace Bravelio.Entities.Game
{
    /// <summary>
    /// Holds the game of the battle scene: created on the first call, forgotten when the scene ends.
    /// </summary>
    internal class GameCreator : IDisposable
    {
        #region variables

        private static GameCreator instance;

        private IGame game;

        #endregion

        #region access

        /// <summary>
        /// Created on first access and kept for the whole run.
        /// </summary>
        public static GameCreator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameCreator();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns a new, uninitialized Game after creation or Dispose. The caller must call
        /// Initialize before using it.
        /// </summary>
        public IGame Game
        {
            get
            {
                if (game == null)
                {
                    game = new Game();
                }
                return game;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Only the game is dropped, not the game's resources. The next Game access builds a fresh
        /// one.
        /// </summary>
        public void Dispose()
        {
            game = null;
        }

        #endregion
    }
}
