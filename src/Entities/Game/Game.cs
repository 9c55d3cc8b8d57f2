/*
 * Runs one level of play: it tracks the game state, generates money and enemies on a timer,
 * creates and removes units, applies player skills and scores the level when the enemy base dies,
 * reporting each change through static events. Initialize must be called before the other methods,
 * since it builds the state, the alive-unit list and the upgrade table they use. HandleTime is the
 * clock: it stores the current time each tick, and applyPreparedSkill and completeLevel read that
 * stored time. Skills take two steps: PrepareSkill stores one, then a scene click or the skill's
 * Immediate flag applies it.
 */
using System;
using System.Collections.Generic;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Blockers;
using Bravelio.Entities.Drops;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using UnityEngine;
using Bravelio.Utils;
using Bravelio.Collections;
using Bravelio.Debug;

namespace Bravelio.Entities.Game
{
    internal class Game : IGame, IDisposable
    {
        public delegate void IntroduceLevelEventHandler(UnitInfo[] inUnits, BlockerInfo[] inBlockers);
        public delegate void LevelEventHandler(Level inLevel);
        public delegate void LevelCompleteEventHandler(float inTime, int inLevelXP, Rank inRank, Level inLevel, LevelStatistics inLevelStatistics, bool inLastLevel);
        public delegate void GameEventHandler();
        public delegate void BaseHarmedHandler(float inCurrentHealthProgress);
        public delegate void DropEventHandler(DropInfo inDrop, Vector3 inPosition);
        public delegate void UnitEventHandler(UnitInfo inUnit, Vector3 inPosition);
        public delegate void PositionedSkillEventHandler(SkillInfo inSkill, Vector3 inPosition);
        public delegate void SkillEventHandler(SkillInfo inSkill);

        /// <summary>
        /// The events are static, so subscribers attach to the type rather than to one Game
        /// instance and stay attached across instances.
        /// </summary>
        public static event IntroduceLevelEventHandler IntroduceLevelEvent;
        public static event LevelEventHandler StartLevelEvent;
        public static event LevelCompleteEventHandler LevelCompleteEvent;
        public static event GameEventHandler GameOverEvent;
        public static event BaseHarmedHandler BaseHarmedEvent;
        public static event GameEventHandler PauseEvent;
        public static event GameEventHandler ResumeEvent;
        public static event GameEventHandler StartExitEvent;
        public static event GameEventHandler CancelExitEvent;
        public static event DropEventHandler DropEvent;
        public static event UnitEventHandler CreateUnitEvent;
        public static event UnitEventHandler UnitDiedEvent;
        public static event GameEventHandler CancelAllSkillsEvent;
        public static event PositionedSkillEventHandler ArtilleryEvent;
        public static event PositionedSkillEventHandler MinesEvent;
        public static event SkillEventHandler UniqueUnitEvent;
        public static event SkillEventHandler BackupEvent;
        public static event PositionedSkillEventHandler GasEvent;
        public static event PositionedSkillEventHandler DeathRayEvent;
        public static event SkillEventHandler RageStartEvent;
        public static event GameEventHandler RageEndEvent;
        public static event PositionedSkillEventHandler BlackoutStartEvent;

        /// <summary>
        /// Rage multiplies the attack power of each alive player unit except the base by this value
        /// rounded to an int, so 2 doubles it.
        /// </summary>
        private const float RAGE_ATTACKPOWER_MULTIPLIER = 2;

        private GameState gameState;
        /// <summary>
        /// Upgrade level per unit type for the player's current army, filled in Initialize and read
        /// when a player unit is created.
        /// </summary>
        private Dictionary<Unit, int> unit_upgrades;
        /// <summary>
        /// Player units created in this level that have not died; rage and level completion walk
        /// this list.
        /// </summary>
        private List<UnitInfo> aliveUnits;
        private Level level;
        /// <summary>
        /// Absolute times at which the next money drop and the next enemy are due; both start at 0,
        /// so the first tick with a positive time triggers both.
        /// </summary>
        private float moneyGenerateTime;
        private float enemyGenerateTime;
        /// <summary>
        /// Enemies created minus enemies killed.
        /// </summary>
        private int generatedEnemies;
        /// <summary>
        /// Last time passed to HandleTime, used for the rage end time and for XP on completion.
        /// </summary>
        private float time;
        /// <summary>
        /// Skill waiting for a scene click, or null when nothing is prepared.
        /// </summary>
        private SkillInfo preparedSkill;
        /// <summary>
        /// Absolute time at which rage ends, or 0 when no rage is running.
        /// </summary>
        private float rageEndTime;
        private const float MONEY_GENERATE_TIMESTEP = 1; // sec

        internal Game()
        {
        }

