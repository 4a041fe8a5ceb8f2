/*
 * Turns the game config and level JSON into a SlingoConfig. MiniJSON first parses the text into
 * nested Dictionary<string, object> and List<object> values, with numbers as long or double.
 * ParseConfig reads the top-level sections in a fixed order: symbol default values, patterns and
 * reel set templates must be in the config before the levels, because ParseLevel resolves symbols,
 * pattern ids and reel names against it. ParseMobileConfig and ParseConfig share ParseSettings,
 * which overwrites only the settings the JSON names. Parse, Dict and Get do the casts; a missing
 * required key, a wrong JSON type or an unknown enum name throws.
 */
namespace com.pellano.slingo.data
{
    using System;
    using System.Collections.Generic;
    using Facebook.MiniJSON;
    using com.pellano.slingo.data.cellItems;
    using com.pellano.slingo.data.objectives;
    using com.pellano.slingo.data.powerups;
    using com.pellano.slingo.engine.game;

    /// <summary>
    /// Reads the game config (Resources/Config/SlingoConfig.json), the mobile config and level JSON (also sent by the
    /// server for challenges) into a SlingoConfig. Symbols are written "12" (a number) or "SYM_COINS" (its default value)
    /// or "SYM_FREE_SPIN:2"; cells and coordinates are [x, y] (x the column); reels name a template of "ReelSets".
    /// </summary>
    public class ConfigParser
    {
        public SlingoConfig ParseConfig(string json)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(json);
            SlingoConfig conf = new SlingoConfig();
            // Settings in the game config are read first, so a later ParseMobileConfig on the same
            // object can overwrite them.
            ParseSettings(data, conf);

            // Keys are SymbolType names; these must be filled before any level is parsed, since
            // ParseSymbol falls back to them for symbols written without a value.
            foreach (KeyValuePair<string, object> kvp in Dict(data["SymbolDefaultValues"]))
            {
                conf.SymbolDefaultValues[Parse<SymbolType>(kvp.Key)] = Convert.ToInt32(kvp.Value);
            }
            foreach (KeyValuePair<string, object> kvp in Dict(data["Scores"]))
            {
                // Keys are ScoreType names; kinds left out read as 0 through ScoringData.
                conf.Scores[Parse<ScoreType>(kvp.Key)] = Convert.ToInt32(kvp.Value);
            }
            conf.MiniGameConfig = ParseMiniGameConfig(Dict(data["MiniGameConfig"]));

            foreach (KeyValuePair<string, object> kvp in Dict(data["Patterns"]))
            {
                Dictionary<string, object> pattern = Dict(kvp.Value);
                // The pattern id is the key and "cells" a list of [x, y] pairs; levels refer to
                // these ids, so they must exist before "Levels" below.
                PatternData patternData = new PatternData(kvp.Key, Parse<PatternType>(pattern["type"]));
                patternData.cellCoordinates = ParseCoordinates(pattern["cells"]);
                conf.Patterns[kvp.Key] = patternData;
            }
            foreach (KeyValuePair<string, object> kvp in Dict(data["ReelSets"]))
            {
                // Templates are stored raw and expanded per level by ParseReelSet, since "NUMBERS"
                // depends on each level's matrix columns.
                conf.ReelSets[kvp.Key] = (List<object>)kvp.Value;
            }

            foreach (KeyValuePair<string, object> kvp in Dict(data["Powerups"]))
            {
                Dictionary<string, object> powerup = Dict(kvp.Value);
                PowerupType type = Parse<PowerupType>(kvp.Key);
                // typeId defaults to the enum's own value, unlockLevel to empty and unlockType to
                // NoUnlock; Get<object> plus Convert accepts the long MiniJSON produces, which
                // Get<int> could not unbox.
                conf.Powerups[type] = new PowerupData(type, Convert.ToInt32(Get<object>(powerup, "typeId", (int)type)), 0, Get(powerup, "unlockLevel", string.Empty),
                    Parse<PowerupUnlockType>(Get(powerup, "unlockType", PowerupUnlockType.NoUnlock.ToString())));
            }
            conf.SelectDialogPowerups = ParseList<PowerupType>(data["SelectDialogPowerups"]);
            conf.PowerupDisplayPriority = ParseList<PowerupType>(data["PowerupDisplayPriority"]);

