/*
 * Collects the score of one level: money spent on units, created and killed units counted by type,
 * the kill bonus, drops summed by type, surviving units and the base's remaining health. Game
 * feeds it as money is generated, enemies die and the base is harmed, and the Balance and XP
 * properties derive totals from these counts.
 */
using System;
using System.Collections.Generic;
using Bravelio.Enums;
using Bravelio.Entities.Drops;

namespace Bravelio.Entities
{
    public class LevelStatistics : IDisposable
    {
        private int spentMoney;
        private Dictionary<Unit, int> createdUnits;
        private int killedUnitsBonus;
        private Dictionary<Unit, int> killedUnits;
        private Dictionary<Drop, int> drops;
        private int aliveUnits;
        private int aliveUnitsBonus;
        /// <summary>
        /// Starts at 1, full health, until BaseHarmed writes a new value.
        /// </summary>
        private float remainHealth = 1;

        public LevelStatistics()
        {
            createdUnits = new Dictionary<Unit, int>();
            killedUnits = new Dictionary<Unit,int>();
            drops = new Dictionary<Drop, int>();
        }

        public int Balance
        {
            get
            {
                // Balance is the alive bonus plus the kill bonus plus money drops minus money
                // spent, e.g. 30 + 50 + 20 - 40 gives 60; with no money drop that term is skipped.
                int balance = aliveUnitsBonus + killedUnitsBonus - spentMoney;
                if (drops.ContainsKey(Drop.Money)) balance += drops[Drop.Money];
                return balance;
            }
        }

        public int XP
        {
            get
            {
                // XP here is only the sum of XP drops, 0 when none were collected.
                if (drops.ContainsKey(Drop.XP)) return drops[Drop.XP];
                return 0;
            }
        }

        public void SetAliveUnits(int inUnits, int inBonus)
        {
            aliveUnits = inUnits;
            aliveUnitsBonus = inBonus;
        }

        public int SpentMoney
        {
            get{ return spentMoney; }
        }

        public void AddCreatedUnit(Unit inUnit, int inPrice)
        {
            // A new type starts at a count of 1 and later ones increment it, while the price is
            // added to spentMoney on every call.
            if (createdUnits.ContainsKey(inUnit))
            {
                createdUnits[inUnit]++;
            }
            else
            {
                createdUnits.Add(inUnit, 1);
            }
            spentMoney += inPrice;
        }

        public int GetCreatedUnits(Unit inUnit)
        {
            if (createdUnits.ContainsKey(inUnit))
            {
                return createdUnits[inUnit];
            }
            return 0;
        }

        public void AddKilledUnit(Unit inUnit, int inBonus)
        {
            if (killedUnits.ContainsKey(inUnit))
            {
                killedUnits[inUnit]++;
            }
            else
            {
                killedUnits.Add(inUnit, 1);
            }
            killedUnitsBonus += inBonus;
        }

        public int UnitsAliveBonus
        {
            get{ return aliveUnitsBonus; }
        }

        public int UnitsAlive
        {
            get{ return aliveUnits; }
        }

        public int UnitsKilledBonus
        {
            get { return killedUnitsBonus; }
        }

        public int UnitsKilled
        {
            get
            {
                // Sums the per-type kill counts, e.g. 3 of one type and 2 of another give 5.
                int result = 0;
                if (killedUnits != null)
                {
                    foreach (KeyValuePair<Unit, int> item in killedUnits)
                    {
                        result += item.Value;
                    }
                }
                return result;
            }
        }

        public float RemainHealth
        {
            get { return remainHealth; }
            set { remainHealth = value; }
        }

        public void AddDrop(DropInfo inDrop)
        {
            if (drops.ContainsKey(inDrop.Drop))
            {
                // Amounts of the same drop type accumulate into one total.
                drops[inDrop.Drop] += inDrop.Amount;
            }
            else
            {
                drops.Add(inDrop.Drop, inDrop.Amount);
            }
        }

        public void Dispose()
        {
            createdUnits = null;
            killedUnits = null;
            drops = null;
        }
    }
}
