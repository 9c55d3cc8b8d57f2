/*
 * Stores the player's stars, locale, sound setting, rate-us timing, per-army level ranks, unit
 * upgrades and skill shells, skill-tip counts and pending purchases in PlayerPrefs under fixed
 * keys; each army's or skill's key has its enum name appended. Lists are kept as text: ranks as a
 * comma list indexed by level id, upgrades and shells as comma-separated "id:value" pairs, and
 * purchases as signatures each led by a bar. Every setter writes straight to PlayerPrefs, and
 * Commit saves them.
 */
using System;
using System.Collections.Generic;
using Bravelio.Entities.Armies;
using Bravelio.Enums;
using UnityEngine;

namespace Bravelio.Utils
{
    /// <summary>
    /// The player's progress and settings, kept in PlayerPrefs: every change is written there at once,
    /// Commit() saves them to the disk.
    /// </summary>
    public class Cache
    {
        #region variables

        private const string XP_KEY = "XP";
        private const string LOCALE_KEY = "Locale";
        private const string MUTE_KEY = "MuteSounds";
        private const string RANKS_KEY = "LevelRanks_";
        private const string UPGRADES_KEY = "UnitsUpgrades_";
        private const string SHELLS_KEY = "SkillShells_";
        private const string RATE_US_TIME_KEY = "RateUsDialogTime";
        private const string RATE_US_DELAY_KEY = "RateUsDialogDelay";
        private const string SKILL_TIP_KEY = "PlaceSkillTipShows_";
        private const string PURCHASES_KEY = "Purchases";
        /// <summary>
        /// Separates the items of the rank, upgrade and shell lists; inside an item, ':' splits the
        /// id from its value.
        /// </summary>
        private const char SEPARATOR = ',';
        private const char PURCHASES_SEPARATOR = '|';

        private static Cache instance;

        #endregion

        #region access

