/*
 * Forwards each battle request from the behaviours, unchanged, to the game held by GameCreator,
 * through one controller made on first use. The game is fetched again on every call, so once
 * GameCreator drops its game, the next request goes to a newly made one.
 */
using System;
using Bravelio.Entities.Game;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Controllers
{
    /// <summary>
    /// Passes what the behaviours ask of the battle to the scene's game.
    /// </summary>
    internal class GameController : IDisposable
    {
        #region variables

        /// <summary>
        /// Made on the first read of Instance and cleared by Dispose; the next read then makes a
        /// new controller.
        /// </summary>
        private static GameController instance;

        #endregion

        #region access

        public static GameController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameController();
                }
                return instance;
            }
        }

        private static IGame game
        {
            // Not stored: reading it each time keeps the controller pointed at whatever game
            // GameCreator holds at that moment.
            get { return GameCreator.Instance.Game; }
        }

        #endregion

        #region public methods

        public void CheckForIntroducing()
        {
            game.CheckForIntroducing();
        }

        public void StartLevel()
        {
            game.StartLevel();
        }

        public void HandleTime(float inTime)
        {
            game.HandleTime(inTime);
        }

        public void HandleSceneClick(Vector3 inClickPosition)
        {
            game.HandleSceneClick(inClickPosition);
        }

        public void CreateUnit(Unit inUnit, bool inEnemy, Vector3 inPosition)
        {
            game.CreateUnit(inUnit, inEnemy, inPosition);
        }

        /// <summary>A unit of either side died.</summary>
        public void UnitDied(UnitInfo inUnit, Vector3 inPosition)
        {
            game.UnitDied(inUnit, inPosition);
        }

        public void BaseHarmed(float inRemainProgress)
        {
            game.BaseHarmed(inRemainProgress);
        }

        public void StartExit()
        {
            game.StartExit();
        }

        public void ConfirmExit()
        {
            game.ConfirmExit();
        }

        public void CancelExit()
        {
            game.CancelExit();
        }

        public void Pause(bool inPause)
        {
            game.Pause(inPause);
        }

        public void PrepareSkill(SkillInfo inSkill)
        {
            game.PrepareSkill(inSkill);
        }

        public void CancelPreparedSkills()
        {
            game.CancelPreparedSkills();
        }

        /// <summary>Forgets the controller with its scene.</summary>
        public void Dispose()
        {
            // Only the static reference is dropped; the game behind GameCreator stays until
            // GameCreator itself is disposed.
            instance = null;
        }

        #endregion
    }
}