        public void Initialize(Level inLevel)
        {
            aliveUnits = new List<UnitInfo>();
            gameState = new GameState();
            level = inLevel;
            generatedEnemies = 0;
            time = 0;
            moneyGenerateTime = 0;
            enemyGenerateTime = 0;
            // Upgrades are read for the army the player uses at this moment, so a different army
            // needs a new Initialize.
            unit_upgrades = Cache.Instance.GetUnitsUpgrades(PlayerInfo.Instance.CurrentArmy.Army);
        }

        public IGameState State
        {
            get { return gameState; }
        }

        public void Dispose()
        {
            // The level is disposed here, so a Game owns the Level passed to Initialize.
            if (level != null)
            {
                level.Dispose();
            }
            level = null;
            gameState = null;
            aliveUnits = null;
        }

        public void Clear()
        {
            gameState.Clear();
            // Clearing also drops any prepared skill and raises CancelAllSkillsEvent.
            cancelAllStartedSkills();
        }

        public void Pause(bool inPause)
        {
            gameState.Pause(inPause);
            // A prepared skill is dropped on both pause and resume, so a click after resuming does
            // not fire a skill chosen before the pause.
            cancelAllStartedSkills();
            if (inPause)
            {
                TimeManager.Instance.StopTime();
                PauseEvent();
            }
            else
            {
                TimeManager.Instance.SetNormal();
                ResumeEvent();
            }
        }

        public void CheckForIntroducing()
        {
            // If the level brings new units or blockers the game enters the introducing state and
            // waits for StartLevel; otherwise the level starts at once without touching the
            // introducing flag.
            UnitInfo[] newUnits = level.GetNewUnits();
            BlockerInfo[] newBlockers = level.GetNewBlockers();
            if ((newUnits != null && newUnits.Length > 0) ||
                (newBlockers != null && newBlockers.Length > 0))
            {
                gameState.Introduce(true);
                IntroduceLevelEvent(newUnits, newBlockers);
            }
            else
            {
                StartLevelEvent(level);
            }
        }

        public void StartLevel()
        {
            gameState.Introduce(false);
            StartLevelEvent(level);
        }

        public void HandleTime(float inTime)
        {
            time = inTime;
            // While any pause is active no money or enemies are made; because due times are
            // absolute, the first tick after a pause fires at most one money drop and one enemy,
            // with no catch-up.
            if (!gameState.IsAnyPause)
            {
                if (inTime > moneyGenerateTime)
                {
                    // The level's GeneratingMoney is recorded as a money drop about once a second;
                    // e.g. a tick at 2.5 with the drop due at 2.0 records one drop and makes the
                    // next due at 3.5.
                    DropInfo dropInfo = (DropInfo)Drops.Drops.GetDrop(Drop.Money).Clone();
                    dropInfo.Amount = level.GeneratingMoney;
                    PlayerInfo.Instance.CurrentLevelStatistics.AddDrop(dropInfo);
                    moneyGenerateTime = inTime + MONEY_GENERATE_TIMESTEP;
                }
                if (inTime > enemyGenerateTime)
                {
                    // The level sets the gap before the next spawn each time; e.g. a reload time
                    // of 4 at time 10 makes the next enemy due at 14.
                    float reloadTime = generateEnemy();
                    enemyGenerateTime = inTime + reloadTime;
                }
                // The positive check keeps this idle when no rage runs, and zeroing the end time
                // before onRageEnding makes it fire once.
                if (rageEndTime > 0 && inTime >= rageEndTime)
                {
                    rageEndTime = 0;
                    onRageEnding();
                }
            }
        }

        public void HandleSceneClick(Vector3 inClickPosition)
        {
            applyPreparedSkill(inClickPosition);
        }

        private void applyPreparedSkill(Vector3 inClickPosition)
        {
            // With nothing prepared a click does nothing.
            if (preparedSkill != null)
            {
                // One shell is spent before the switch, so even a skill of an unknown type costs a
                // shell.
                consumeSkillShell(preparedSkill, 1);
                switch (preparedSkill.Skill)
                {
                    case Skill.Artillery:
                        ArtilleryEvent(preparedSkill, inClickPosition);
                        break;
                    case Skill.UniqueUnit:
                        UniqueUnitEvent(preparedSkill);
                        break;
                    case Skill.Mines:
                        MinesEvent(preparedSkill, inClickPosition);
                        break;
                    case Skill.Backup:
                        BackupEvent(preparedSkill);
                        break;
                    case Skill.Gas:
                        GasEvent(preparedSkill, inClickPosition);
                        break;
                    case Skill.DeathRay:
                        DeathRayEvent(preparedSkill, inClickPosition);
                        break;
                    case Skill.Rage:
                        // Attack power is raised before listeners hear of rage start, and the end
                        // is measured from the last HandleTime value, e.g. time 30 and Duration 10
                        // end rage at 40.
                        setRageProperties();
                        RageStartEvent(preparedSkill);
                        rageEndTime = time + preparedSkill.Duration;
                        break;
                    case Skill.Blackout:
                        BlackoutStartEvent(preparedSkill, inClickPosition);
                        break;
                    default:
                        Tracer.Trace("Unknown type of skill: " + preparedSkill.Skill);
                        break;
                }
                // The skill is cleared after use, so each PrepareSkill allows one application.
                cancelAllStartedSkills();
            }
        }