        public static Cache Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Cache();
                }
                return instance;
            }
        }

        /// <summary>The stars the player has got and not spent yet.</summary>
        public int XP
        {
            get { return PlayerPrefs.GetInt(XP_KEY, 0); }
        }

        public Locale Locale
        {
            // Stored as the enum's integer; EN when nothing has been saved yet.
            get { return (Locale)PlayerPrefs.GetInt(LOCALE_KEY, (int)Locale.EN); }
            set { PlayerPrefs.SetInt(LOCALE_KEY, (int)value); }
        }

        public bool MuteSounds
        {
            get { return PlayerPrefs.GetInt(MUTE_KEY, (int)Mute.Unmutted) == (int)Mute.Mutted; }
            set { PlayerPrefs.SetInt(MUTE_KEY, (int)(value ? Mute.Mutted : Mute.Unmutted)); }
        }

        /// <summary>Ticks of the day from which the "rate us" dialog may be shown; -1 never.</summary>
        public long RateUsDialogTime
        {
            // PlayerPrefs holds no long values, so the ticks are kept as decimal text; an unsaved
            // value reads as 0.
            get { return long.Parse(PlayerPrefs.GetString(RATE_US_TIME_KEY, "0")); }
            set { PlayerPrefs.SetString(RATE_US_TIME_KEY, value.ToString()); }
        }

        /// <summary>Days the "rate us" dialog waits after "later".</summary>
        public int RateUsDialogDelay
        {
            // One day when never set.
            get { return PlayerPrefs.GetInt(RATE_US_DELAY_KEY, 1); }
            set { PlayerPrefs.SetInt(RATE_US_DELAY_KEY, value); }
        }

        #endregion

        #region public methods

        public void Commit()
        {
            // Saves every PlayerPrefs change made so far to disk.
            PlayerPrefs.Save();
        }

        public void ChangeXP(int inDelta)
        {
            // Reads the total and writes it back with the delta added, with no bounds; for
            // example, a delta of -3 on 5 stars stores 2.
            PlayerPrefs.SetInt(XP_KEY, XP + inDelta);
        }

        /// <summary>Adds bought stars to the XP.</summary>
        public void IncreaseStars(int inStars)
        {
            ChangeXP(inStars);
        }

        /// <summary>Ranks of the army's levels by level id; Rank.None for a level not done.</summary>
        public Rank[] GetLevelRanks(Army inArmy)
        {
            // An unsaved or cleared army gives an empty string and so an empty array.
            string[] values = split(PlayerPrefs.GetString(RANKS_KEY + inArmy, string.Empty));
            Rank[] ranks = new Rank[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                ranks[i] = (Rank)int.Parse(values[i]);
            }
            return ranks;
        }

        public void SetLevelRank(Army inArmy, int inLevelId, Rank inRank)
        {
            List<Rank> ranks = new List<Rank>(GetLevelRanks(inArmy));
            // Pads with Rank.None up to the level id; for example, with ranks stored for levels 0
            // and 1, setting level 3 stores level 2 as None.
            while (ranks.Count <= inLevelId)
            {
                ranks.Add(Rank.None);
            }
            ranks[inLevelId] = inRank;
            // Each rank is written as its integer, so the list reads back through the int parse in
            // GetLevelRanks.
            PlayerPrefs.SetString(RANKS_KEY + inArmy, join(ranks.ConvertAll(r => ((int)r).ToString())));
        }

        /// <summary>Bought upgrade level of each upgraded unit of the army.</summary>
        public Dictionary<Unit, int> GetUnitsUpgrades(Army inArmy)
        {
            return getValues<Unit>(UPGRADES_KEY + inArmy);
        }

        public void SetUnitsUpgrades(Army inArmy, Unit inUnit, int inUpgradeLevel)
        {
            setValue(UPGRADES_KEY + inArmy, inUnit, inUpgradeLevel);
        }

        /// <summary>Shells the player has of each skill of the army.</summary>
        public Dictionary<Skill, int> GetSkillShells(Army inArmy)
        {
            return getValues<Skill>(SHELLS_KEY + inArmy);
        }

        public void SetSkillShells(Army inArmy, Skill inSkill, int inShells)
        {
            setValue(SHELLS_KEY + inArmy, inSkill, inShells);
        }

        /// <summary>Forgets the army's level ranks, unit upgrades and skill shells.</summary>
        public void ClearArmy(Army inArmy)
        {
            PlayerPrefs.SetString(RANKS_KEY + inArmy, string.Empty);
            PlayerPrefs.SetString(UPGRADES_KEY + inArmy, string.Empty);
            PlayerPrefs.SetString(SHELLS_KEY + inArmy, string.Empty);
        }

        /// <summary>The first army is always open; any other once every level of the army before it has a rank.</summary>
        public bool IsArmyEnabled(Army inArmy)
        {
            // The army before is this army's value shifted right one bit; a result below RedAlert
            // means there is none, and the army is open.
            Army previous = (Army)((int)inArmy >> 1);
            if (previous < Army.RedAlert)
            {
                return true;
            }
            int levels = Armies.GetArmy(previous).Levels.Length;
            Rank[] ranks = GetLevelRanks(previous);
            // Enabled only when the stored ranks cover at least the previous army's level count
            // and none of the first that many is None; ranks beyond that count are not checked.
            return ranks.Length >= levels && Array.IndexOf(ranks, Rank.None, 0, levels) < 0;
        }

        public int GetPlaceSkillTipShows(Skill inSkill)
        {
            return PlayerPrefs.GetInt(SKILL_TIP_KEY + inSkill, 0);
        }

        public void SetPlaceSkillTipShows(Skill inSkill, int inShows)
        {
            PlayerPrefs.SetInt(SKILL_TIP_KEY + inSkill, inShows);
        }

        /// <summary>Remembers a purchase (by its signature) until it is consumed.</summary>
        public void AddPurchase(string inSignature)
        {
            // The bar goes before the signature, so once anything is added the stored text starts
            // with a bar; for example, adding a and then b gives "|a|b".
            PlayerPrefs.SetString(PURCHASES_KEY, PlayerPrefs.GetString(PURCHASES_KEY, string.Empty) + PURCHASES_SEPARATOR + inSignature);
        }

        public bool IsPurchased(string inSignature)
        {
            // The search starts at index 1 to skip the empty item before the first bar, so index 0
            // never counts as a match.
            return Array.IndexOf(getPurchases(), inSignature, 1) > 0;
        }

        public void RemovePurchase(string inSignature)
        {
            List<string> purchases = new List<string>(getPurchases());
            // If a signature was added twice, only its first copy is removed.
            int index = purchases.IndexOf(inSignature, 1);
            if (index > 0)
            {
                purchases.RemoveAt(index);
                // The leading empty item is kept, so joining restores the leading bar; for
                // example, removing a from "|a|b" stores "|b".
                PlayerPrefs.SetString(PURCHASES_KEY, string.Join(PURCHASES_SEPARATOR.ToString(), purchases.ToArray()));
            }
        }

        #endregion

        #region private methods

        /// <summary>The stored purchases; the first item is empty, each signature follows a separator.</summary>
        private string[] getPurchases()
        {
            return PlayerPrefs.GetString(PURCHASES_KEY, string.Empty).Split(PURCHASES_SEPARATOR);
        }

        private Dictionary<T, int> getValues<T>(string inKey)
        {
            Dictionary<T, int> values = new Dictionary<T, int>();
            foreach (string pair in split(PlayerPrefs.GetString(inKey, string.Empty)))
            {
                string[] parts = pair.Split(':');
                // Each pair is "id:value"; for example, "3:2" maps the enum member with value 3 to
                // 2, and a later pair with the same id replaces an earlier one.
                values[(T)Enum.ToObject(typeof(T), int.Parse(parts[0]))] = int.Parse(parts[1]);
            }
            return values;
        }

        private void setValue<T>(string inKey, T inItem, int inValue)
        {
            Dictionary<T, int> values = getValues<T>(inKey);
            // Overwrites or adds this one entry, then rewrites the whole list from the dictionary.
            values[inItem] = inValue;
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<T, int> pair in values)
            {
                // Convert.ToInt32 turns the enum key back into its underlying integer, matching
                // the parse in getValues.
                pairs.Add(Convert.ToInt32(pair.Key) + ":" + pair.Value);
            }
            PlayerPrefs.SetString(inKey, join(pairs));
        }

        private static string[] split(string inValue)
        {
            // Splitting drops empty items, so an empty stored string yields no entries.
            return inValue.Split(new char[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string join(List<string> inValues)
        {
            return string.Join(SEPARATOR.ToString(), inValues.ToArray());
        }

        #endregion
    }
}
