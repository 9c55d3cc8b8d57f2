/*
 * Builds a playable level from its XML node. Attributes give the id, name, budgets, timing and
 * enemy army, and child elements fill the stages, restricted units, blockers, drops and skills.
 * During play, GenerateUnit turns elapsed level time into a stage and a time inside it. That
 * LevelStage then hands out enemy units from a jittered timeline it builds on demand. The Blockers
 * and Drops registries and the enemy army data must be loaded before a level is parsed, because
 * the child handlers look entries up there.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using Random = System.Random;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Drops;
using Bravelio.Entities.Blockers;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Utils;

using System.Xml;
using XmlAttribute = System.Xml.XmlAttribute;
using XmlNode = System.Xml.XmlNode;
using Bravelio.Entities;

#endregion

namespace Bravelio.Entities.Armies
{
    #region public class Level

    /// <summary>
    /// Equality, hashing and ordering all use id alone, so two levels with the same id count as
    /// equal even when their content differs.
    /// </summary>
    public class Level : IDisposable, ICloneable, IComparable
    {
        #region Level(...)

        /// <summary>
        /// Used only by Clone, which assigns every field itself.
        /// </summary>
        private Level()
        { }
        /// <summary>
        /// Absent attributes keep the field defaults (id -1, empty name, Army.Null, 0 for the
        /// numbers). A numeric attribute that is present but not an integer makes int.Parse throw
        /// FormatException.
        /// </summary>
        public Level(XmlNode inNode)
        {
            randomizer = new Random();

            XmlAttribute _id = inNode.Attributes["id"];
            if (_id != null)
            {
                id = int.Parse(_id.Value);
            }
            XmlAttribute _name = inNode.Attributes["name"];
            if (_name != null)
            {
                name = _name.Value;
            }
            XmlAttribute _front = inNode.Attributes["front"];
            if (_front != null)
            {
                front_src = _front.Value;
            }
            XmlAttribute _budget = inNode.Attributes["budget"];
            if (_budget != null)
            {
                initial_budget = int.Parse(_budget.Value);
            }
            XmlAttribute _generating = inNode.Attributes["gm"];
            if (_generating != null)
            {
                generating_money = int.Parse(_generating.Value);
            }
            XmlAttribute _fastLevel = inNode.Attributes["fl"];
            if (_fastLevel != null)
            {
                fast_level_time = int.Parse(_fastLevel.Value);
            }
            XmlAttribute _enemy = inNode.Attributes["army_id"];
            if (_enemy != null)
            {
                // The enemy army is read before any child element is parsed, because each
                // LevelStage created in onStageParsed looks its units up in this army.
                enemy_army = (Army)(int.Parse(_enemy.Value));
            }
            XmlAttribute _baseUpgradeLevel = inNode.Attributes["base_upgrade"];
            if (_baseUpgradeLevel != null)
            {
                base_upgrade_level = int.Parse(_baseUpgradeLevel.Value);
            }

            drops = new Dictionary<DropInfo, float>();
            blockers = new Dictionary<BlockerInfo, float[]>();
            stages = new List<LevelStage>();
            restrictedUnits = new List<Unit>();
            skills = new List<Skill>();

            // The tag array and handler array are paired by position: stg builds stages, urs
            // restricted units, b blockers, d drops and s skills.
            XmlParser.ParseXmlNode(inNode, new string[] { "stg", "urs", "b", "d", "s" },
                new XmlChildMatchDelegate[] { onStageParsed, onUnitRestrictionsParsed, onBlockerParsed, onDropParsed, onSkillParsed });

            // stages must be in ASC order
            stages.Sort();
        }

        #endregion

        #region variables

        int id = -1;
        string name = String.Empty;
        string front_src;
        int initial_budget;
        int generating_money;
        int fast_level_time;
        /// <summary>
        /// Used only for the drop rolls in Drops; Clone hands the same instance to the copy.
        /// </summary>
        Random randomizer;
        Army enemy_army = Army.Null;
        int base_upgrade_level;
        float enemyGenerateTime;

        /// <summary>
        /// Keys are the shared instances from the Blockers registry, so repeated nodes for one
        /// blocker collect all their positions, in file order, under one key.
        /// </summary>
        Dictionary<BlockerInfo, float[]> blockers;
        /// <summary>
        /// Each value is the chance, from the freq attribute, that the drop is picked on one read
        /// of Drops.
        /// </summary>
        Dictionary<DropInfo, float> drops;

        /// <summary>
        /// Sorted by stage id after parsing; getStageByTime walks the stages in this order.
        /// </summary>
        List<LevelStage> stages;
        List<Unit> restrictedUnits;
        List<Skill> skills;

        #endregion

        #region access

        public Army EnemyArmy
        {
            get { return enemy_army; }
        }
        public int EnemyBaseUpgradeLevel
        {
            get { return base_upgrade_level; }
        }
        public int Id
        {
            get { return id; }
        }
        public string Name
        {
            get { return name; }
        }
        public string FrontSrc
        {
            get { return front_src; }
        }
        /// <summary>
        /// Dictionary of BlockerInfo and float[] where float[] is a array of positions (0 is left, 1 is right)
        /// where blocker is located
        /// </summary>
        public Dictionary<BlockerInfo, float[]> BlockerPositionPairs
        {
            get { return blockers; }
        }
        /// <summary>
        /// Rolls every entry independently on each read, so two reads can return different sets. An
        /// entry is kept when NextDouble() &lt;= freq: freq 1 always passes, and freq 0.25 passes
        /// on about a quarter of reads.
        /// </summary>
        public DropInfo[] Drops
        {
            get
            {
                List<DropInfo> _drops = new List<DropInfo>();

                foreach (KeyValuePair<DropInfo, float> _drop in drops)
                {
                    if ((float)randomizer.NextDouble() <= _drop.Value)
                    {
                        _drops.Add(_drop.Key);
                    }
                }

                DropInfo[] _dropsArr = new DropInfo[_drops.Count];
                _drops.CopyTo(_dropsArr);
                return _dropsArr;
            }
        }
        public Skill[] Skills
        {
            get
            {
                Skill[] arr = new Skill[skills.Count];
                skills.CopyTo(arr, 0);
                return arr;
            }
        }
        public bool IsUnitRestricted(Unit inUnit)
        {
            return restrictedUnits.Contains(inUnit);
        }
        /// <summary>
        /// Collects each distinct Unit across stages in stage order and keeps the first UnitInfo
        /// seen, so its upgrade level comes from the earliest stage. Stage 1 {A×2} and stage 2
        /// {A×1, B×3} give [A from stage 1, B]. Unit.Null and non-positive counts are left out.
        /// </summary>
        public UnitInfo[] Units
        {
            get
            {
                List<UnitInfo> units = new List<UnitInfo>();

                foreach (LevelStage stage in stages)
                {
                    foreach (KeyValuePair<UnitInfo, int> stage_unit in stage.Units)
                    {
                        bool _isStored = false;
                        // ищем является ли юнит единичным
                        foreach (UnitInfo unit in units)
                        {
                            if (unit.Unit == stage_unit.Key.Unit)
                            {
                                _isStored = true;
                                break;
                            }
                        }
                        // если нет - сохраняем карточку юнита
                        if (!_isStored && stage_unit.Key.Unit != Unit.Null && stage_unit.Value > 0)
                        {
                            units.Add(stage_unit.Key);
                        }
                    }
                }
                UnitInfo[] _units = new UnitInfo[units.Count];

                units.CopyTo(_units, 0);

                return _units;
            }
        }

        #endregion

        #region public methods

        public override bool Equals(object obj)
        {
            Level _level = obj as Level;
            return _level != null && id == _level.id;
        }
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
        /// <summary>
        /// Returns -1 only when this id is smaller and 1 in every other case, equal ids included.
        /// The argument must be a Level or the cast throws.
        /// </summary>
        public int CompareTo(object inLevel)
        {
            if (id < ((Level)inLevel).Id)
            {
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// Stages are cloned with empty timelines, so the copy schedules its own spawns. The other
        /// collections are new containers that hold the same BlockerInfo, DropInfo and float[]
        /// objects, and the Random is shared.
        /// </summary>
        public object Clone()
        {
            return new Level()
                   {
                   	id = id,
                   	name = name,
                   	randomizer = randomizer,
                   	front_src = front_src,
                   	fast_level_time = fast_level_time,
                   	initial_budget = initial_budget,
                   	generating_money = generating_money,
                   	enemy_army = enemy_army,
                   	enemyGenerateTime = enemyGenerateTime,
                   	base_upgrade_level = base_upgrade_level,
                   	stages = stages.ConvertAll(s => s.Clone()),
                   	blockers = new Dictionary<BlockerInfo, float[]>(blockers),
                   	drops = new Dictionary<DropInfo, float>(drops),
                   	restrictedUnits = new List<Unit>(restrictedUnits),
                   	skills = new List<Skill>(skills)
                   };
        }
        /// <summary>
        /// Only randomizer, stages and blockers are cleared. Reading Units or calling GenerateUnit
        /// afterwards throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            randomizer = null;
            stages = null;
            blockers = null;
        }
        /// <summary>
        /// Returns the units of this level whose Unit value appears in no lower-id level of the
        /// player's current army. If level 1 has A and this level 3 has A and B, the result is [B].
        /// </summary>
        public UnitInfo[] GetNewUnits()
        {
            List<UnitInfo> newUnits = new List<UnitInfo>(Units);
            Level[] levels = PlayerInfo.Instance.CurrentArmy.Levels;

            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].Id < id)
                {
                    foreach (UnitInfo unit in levels[i].Units)
                    {
                        foreach (UnitInfo _unit in newUnits)
                        {
                            if (unit.Unit == _unit.Unit)
                            {
                                // The break leaves the inner foreach right after the list changed,
                                // since continuing to enumerate a modified List throws
                                // InvalidOperationException.
                                newUnits.Remove(_unit);
                                break;
                            }
                        }
                    }
                }
            }
            UnitInfo[] _unitsArr = new UnitInfo[newUnits.Count];
            newUnits.CopyTo(_unitsArr, 0);
            return _unitsArr;
        }
        /// <summary>
        /// Uses the same filter as GetNewUnits but compares Blocker values, returning the surviving
        /// keys of a copy of this level's blockers. The break after Remove likewise stops
        /// enumerating the dictionary that was just changed.
        /// </summary>
        public BlockerInfo[] GetNewBlockers()
        {
            Dictionary<BlockerInfo, float[]> newBlockers = new Dictionary<BlockerInfo, float[]>(blockers);
            Level[] levels = PlayerInfo.Instance.CurrentArmy.Levels;

            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].Id < id)
                {
                    foreach (KeyValuePair<BlockerInfo, float[]> blocker in levels[i].BlockerPositionPairs)
                    {
                        foreach (KeyValuePair<BlockerInfo, float[]> _blocker in newBlockers)
                        {
                            if (blocker.Key.Blocker == _blocker.Key.Blocker)
                            {
                                newBlockers.Remove(_blocker.Key);
                                break;
                            }
                        }
                    }
                }
            }
            BlockerInfo[] blockersArr = new BlockerInfo[newBlockers.Count];
            newBlockers.Keys.CopyTo(blockersArr, 0);
            return blockersArr;
        }
        /// <summary>
        /// Returns null when nothing in the current stage is due yet. The out value is the number
        /// of seconds until that stage's next scheduled spawn, or until the stage ends when none
        /// remain.
        /// </summary>
        public UnitInfo GenerateUnit(float inTime, out float inNextTime)
        {
            float _stageTime;
            LevelStage _stage = getStageByTime(inTime, out _stageTime);

            return _stage.GetUnit(_stageTime, out inNextTime);
        }
        public int GeneratingMoney
        {
            get { return generating_money; }
        }
        public int InitialBudget
        {
            get { return initial_budget; }
        }
        public int FastLevelTime
        {
            get { return fast_level_time; }
        }

        #endregion

        #region private methods

        void onStageParsed(XmlNode inNode)
        {
            LevelStage stage = new LevelStage(enemy_army, inNode);
            stages.Add(stage);
        }
        void onUnitRestrictionsParsed(XmlNode inNode)
        {
            XmlParser.ParseXmlNode(inNode, "u", onUnitRestrictionParsed);
        }
        void onUnitRestrictionParsed(XmlNode inNode)
        {
            XmlAttribute _id = inNode.Attributes["id"];
            if (_id != null)
            {
                Unit _unit = (Unit)(int.Parse(_id.Value));
                restrictedUnits.Add(_unit);
            }

        }
        /// <summary>
        /// The id attribute must be present. Ids missing from the Blockers registry are skipped
        /// silently, so Blockers.Initialize has to run before levels are parsed.
        /// </summary>
        void onBlockerParsed(XmlNode inNode)
        {
            XmlAttribute _attr = inNode.Attributes["id"];
            BlockerInfo _bInfo = Blockers.Blockers.GetBlocker((Blocker)(int.Parse(_attr.Value)));

            if (_bInfo != null)
            {
                _attr = inNode.Attributes["pos"];
                float _pos = 0;
                if (_attr != null)
                {
                    // Parsed with the invariant culture, so 0.5 reads the same on any locale; a
                    // missing or unparseable pos leaves 0.
                    float.TryParse(_attr.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out _pos);
                }

                // A repeated blocker grows its array by one: pos 0.2 followed by pos 0.8 gives
                // {0.2, 0.8}.
                if (blockers.ContainsKey(_bInfo))
                {
                    float[] positions = blockers[_bInfo];
                    float[] newPositions = new float[positions.Length + 1];
                    positions.CopyTo(newPositions, 0);
                    newPositions[positions.Length] = _pos;
                    blockers[_bInfo] = newPositions;
                }
                else
                {
                    blockers.Add(_bInfo, new float[] { _pos });
                }
            }
        }
        /// <summary>
        /// A missing id, freq or amount defaults to 0. The id must exist in the Drops registry,
        /// because the looked-up entry is cloned first. Setting Amount on that clone leaves the
        /// shared registry entry unchanged.
        /// </summary>
        void onDropParsed(XmlNode inNode)
        {
            XmlAttribute _attr = inNode.Attributes["id"];
            Drop _drop = _attr != null ? (Drop)(int.Parse(_attr.Value)) : 0;

            _attr = inNode.Attributes["freq"];
            float _freq = _attr != null ? float.Parse(_attr.Value, CultureInfo.InvariantCulture) : 0;

            _attr = inNode.Attributes["amount"];
            int _amount = _attr != null ? int.Parse(_attr.Value) : 0;

            DropInfo _dInfo = Bravelio.Entities.Drops.Drops.GetDrop(_drop);
            _dInfo = (DropInfo)_dInfo.Clone();
            _dInfo.Amount = _amount;

            // DropInfo keeps reference equality, so each fresh clone is a new key. Two nodes
            // naming the same drop become two entries that are rolled separately.
            if (drops.ContainsKey(_dInfo))
            {
                drops[_dInfo] = _freq;
            }
            else
            {
                drops.Add(_dInfo, _freq);
            }
        }
        void onSkillParsed(XmlNode inNode)
        {
            XmlAttribute _skillId = inNode.Attributes["id"];

            if (_skillId != null)
            {
                skills.Add((Skill)int.Parse(_skillId.Value));
            }
        }

        /// <summary>
        /// Maps level time to a stage and the time inside it by subtracting stage durations in
        /// order. With durations 10 (not looped), 20 and 30 (both looped), time 15 gives stage 2 at
        /// 5. Past the end, the overrun is reduced modulo the looped total (50) and only looped
        /// stages are walked: time 95 leaves 35, which gives stage 3 at 15.
        /// </summary>
        LevelStage getStageByTime(float inTime, out float inStageTime)
        {
            inStageTime = inTime;
            float _time = inTime;
            float _duration = 0;

            for (int i = 0; i < stages.Count; i++)
            {
                if (stages[i].Looped)
                {
                    _duration += stages[i].Duration;
                }
                _time -= stages[i].Duration;
                // The strict comparison sends a time that falls exactly on a boundary to the next
                // stage: with durations 10 and 20, time 10 gives stage 2 at 0.
                if (_time < 0)
                {
                    //appropriate stage was found, returning it...
                    return stages[i];
                }
                inStageTime = _time;
            }

            //если ни одна стэйдж подходящая не была, значит происходит лупинг уровней

            //инициализируем реальное время левела, которое приходится на луп. компенсируя позиции тут
            inStageTime = _time = _time % _duration;

            //с циклом по новой клепаем инфу
            for (int i = 0; i < stages.Count; i++)
            {
                if (stages[i].Looped)
                {
                    _time -= stages[i].Duration;
                    if (_time < 0)
                    {
                        //appropriate stage was found, returning it...
                        return stages[i];
                    }
                    inStageTime = _time;
                }
            }
            // Reached when no stage is looped or there are no stages. In that case _duration is 0,
            // the float remainder is NaN, and no NaN comparison is below zero.
            throw new Exception("Never error");
        }

        #endregion
    }

    #endregion

    #region class LevelStage

    /// <summary>
    /// One timed segment of a level's enemy wave, ordered by its id. Its timeline is built on first
    /// use and consumed as units are handed out.
    /// </summary>
    class LevelStage : IDisposable, IComparable
    {
        #region LevelStage(XmlNode)

        /// <summary>
        /// d is in whole seconds. loop goes through bool.Parse, which accepts true or false in any
        /// letter case and throws on anything else.
        /// </summary>
        public LevelStage(Army inEnemyArmy, XmlNode inNode)
        {
            randomizer = new Random();
            enemy_army = inEnemyArmy;

            XmlAttribute _attr = inNode.Attributes["id"];
            if (_attr != null)
            {
                id = int.Parse(_attr.Value);
            }
            _attr = inNode.Attributes["d"];
            if (_attr != null)
            {
                duration = int.Parse(_attr.Value);
            }
            _attr = inNode.Attributes["loop"];
            if (_attr != null)
            {
                isLooped = bool.Parse(_attr.Value);
            }

            units = new Dictionary<UnitInfo, int>();
            XmlParser.ParseXmlNode(inNode, "u", new XmlChildMatchDelegate(onUnitParsed));
        }
        #endregion

        #region variables

        /// <summary>
        /// Each spawn may move up to this fraction of its interval either way. At 0.5, consecutive
        /// spawns of one unit type can never swap places.
        /// </summary>
        const float DELAY_PRECISION = 0.5f; // min stage time distance coefficient
        
        int id = -1;
        int duration; // sec
        bool isLooped;
        /// <summary>
        /// Holds only entries with a positive count; each key is a clone of the army's UnitInfo.
        /// </summary>
        Dictionary<UnitInfo, int> units;    // unit_id - count

        /// <summary>
        /// Sorted ascending by spawn time, and entries are removed as they are handed out. It is
        /// null until the first GetUnit call and again in a fresh Clone.
        /// </summary>
        List<KeyValuePair<float, UnitInfo>> timeline;
        Random randomizer;
        Army enemy_army;

        #endregion

        #region access

        internal int Duration
        {
            get { return duration; }
        }
        public bool Looped
        {
            get { return isLooped; }
        }
        public Dictionary<UnitInfo, int> Units
        {
            get { return units; }
        }

        #endregion

        #region public methods

        public int CompareTo(object inStage)
        {
            if (id < ((LevelStage)inStage).id)
            {
                return -1;
            }
            return 1;
        }
        public void Dispose()
        {
            randomizer = null;
            units = null;
        }
        /// <summary>
        /// MemberwiseClone shares units, randomizer and the other fields with the original. Only
        /// the timeline is reset, so the two stages never consume each other's pending spawns.
        /// </summary>
        internal LevelStage Clone()
        {
            LevelStage clone = (LevelStage)MemberwiseClone();
            clone.timeline = null;
            return clone;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Unit ids unknown to the enemy army are skipped. The UnitInfo found is cloned, so the
        /// upgrade level set here stays off the army's own entry. An unparseable upgrade_id leaves
        /// level 0, and an amount of 0 or less keeps the unit out of the stage.
        /// </summary>
        void onUnitParsed(XmlNode inNode)
        {
            ArmyInfo _enemy = Armies.GetArmy(enemy_army);
            XmlAttribute _attr = inNode.Attributes["id"];
            UnitInfo _unit = _enemy.GetUnit((Unit)(int.Parse(_attr.Value)));

            if (_unit != null)
            {
                _unit = (UnitInfo)_unit.Clone();
                
                int _upLevel = 0;
                _attr = inNode.Attributes["upgrade_id"];
                if (_attr != null)
                {
                    int.TryParse(_attr.Value, out _upLevel);
                }
                _unit.UpgradeLevel = _upLevel;
                
                int _count = 0;
                _attr = inNode.Attributes["amount"];
                if (_attr != null)
                {
                    _count = int.Parse(_attr.Value);
                }

                if (_count > 0)
                {
                    units.Add(_unit, _count);
                }
            }
        }

        /// <summary>
        /// The timeline is rebuilt whenever it is empty, so after the last spawn is taken the next
        /// call schedules the whole set again. This is what lets a looped stage spawn on every
        /// pass. A stage without units always returns null.
        /// </summary>
        internal UnitInfo GetUnit(float inStageTime, out float inNextTime)
        {
            if (timeline == null || timeline.Count == 0)
            {
                //инициализация шаблона появления юнитов, спавнятся в случайном порядке в предзаданное время
                initializeTimeline();
            }

            for (int i = 0; i < timeline.Count; i++)
			{
                if (inStageTime > timeline[i].Key)
                {
                    UnitInfo _unit = timeline[i].Value;
                    // With spawns at 7.5, 15 and 22.5 and stage time 8, the first unit is returned
                    // and the wait is 15 - 8 = 7. Taking the last unit of a 30-second stage at
                    // time 23 gives 30 - 23 = 7. The wait is negative when further spawns are
                    // already due.
                    inNextTime = (i < timeline.Count - 1 ? timeline[i + 1].Key : duration) - inStageTime;
                    timeline.RemoveAt(i);
                    return _unit;
                }
			}
            // Nothing is due: at stage time 5 with the first spawn at 7.5, the wait is 2.5.
            inNextTime = (timeline.Count > 0 ? timeline[0].Key : duration) - inStageTime;
            return null;
        }

        /// <summary>
        /// Spreads each unit type's count n evenly. The interval is duration / (n + 1), and the
        /// i-th spawn sits at interval * i shifted randomly by less than half an interval. Duration
        /// 30 with n = 3 gives spawns near 7.5, 15 and 22.5, each within ±3.75. Each entry gets its
        /// own UnitInfo clone.
        /// </summary>
        void initializeTimeline()
        {
            timeline = new List<KeyValuePair<float, UnitInfo>>();

            foreach (KeyValuePair<UnitInfo, int> pair in units)
            {
                if (pair.Value > 0)
                {
                    float _interval = ((float)duration / ((float)pair.Value + 1));

                    for (int i = 1; i <= pair.Value; i++)
                    {
						float _time = _interval * i + _interval * ((float)randomizer.NextDouble() * 2 - 1) * DELAY_PRECISION;
                        timeline.Add(new KeyValuePair<float, UnitInfo>(_time, (UnitInfo)pair.Key.Clone()));
                    }
                }
            }
            timeline.Sort(new TimelineUnitsComparer());
        }

        #endregion
    }

    /// <summary>
    /// Orders timeline entries by ascending time; equal times return 1.
    /// </summary>
    class TimelineUnitsComparer : IComparer<KeyValuePair<float, UnitInfo>>
    {
        public int Compare(KeyValuePair<float, UnitInfo> inTimelineUnit1, KeyValuePair<float, UnitInfo> inTimelineUnit2)
        {
            if (inTimelineUnit1.Key < inTimelineUnit2.Key)
            {
                return -1;
            }
            return 1;
        }
    }

    #endregion
}