        public void UnitDied(UnitInfo inUnit, Vector3 inPosition)
        {
            UnitDiedEvent(inUnit, inPosition);
            // Enemy deaths score a kill, raise the level's drops at the death spot and, for the
            // enemy base, complete the level; player deaths only remove the unit from aliveUnits.
            if (inUnit.IsEnemy)
            {
                PlayerInfo.Instance.CurrentLevelStatistics.AddKilledUnit(inUnit.Unit, inUnit.Reward);
                drop(inPosition);
                generatedEnemies--;
                // completeLevel runs after the kill is recorded, so the base kill is part of the
                // statistics it reports.
                if (inUnit.Unit == Unit.Base)
                {
                    completeLevel();
                }
            }
            else
            {
                aliveUnits.Remove(inUnit);
            }
        }

        public void CreateUnit(Unit inUnit, bool inEnemy, Vector3 inPosition)
        {
            if (inEnemy)
            {
                // The army's unit is cloned here and cloned again in createEnemy; only the enemy
                // base gets the level's upgrade level, other enemies keep the army's value.
                UnitInfo unitInfo = Armies.Armies.GetArmy(level.EnemyArmy).GetUnit(inUnit);
                UnitInfo enemyUnitInfo = (UnitInfo)unitInfo.Clone();
                if (inUnit == Unit.Base)
                {
                    enemyUnitInfo.UpgradeLevel = level.EnemyBaseUpgradeLevel;
                }
                createEnemy(enemyUnitInfo, inPosition);
            }
            else
            {
                // A null unit from the player's army is ignored by createPlayersUnit.
                createPlayersUnit(PlayerInfo.Instance.CurrentArmy.GetUnit(inUnit), inPosition);
            }
        }

        public void BaseHarmed(float inRemainProgress)
        {
            // Health progress is stored before the check, so the final value, including 0 or below
            // on game over, ends up in the statistics.
            PlayerInfo.Instance.CurrentLevelStatistics.RemainHealth = inRemainProgress;
            if (inRemainProgress <= 0)
            {
                gameState.GameOver();
                GameOverEvent();
            }
            else
            {
                BaseHarmedEvent(inRemainProgress);
            }
        }

        public void StartExit()
        {
            // Calls while already exiting do nothing.
            if (!gameState.IsExiting)
            {
                // An introduction in progress is ended first, so StartLevelEvent is raised before
                // the exiting state is entered.
                if (gameState.IsIntroducing)
                {
                    StartLevel();
                }
                cancelAllStartedSkills();
                gameState.Exit(true);
                // Time stays stopped until CancelExit restores it or ConfirmExit leaves the scene.
                TimeManager.Instance.StopTime();
                StartExitEvent();
            }
        }

        public void ConfirmExit()
        {
            // The current level is cleared and game objects disposed before the main menu scene
            // loads.
            PlayerInfo.Instance.CurrentLevel = null;
            GameObjectCollection.Dispose();
            Application.LoadLevel("MainMenu");
        }

        public void CancelExit()
        {
            gameState.Exit(false);
            TimeManager.Instance.SetNormal();
            CancelExitEvent();
        }

        public void PrepareSkill(SkillInfo inSkill)
        {
            // Any earlier prepared skill is dropped first, so only one skill is prepared at a
            // time.
            cancelAllStartedSkills();
            preparedSkill = inSkill;
            if (preparedSkill.Immediate)
            {
                // Immediate skills skip the click and are applied at the origin.
                applyPreparedSkill(Vector3.zero);
            }
        }

        public void CancelPreparedSkills()
        {
            cancelAllStartedSkills();
        }

        private void createPlayersUnit(UnitInfo inUnit, Vector3 inPosition)
        {
            if (inUnit != null)
            {
                UnitInfo createdUnit = (UnitInfo)inUnit.Clone();
                createdUnit.IsEnemy = false;
                // Unit types with no upgrade entry get -1.
                createdUnit.UpgradeLevel = unit_upgrades.ContainsKey(createdUnit.Unit) ? unit_upgrades[createdUnit.Unit] : -1;
                // Only player units go into aliveUnits; enemies are tracked only through the
                // generatedEnemies count.
                aliveUnits.Add(createdUnit);
                CreateUnitEvent(createdUnit, inPosition);
            }
        }