            foreach (KeyValuePair<string, object> kvp in Dict(data["Maps"]))
            {
                MapData map = new MapData();
                // Node ids are one letter then a number: a leading "G" marks a gate, any other
                // letter a level. Example: ["L4", "L5", "G2", "L6"] gives minLevel 4, minGate 2,
                // nodeCount 4, and maxLevel 6 when it starts below 4.
                foreach (object node in (List<object>)kvp.Value)
                {
                    string nodeId = (string)node;
                    int number = int.Parse(nodeId.Substring(1));
                    bool isGate = nodeId.StartsWith("G");
                    // A negative minimum means none seen yet, so the first gate or level number
                    // always replaces it.
                    if (isGate && (map.minGate < 0 || number < map.minGate)) map.minGate = number;
                    if (isGate && number > map.maxGate) map.maxGate = number;
                    if (!isGate && (map.minLevel < 0 || number < map.minLevel)) map.minLevel = number;
                    if (!isGate && number > map.maxLevel) map.maxLevel = number;
                    map.nodeCount++;
                    // Every node of every map goes into one flat list, which
                    // SlingoConfig.GetNextMapNodeId walks across map boundaries.
                    conf.MapNodes.Add(nodeId);
                }
                // Map keys must be numeric strings, or int.Parse throws.
                conf.MapData[int.Parse(kvp.Key)] = map;
            }
            foreach (KeyValuePair<string, object> kvp in Dict(data["Gates"]))
            {
                Dictionary<string, object> gate = Dict(kvp.Value);
                GateData gateData = new GateData();
                gateData.gateId = kvp.Key;
                // region is optional; the two costs and the first and last level ids are required
                // and throw KeyNotFoundException when missing.
                gateData.region = Get(gate, "region", string.Empty);
                gateData.premiumCost = Convert.ToInt32(gate["premiumCost"]);
                gateData.progressCost = Convert.ToInt32(gate["progressCost"]);
                gateData.firstLevel = (string)gate["firstLevel"];
                gateData.lastLevel = (string)gate["lastLevel"];
                conf.Gates[kvp.Key] = gateData;
            }

            // Levels come last because ParseLevel reads Patterns, ReelSets and SymbolDefaultValues
            // from conf; a later level with the same id replaces an earlier one.
            foreach (object level in (List<object>)data["Levels"])
            {
                LevelData levelData = ParseLevel(Dict(level), conf);
                conf.Levels[levelData.levelId] = levelData;
            }
            return conf;
        }

