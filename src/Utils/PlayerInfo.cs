using System;
using System.Collections.Generic;
using Bravelio.Ads;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Skills;
using Bravelio.Enums;

namespace Bravelio.Utils
{
    /// <summary>
    /// What the player plays now: the army, the level and the level's statistics.
    /// </summary>
    public class PlayerInfo : IDisposable
    {
        #region variables

        /// <summary>
        /// RemainHealth must exceed this, not just equal it, to earn the intact-base star.
        /// </summary>
        private const float INTACT_BASE_HEALTH = 0.99f;

        private static PlayerInfo instance;

        private ArmyInfo currentArmy;
        private Level currentLevel;
        private LevelStatistics currentLevelStatistics = new LevelStatistics();

        #endregion

        #region access

        /// <summary>
        /// Made on first use, and made again after Dispose clears it.
        /// </summary>
        public static PlayerInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerInfo();
                }
                return instance;
            }
        }

        public ArmyInfo CurrentArmy
        {
            get { return currentArmy; }
            set { currentArmy = value; }
        }

        /// <summary>The level played; setting it starts new statistics.</summary>
        public Level CurrentLevel
        {
            get { return currentLevel; }
            set
            {
                currentLevel = value;
                // Setting the same level again still resets the statistics.
                currentLevelStatistics.Dispose();
                currentLevelStatistics = new LevelStatistics();
            }
        }

        public LevelStatistics CurrentLevelStatistics
        {
            get { return currentLevelStatistics; }
        }

        /// <summary>The money the player has in the level: the initial budget and the balance of the battle.</summary>
        public int CurrentLevelBudget
        {
            // Without a level, only the balance counts. A budget of 150 and a balance of -30 give
            // 120.
            get { return (currentLevel != null ? currentLevel.InitialBudget : 0) + currentLevelStatistics.Balance; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The stars of the complete level: one for the destroyed enemy, one for the intact base, one for the fast victory.
        /// </summary>
        public int CalculateLevelXP(float inTime)
        {
            // Finishing alone gives 1. An intact base and a fast time give 3. Needs CurrentLevel;
            // a time equal to FastLevelTime earns no star.
            int xp = 1;
            if (currentLevelStatistics.RemainHealth > INTACT_BASE_HEALTH)
            {
                xp++;
            }
            if (inTime < currentLevel.FastLevelTime)
            {
                xp++;
            }
            return xp;
        }

        public int GetSkillShells(Skill inSkill)
        {
            // Needs CurrentArmy. A skill with no entry has 0 shells.
            Dictionary<Skill, int> shells = Cache.Instance.GetSkillShells(currentArmy.Army);
            return shells.ContainsKey(inSkill) ? shells[inSkill] : 0;
        }

        /// <summary>
        /// Stores the shells the player has of a skill of the current army, also in the army's skill that its buttons
        /// show (callers pass a clone); inCommit saves them at once.
        /// </summary>
        public void SetSkillShells(Skill inSkill, int inShells, bool inCommit)
        {
            Cache.Instance.SetSkillShells(currentArmy.Army, inSkill, inShells);
            // Every matching SkillInfo is updated, so duplicates stay in step.
            foreach (SkillInfo skill in currentArmy.Skills)
            {
                if (skill.Skill == inSkill)
                {
                    skill.Shells = inShells;
                }
            }
            if (inCommit)
            {
                Cache.Instance.Commit();
            }
        }

        /// <summary>Whether an interstitial goes before the level.</summary>
        public bool IsTimeToAds(Level inLevel)
        {
            return AdsManager.Enabled && currentArmy.IsAdsLevel(inLevel);
        }

        /// <summary>Forgets the player's state; Instance starts a new one.</summary>
        public void Dispose()
        {
            // Afterwards this object's statistics are null, so CurrentLevelBudget and
            // CalculateLevelXP throw on it.
            instance = null;
            currentLevelStatistics.Dispose();
            currentArmy = null;
            currentLevel = null;
            currentLevelStatistics = null;
        }

        #endregion
    }
}