        private UnitInfo createEnemy(UnitInfo inUnitInfo, Vector3 inPosition)
        {
            if (inUnitInfo != null)
            {
                UnitInfo createdUnit = (UnitInfo)inUnitInfo.Clone();
                createdUnit.IsEnemy = true;
                generatedEnemies++;
                CreateUnitEvent(createdUnit, inPosition);
                return createdUnit;
            }
            return null;
        }

        private float generateEnemy()
        {
            float reloadTime;
            // GenerateUnit may return null, in which case no enemy is made but the reload time
            // still sets the next spawn; new enemies are placed at the origin.
            createEnemy(level.GenerateUnit(time, out reloadTime), Vector3.zero);
            return reloadTime;
        }

        private void consumeSkillShell(SkillInfo inSkill, int inAmount)
        {
            // The stored count is set from the value before the decrement, so PlayerInfo and
            // inSkill both end at Shells minus inAmount, e.g. 3 shells and amount 1 give 2 in
            // both.
            PlayerInfo.Instance.SetSkillShells(inSkill.Skill, inSkill.Shells - inAmount, false);
            inSkill.Shells -= inAmount;
        }

        private void drop(Vector3 inPosition)
        {
            if (level.Drops != null)
            {
                // Every drop in the level's list is raised for each enemy death, at that enemy's
                // position.
                foreach (DropInfo drop in level.Drops)
                {
                    DropEvent(drop, inPosition);
                }
            }
        }

        private void completeLevel()
        {
            // Each living player unit except the base adds one to the count and its price to the
            // bonus, e.g. units costing 20 and 35 give 2 units and a bonus of 55.
            int unitsBonus = 0;
            int unitsNumber = 0;
            foreach (UnitInfo unit in aliveUnits)
            {
                if (unit.Unit != Unit.Base)
                {
                    unitsNumber += 1;
                    unitsBonus += unit.Price; //bonus for each alive unit = unit's price
                }
            }
            PlayerInfo.Instance.CurrentLevelStatistics.SetAliveUnits(unitsNumber, unitsBonus);

            // calculating XP
            int levelXP = PlayerInfo.Instance.CalculateLevelXP(time);

            // The stored rank for this level is read only when the rank array covers the level id;
            // otherwise it counts as none.
            Rank levelRank = Ranks.Ranks.GetRank(levelXP);
            Rank oldRank = Rank.None;
            Rank[] levelRanks = Cache.Instance.GetLevelRanks(PlayerInfo.Instance.CurrentArmy.Army);
            if (level.Id < levelRanks.Length)
            {
                oldRank = levelRanks[level.Id];
            }
            // A new rank is saved only when none was stored or the new one is higher, so replaying
            // never lowers a saved rank.
            if ((oldRank != Rank.None && levelRank > oldRank) ||
                oldRank == Rank.None)
            {
                Cache.Instance.SetLevelRank(PlayerInfo.Instance.CurrentArmy.Army, level.Id, levelRank);
            }
            // XP added is the XP drops plus only the part of level XP above what the old rank is
            // worth; e.g. an old rank worth 3 with level XP 5 adds 2, while level XP 2 adds 0.
            Cache.Instance.ChangeXP(PlayerInfo.Instance.CurrentLevelStatistics.XP + Math.Max(0, levelXP - Ranks.Ranks.GetXP(oldRank)));
            gameState.LevelComplete();
            // The last flag tells listeners whether this level id is the army's final one.
            LevelCompleteEvent(time, levelXP, levelRank, PlayerInfo.Instance.CurrentLevel, PlayerInfo.Instance.CurrentLevelStatistics,
                PlayerInfo.Instance.CurrentArmy.IsLastLevel(level.Id));
        }

        /// <summary>
        /// Clearing the prepared skill and raising CancelAllSkillsEvent together means every cancel
        /// path also notifies listeners.
        /// </summary>
        private void cancelAllStartedSkills()
        {
            preparedSkill = null;
            CancelAllSkillsEvent();
        }

        private void setRageProperties()
        {
            // Only units alive when rage starts are boosted; units created during rage keep normal
            // attack power.
            foreach (UnitInfo unitInfo in aliveUnits)
            {
                if (unitInfo.Unit != Unit.Base)
                {
                    // Attack power is changed in place on each unit's level info; rage end calls
                    // Reset on those same level info objects.
                    unitInfo.LevelInfo.AttackPower *= (int)Math.Round(RAGE_ATTACKPOWER_MULTIPLIER);
                }
            }
        }

        private void resetUnitProperties()
        {
            foreach (UnitInfo unitInfo in aliveUnits)
            {
                if (unitInfo.Unit != Unit.Base)
                {
                    unitInfo.LevelInfo.Reset();
                }
            }
        }

        private void onRageEnding()
        {
            resetUnitProperties();
            RageEndEvent();
        }
    }
}