        /// <summary>
        /// Sets the mobile config values (GameServer, HeartFillIntervalMs, ids and urls, named as the SlingoConfig members)
        /// on the config; the whole object is kept as MobileData.
        /// </summary>
        public void ParseMobileConfig(string json, SlingoConfig conf)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(json);
            conf.MobileData = data;
            // When called after ParseConfig on the same object, a setting the mobile JSON leaves
            // out keeps the game config's value.
            ParseSettings(data, conf);
        }

        public LevelData ParseLevel(Dictionary<string, object> data, SlingoConfig conf)
        {
            LevelData level = new LevelData();
            level.levelId = (string)data["id"];
            // "id" is required; the level type defaults to 1 and theme, title, subTitle and
            // description to empty.
            level.levelType = Convert.ToInt32(Get<object>(data, "type", 1));
            level.themeId = Get(data, "theme", string.Empty);
            level.title = Get(data, "title", string.Empty);
            level.subTitle = Get(data, "subTitle", string.Empty);
            level.description = Get(data, "description", string.Empty);

            Dictionary<string, object> matrixData = Dict(data["matrix"]);
            // rows and cols are required; the matrix type defaults to CLASSIC.
            MatrixData matrix = new MatrixData(Convert.ToInt32(matrixData["rows"]), Convert.ToInt32(matrixData["cols"]));
            matrix.type = Convert.ToInt32(Get<object>(matrixData, "type", (int)MatrixType.CLASSIC));
            // ParseReelSet below reads matrix.MatrixColumnDefs, so the matrix is set up here
            // before any reels are parsed.
            matrix.ResetDefaultMatrixColumnDefs();
            matrix.VoidCells = ParseCoordinates(Get<object>(matrixData, "voids", new List<object>()));
            foreach (object item in Get(matrixData, "items", new List<object>()))
            {
                Dictionary<string, object> itemData = Dict(item);
                CellItem cellItem = ParseCellItem(itemData);
                // An item without "cell" gets the coordinate (-1, -1); a single [x, y] is wrapped
                // in a list so ParseCoordinates can read it.
                CellItemData cellItemData = new CellItemData(cellItem, itemData.ContainsKey("cell") ? ParseCoordinates(new List<object> { itemData["cell"] })[0] : new CellCoordinate(-1, -1));
                (cellItem is CellItemBlocker ? matrix.CellBlockers : matrix.CellRewards).Add(cellItemData);
            }
            level.matrix = matrix;

            // Each reel kind names a ReelSets template; a missing key gives an empty name, and a
            // name not in ReelSets gives a ReelSet without reels.
            level.reels = ParseReelSet(Get(data, "reels", string.Empty), conf, matrix);
            level.goldReels = ParseReelSet(Get(data, "goldReels", string.Empty), conf, matrix);
            level.bonusReels = ParseReelSet(Get(data, "bonusReels", string.Empty), conf, matrix);
            level.AvailableMiniGames = ParseList<MiniGameType>(Get<object>(data, "miniGames", new List<object>()));
            foreach (PowerupType powerupType in ParseList<PowerupType>(Get<object>(data, "powerups", new List<object>())))
            {
                level.powerups.Add(PowerupFactory.CreatePowerup(powerupType));
            }

            foreach (object objective in Get(data, "objectives", new List<object>()))
            {
                level.Objectives.Add(ParseObjective(Dict(objective), conf));
            }
            foreach (object star in Get(data, "stars", new List<object>()))
            {
                Dictionary<string, object> starData = Dict(star);
                // A star is an objective read from its own "type" and "value", wrapped with the
                // rewards its "rewards" list grants.
                RewardObjective rewardObjective = new RewardObjective(ParseObjective(starData, conf));
                foreach (object reward in Get(starData, "rewards", new List<object>()))
                {
                    Dictionary<string, object> rewardData = Dict(reward);
                    // The reward "type" is a RewardType name and "value" a required number.
                    rewardObjective.Rewards.Add(new RewardData(Parse<RewardType>(rewardData["type"]), Convert.ToInt32(rewardData["value"])));
                }
                level.Stars.Add(rewardObjective);
            }

            // the matrix patterns: the ones listed, or every full line of the matrix; then the patterns of the objectives
            List<PatternData> patterns = new List<PatternData>();
            if (matrixData.ContainsKey("patterns"))
            {
                foreach (object patternId in (List<object>)matrixData["patterns"])
                {
                    patterns.Add(conf.Patterns[(string)patternId]);
                }
            }
            else
            {
                foreach (PatternData pattern in conf.Patterns.Values)
                {
                    // Example: on a 5-column, 4-row matrix a 5-cell row qualifies, a 4-cell column
                    // does not (4 is not numCols), and a 5-cell pattern with a cell at y = 4 fails
                    // the bounds check.
                    if (pattern.patternType == PatternType.SLINGO && pattern.cellCoordinates.Count == matrix.numCols
                        && pattern.cellCoordinates.TrueForAll(cc => cc.x < matrix.numCols && cc.y < matrix.numRows))
                    {
                        patterns.Add(pattern);
                    }
                }
            }
            foreach (ObjectiveData objective in level.Objectives)
            {
                // An objective's pattern is added only when it is not already in the list, so a
                // listed pattern is not added twice.
                if (objective is PatternObjectiveData && !patterns.Contains(((PatternObjectiveData)objective).PatternData))
                {
                    patterns.Add(((PatternObjectiveData)objective).PatternData);
                }
            }
            foreach (PatternData pattern in patterns)
            {
                // Each pattern is deep-cloned, so the matrix never holds the PatternData objects
                // of conf.Patterns that other levels also use.
                matrix.patternSet.addPattern(pattern.DeepClone());
            }

            // Pest count and flip frequency default to 0 when absent.
            level.NumDevilkinPests = Convert.ToInt32(Get<object>(data, "pests", 0));
            level.DevilkinFlipFrequency = Convert.ToInt32(Get<object>(data, "pestFlipFrequency", 0));

            // Tutorial data is read only when "tutorials" exists; then "tutorialMatrix" is
            // required, "tutorialSpins" defaults to an empty list and the gold spins stay null
            // when absent.
            if (data.ContainsKey("tutorials"))
            {
                level.Tutorials = new List<TutorialData>();
                foreach (object tutorial in (List<object>)data["tutorials"])
                {
                    Dictionary<string, object> t = Dict(tutorial);
                    // The tutorial "id" may be a number or a string because of ToString; steps
                    // default to 1, checkpoint to false and frame to empty.
                    level.Tutorials.Add(new TutorialData(t["id"].ToString(), TutorialData.ParseTutorialType((string)t["type"]),
                        Convert.ToInt32(Get<object>(t, "steps", 1)), level.levelId, Get(t, "checkpoint", false), Get(t, "frame", string.Empty)));
                }
                level.TutorialMatrix = ParseTutorialMatrix((List<object>)data["tutorialMatrix"], conf);
                level.TutorialSpinResults = ParseSpinResults(Get(data, "tutorialSpins", new List<object>()), conf);
                level.TutorialGoldSpinResults = data.ContainsKey("tutorialGoldSpins") ? ParseSpinResults((List<object>)data["tutorialGoldSpins"], conf) : null;
            }
            return level;
        }

        protected void ParseSettings(Dictionary<string, object> data, SlingoConfig conf)
        {
            // Each setting falls back to the value already in conf, so absent keys change nothing;
            // a present value that isn't a string makes the cast in Get throw.
            conf.GameServer = Get(data, "GameServer", conf.GameServer);
            conf.HeartbeatUrl = Get(data, "HeartbeatUrl", conf.HeartbeatUrl);
            conf.HeartbeatText = Get(data, "HeartbeatText", conf.HeartbeatText);
            // Read as object and converted, so a long or a double from the JSON is accepted alike.
            conf.HeartFillIntervalMs = Convert.ToInt64(Get<object>(data, "HeartFillIntervalMs", conf.HeartFillIntervalMs));
            conf.BuildVersion = Get(data, "BuildVersion", conf.BuildVersion);
            conf.AdMobId = Get(data, "AdMobId", conf.AdMobId);
            conf.AdjustId = Get(data, "AdjustId", conf.AdjustId);
            conf.SupersonicId = Get(data, "SupersonicId", conf.SupersonicId);
            conf.CustomerServiceUrl = Get(data, "CustomerServiceUrl", conf.CustomerServiceUrl);
            conf.TermsOfUseUrl = Get(data, "TermsOfUseUrl", conf.TermsOfUseUrl);
            conf.UpdateLink = Get(data, "UpdateLink", conf.UpdateLink);
            conf.StartNis = Get(data, "StartNis", conf.StartNis);
            conf.EndNis = Get(data, "EndNis", conf.EndNis);
        }

        protected MiniGameConfig ParseMiniGameConfig(Dictionary<string, object> data)
        {
            MiniGameConfig config = new MiniGameConfig();
            // MaxGames keeps the MiniGameConfig default when absent; every restricted spin entry
            // must be numeric.
            config.MaxGames = Convert.ToInt32(Get<object>(data, "MaxGames", config.MaxGames));
            foreach (object spin in Get(data, "MiniGameRestrictedSpins", new List<object>()))
            {
                config.MiniGameRestrictedSpins.Add(Convert.ToInt32(spin));
            }
            // Only the COINS mini game has settings here; fields left out keep
            // MiniGameDevilCoinData's defaults.
            if (data.ContainsKey("COINS"))
            {
                Dictionary<string, object> coins = Dict(data["COINS"]);
                MiniGameDevilCoinData devilCoin = new MiniGameDevilCoinData();
                devilCoin.MaxDevils = Convert.ToInt32(Get<object>(coins, "MaxDevils", devilCoin.MaxDevils));
                devilCoin.WinOdds = Convert.ToSingle(Get<object>(coins, "WinOdds", devilCoin.WinOdds));
                devilCoin.MaxWinOdds = Convert.ToSingle(Get<object>(coins, "MaxWinOdds", devilCoin.MaxWinOdds));
                devilCoin.LosingModifier = Convert.ToSingle(Get<object>(coins, "LosingModifier", devilCoin.LosingModifier));
                config.MiniGames[MiniGameType.COINS] = devilCoin;
            }
            return config;
        }

        protected ObjectiveData ParseObjective(Dictionary<string, object> data, SlingoConfig conf)
        {
            // The value is passed as text whatever its JSON type, so a number 3 arrives as "3".
            return ObjectiveFactory.Create(Parse<ObjectiveType>(data["type"]), data["value"].ToString(), conf);
        }

        protected CellItem ParseCellItem(Dictionary<string, object> data)
        {
            CellItemType type = Parse<CellItemType>(data["type"]);
            // The value defaults to 0 and is read as a float.
            float value = Convert.ToSingle(Get<object>(data, "value", 0));
            // MYSTERY is checked first: its "outcomes" are parsed recursively and each is cast to
            // CellItemReward.
            if (type == CellItemType.MYSTERY)
            {
                List<CellItemReward> outcomes = new List<CellItemReward>();
                foreach (object outcome in (List<object>)data["outcomes"])
                {
                    outcomes.Add((CellItemReward)ParseCellItem(Dict(outcome)));
                }
                return new CellItemMysteryReward(outcomes);
            }
            // A type counts as a blocker when its enum name starts with "BLK_"; every other type
            // becomes a plain reward.
            if (type.ToString().StartsWith("BLK_"))
            {
                return new CellItemBlocker(type, value);
            }
            return new CellItemReward(type, value);
        }

        // A reel set from a template of "ReelSets": the same weighted symbol sets on every reel, "NUMBERS" standing for
        // every number of the reel's column (weight each).
        protected ReelSet ParseReelSet(string name, SlingoConfig conf, MatrixData matrix)
        {
            ReelSet reelSet = new ReelSet();
            if (!conf.ReelSets.ContainsKey(name))
            {
                return reelSet;
            }

            // One ReelData per matrix column, each built from the same template; only the NUMBERS
            // entries differ by column.
            for (int col = 0; col < matrix.numCols; col++)
            {
                ReelData reel = new ReelData();
                foreach (object set in conf.ReelSets[name])
                {
                    Dictionary<string, object> setData = Dict(set);
                    SymbolSet symbolSet = new SymbolSet();
                    foreach (KeyValuePair<string, object> kvp in Dict(setData["symbols"]))
                    {
                        // Example: column numbers "1", "2", "3" with {"NUMBERS": 10, "SYM_JOKER":
                        // 2} give weight 10 to each of 1, 2 and 3 and weight 2 to a joker with its
                        // default value. SymbolData compares by type and value, so a symbol
                        // written twice in one set keeps the last weight.
                        if (kvp.Key == "NUMBERS")
                        {
                            foreach (string number in matrix.MatrixColumnDefs[col])
                            {
                                symbolSet.symbolWeights[new SymbolData(SymbolType.SYM_NUMBER, int.Parse(number))] = Convert.ToInt32(kvp.Value);
                            }
                        }
                        else
                        {
                            symbolSet.symbolWeights[ParseSymbol(kvp.Key, conf)] = Convert.ToInt32(kvp.Value);
                        }
                    }
                    // "weight" is this symbol set's weight on the reel and is required.
                    reel.addSymbolSet(symbolSet, Convert.ToInt32(setData["weight"]));
                }
                reelSet.reels.Add(reel);
            }
            return reelSet;
        }

        // The scripted card of a tutorial: rows of symbols, top to bottom.
        protected CellSet ParseTutorialMatrix(List<object> rows, SlingoConfig conf)
        {
            // The width comes from the first row; a shorter later row throws when indexed, and a
            // longer one has its extra symbols ignored.
            int numCols = ((List<object>)rows[0]).Count;
            CellSet cellSet = new CellSet(numCols, rows.Count);
            for (int y = 0; y < rows.Count; y++)
            {
                List<object> row = (List<object>)rows[y];
                for (int x = 0; x < numCols; x++)
                {
                    Cell cell = new Cell(x, y);
                    // x is the column and y the row, with row 0 being the first listed; ToString
                    // lets a row mix JSON numbers and symbol strings.
                    cell.symbol = new MatrixSymbol(ParseSymbol(row[x].ToString(), conf));
                    cellSet.addCell(cell);
                }
            }
            return cellSet;
        }

        protected List<SpinResultData> ParseSpinResults(List<object> spins, SlingoConfig conf)
        {
            List<SpinResultData> results = new List<SpinResultData>();
            foreach (object spin in spins)
            {
                List<object> symbols = (List<object>)spin;
                SymbolData[] reelResults = new SymbolData[symbols.Count];
                for (int i = 0; i < symbols.Count; i++)
                {
                    // One symbol per reel; ToString lets a spin mix JSON numbers and symbol
                    // strings.
                    reelResults[i] = ParseSymbol(symbols[i].ToString(), conf);
                }
                results.Add(new SpinResultData(reelResults));
            }
            return results;
        }

        protected SymbolData ParseSymbol(string symbol, SlingoConfig conf)
        {
            int number;
            // Numbers are tried first: Enum.Parse also accepts numeric strings, so "12" would
            // otherwise become SymbolType value 12 rather than the number 12.
            if (int.TryParse(symbol, out number))
            {
                return new SymbolData(SymbolType.SYM_NUMBER, number);
            }

            string[] parts = symbol.Split(':');
            SymbolType type = Parse<SymbolType>(parts[0]);
            // Examples: "SYM_FREE_SPIN:2" gives value 2; "SYM_COINS" gives its SymbolDefaultValues
            // entry, or 0 if none is configured.
            int value = parts.Length > 1 ? int.Parse(parts[1]) : (conf.SymbolDefaultValues.ContainsKey(type) ? conf.SymbolDefaultValues[type] : 0);
            return new SymbolData(type, value);
        }

        protected List<CellCoordinate> ParseCoordinates(object cells)
        {
            List<CellCoordinate> coordinates = new List<CellCoordinate>();
            foreach (object cell in (List<object>)cells)
            {
                List<object> xy = (List<object>)cell;
                // Each cell is an [x, y] list with x the column; elements after the second are
                // ignored.
                coordinates.Add(new CellCoordinate(Convert.ToInt32(xy[0]), Convert.ToInt32(xy[1])));
            }
            return coordinates;
        }

        protected List<T> ParseList<T>(object names)
        {
            List<T> list = new List<T>();
            foreach (object name in (List<object>)names)
            {
                list.Add(Parse<T>(name));
            }
            return list;
        }

        protected static T Parse<T>(object name)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException on an unknown name; a
            // value that isn't a string fails the cast.
            return (T)Enum.Parse(typeof(T), (string)name);
        }

        protected static Dictionary<string, object> Dict(object value)
        {
            // A value that isn't a JSON object throws InvalidCastException.
            return (Dictionary<string, object>)value;
        }

        protected static T Get<T>(Dictionary<string, object> data, string key, T defaultValue)
        {
            // A missing key or a JSON null gives the default; otherwise the value is cast straight
            // to T. Numeric reads therefore go through Get<object> and Convert, because a boxed
            // long can't be unboxed as int.
            return data.ContainsKey(key) && data[key] != null ? (T)data[key] : defaultValue;
        }
    }
}
