using System;
using System.Collections.Generic;
using SFML.Graphics;


namespace privalia
{
    /// <summary>
    /// A named game setting with a fixed value; the Type is kept but never read.
    /// </summary>
    internal class GameParameter
    {
        string name;
        object defaultValue;
        Type type; // Not used for now

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        public string Name { get { return name; } }
        /// <summary>
        /// Gets the value for this game parameter.
        /// </summary>
        public object Value { get { return defaultValue; } }
        /// <summary>
        /// Builds a GameParameter.
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_defaultValue"></param>
        /// <param name="_type"></param>
        public GameParameter(Parm _name, object _defaultValue, Type _type)
        {
            // The lookup compares enum names as strings, so the name must match the Parm member
            // exactly.
            this.name = _name.ToString();
            this.defaultValue = _defaultValue;
            this.type = _type;
        }
    }
    /// <summary>
    /// Holds the built-in game parameters and the merged string table read from each content
    /// folder's manifest file.
    /// </summary>
    public static class ManifestManager
    {
        private const string FILENAME = @"manifest.txt";

        private static GameParameter[] parameters;
        /// <summary>
        /// Loads in game parameters.
        /// </summary>
        public static void LoadManifest()
        {
            // Set new parameters here:
            parameters = new []
             {
               new GameParameter(Parm.modname, "default mod", typeof(string)),
             new GameParameter(Parm.capturetime_unsupplied, 4, typeof(int)),
                    new GameParameter(Parm.capturetime_supplied, 10, typeof(int)),
                    new GameParameter(Parm.gridsize, 50, typeof(int)),
                    new GameParameter(Parm.warp_energycost, 5, typeof(int)),
                    new GameParameter(Parm.warp_moralecost, 80, typeof(int)),
                    new GameParameter(Parm.buildRadius, 750, typeof(int)),
                    new GameParameter(Parm.railgun_energycost, -5, typeof(int)),

                    new GameParameter(Parm.fleet_movespeed_min, 50, typeof(int)),
                    new GameParameter(Parm.fleet_movespeed_max, 150, typeof(int)),
                    new GameParameter(Parm.fleet_fleetsizescalar, 2000, typeof(int)),
                    new GameParameter(Parm.fleet_combatspeed, 20, typeof(int)),
                    new GameParameter(Parm.relay_diameter, 128, typeof(int)),
                    new GameParameter(Parm.supply_rupeecost, 0, typeof(int)),
                    new GameParameter(Parm.fleet_rupeecost, -5, typeof(int)),
                    new GameParameter(Parm.shipyard_energycost, -5, typeof(int)),
                    new GameParameter(Parm.catbird_energy_maintcost, -15, typeof(int)),
                    new GameParameter(Parm.planet_rupeeIncome, 2, typeof(int)),
                    new GameParameter(Parm.catbirdreal_energycost, 1000, typeof(int))
        };

    }
        /// <summary>
        /// Gets a parameter based on name.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public static object GetValue(Parm parameterName)
        {
            // LoadManifest must run first, or parameters is null.
            int parameterIndex = GetParameterIndex(parameterName);

            if (parameterIndex < 0)
            {
                Helpers.WriteLog(string.Format("Error: Manifest Manager cannot find parameteter \"{0}\"", parameterName));
                // A missing name logs and returns a boxed int 0, which fails a cast to string.
                return 0;
            }

            return parameters[parameterIndex].Value;
        }

        private static string[] strings;
        private static Dictionary<string, int> stringDictionary;

        /// <summary>
        /// Returns the index of a game parameter in the Parameters array.
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        static int GetParameterIndex(Parm parameterName)
        {
            string parsedParameter = parameterName.ToString();
            // Linear scan; the first match wins if a name appears twice.
            for (int i = 0; i < parameters.Length; i++)
            {
                if (string.Compare(parameters[i].Name, parsedParameter) == 0)
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// Retrieves a string based on a key.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string GetString(string keyName)
        {
            int index = Helpers.GetDictionaryIndex(keyName, stringDictionary);
            if (index < 0)
            {
                Helpers.WriteLog(string.Format("String not found: {0}", keyName));
                // Missing keys log and return an empty string, so text simply disappears on screen
                // instead of throwing.
                return string.Empty;
            }

            return strings[index];
        }

        /// <summary>
        /// Loads in the string assets. Was made to be like "asset manager" for now.
        /// </summary>
        public static void LoadAssets(string[] contentFolders)
        {
            // Load all strings.
            LoadStringAssets(contentFolders, out strings, out stringDictionary);
        }

        /// <summary>
        /// Later folders override earlier ones: a key already seen keeps its slot and takes the new
        /// value, so the indexes in the dictionary stay in step with the list.
        /// </summary>
        private static void LoadStringAssets(string[] contentFolders, out string[] assetArray, out Dictionary<string, int> assetDictionary)
        {
            assetArray = null;
            assetDictionary = new Dictionary<string, int>();
            int curLength = 0;
            List<string> assets = new List<string>();
            // Repeat the following for all content pipelines:
            for (int i = 0; i < contentFolders.Length; i++)
            {
                // Grab the text:
                string fileContents = Helpers.GetFileContents(
                    Helpers.ContentPath(new[] { contentFolders[i] }, FILENAME));

                string[] keys, values;
                // A folder with no file, or one that fails to parse, is skipped.
                if (!Helpers.GetKeyValues(fileContents, out keys, out values))
                    continue;
                int count = keys.Length;
                for (int j = 0; j < count; j++)
                {
                    int dictIndex = Helpers.GetDictionaryIndex(keys[j], assetDictionary);
                    // If it exists already, replace that value.  Else, insert it into the relevant areas.
                    if (dictIndex >= 0)
                    {
                        assets[dictIndex] = values[j];
                    }
                    else
                    {
                        assets.Add(values[j]);
                        // curLength always equals assets.Count before the add, so it is the new
                        // item's index.
                        assetDictionary.Add(keys[j], curLength);
                        curLength++;
                    }
                }
            }
            assetArray = assets.ToArray();
        }
    }
}
