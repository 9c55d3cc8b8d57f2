/*
 * Defines the contract for a running game level: it is initialized with a Level, driven by elapsed
 * time and scene clicks, reacts to unit, base, skill and exit events, and exposes read-only state
 * flags through IGameState.
 */
using System;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using UnityEngine;
using Unit = Bravelio.Enums.Unit;

namespace Bravelio.Entities.Game {

    internal interface IGame : IDisposable {
        IGameState State { get; }

        void Initialize(Level inLevel);
        void Pause(bool inPause);
        void CheckForIntroducing();
        void StartLevel();
        void HandleTime(float inTime);
        void HandleSceneClick(Vector3 inClickPosition);
        /// <summary>
        /// Unit here is the Bravelio.Enums.Unit enum, chosen by the using alias above.
        /// </summary>
        void CreateUnit(Unit inUnit, bool inEnemy, Vector3 inPosition);
        void UnitDied(UnitInfo inUnit, Vector3 inPosition);
        void BaseHarmed(float inRemainProgress);
        void StartExit();
        void ConfirmExit();
        void CancelExit();
        void PrepareSkill(SkillInfo inSkill);
        void CancelPreparedSkills();
    }

    /// <summary>
    /// Read-only view of the pause, exit, intro and outcome flags.
    /// </summary>
    public interface IGameState {
        bool IsAnyPause { get; }
        bool IsPaused { get; }
        bool IsExiting { get; }
        bool IsIntroducing { get; }
        bool IsLevelComplete { get; }
        bool IsGameOver { get; }
    }
}
