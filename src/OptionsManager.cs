/*
 * Reads and writes settings.txt in the settings directory as plain "key value" lines.
 * WriteConfigFile walks the public fields of OptionsData by reflection and writes each current
 * value from Globals.optionsData. ReadConfigFile starts from a new OptionsData and overrides only
 * the keys it knows, keeping the default when a key is missing or does not parse. Lookups ignore
 * case, so a field written as videoWidth is read back under videowidth.
 */
using System;
using System.IO;

namespace privalia
{
	/// <summary> Saves and loads the settings file. </summary>
	public static class OptionsManager
	{
		const string SETTINGSFILE = "settings.txt";

		/// <summary>
		/// Check whether a config file exists.
		/// </summary>
		/// <returns>
		/// If file was found.
		/// </returns>
		public static bool SettingsFileExists()
		{
			return File.Exists(System.IO.Path.Combine(StorageManager.GetSettingsDirectory(), SETTINGSFILE));
		}
		
		/// <summary>
		/// Find a key string in a zero-item-offset array of line strings, and returns its
		/// item index.
		/// </summary>
		/// <param name="rawlines">
		/// Array of line strings.
		/// </param>
		/// <param name="key">
		/// Key string.
		/// </param>
		/// <returns>
		/// Item index of line in array. -1 if not found.
		/// </returns>
		private static int FindKey(string[] rawlines, string key)
		{
			for (int i = 0; i < rawlines.Length; i++) {
				// Any run of spaces or tabs separates tokens, and the first token is the key.
				string[] tokens = rawlines[i].Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
				// A line without both a key and a value is logged and skipped on every lookup, so
				// it is reported once for each key searched.
				if (tokens.Length < 2) {
					//must have at least a key value pair
					Helpers.WriteLog(string.Format("*** OptionsManager: Invalid line: {0}", rawlines[i]));
					continue;
				}
				tokens[0] = tokens[0].Trim();
				// Keys match ignoring case, and if a key appears twice the first matching line
				// wins.
				if (string.Compare(tokens[0], key, true) == 0)
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// Gets a line in an array of line strings, formatted like "key value", and returns
		/// the raw value in string format.
		/// </summary>
		/// <param name="rawlines">
		/// Array of line strings.
		/// </param>
		/// <param name="key">
		/// Key string.
		/// </param>
		/// <returns>
		/// Raw value string.
		/// </returns>
		private static string GetRawValue(string[] rawlines, string key)
		{
			int index = FindKey(rawlines, key);
			if (index < 0) return null;
			
			//split according to spaces and tabs, and return the last component of array
			string raw = rawlines[index];
			int space = raw.IndexOf(' ');
			int tab = raw.IndexOf('\t');
			int splitAt;
			// FindKey returns only lines with at least two tokens, so a space or tab is always
			// found here. The value is everything after the first separator, trimmed:
			// "fullscreen\ttrue" gives "true", and "name a b" gives "a b".
			if (space >= 0 && tab >= 0)
				splitAt = Math.Min(space, tab);
			else if (space >= 0)
				splitAt = space;
			else
				splitAt = tab;
			
			string rawString = raw.Remove(0, splitAt);
			if (string.IsNullOrEmpty(rawString)) return null;
			return rawString.Trim();
		}
		
		/// <summary>
		/// Like GetConfigValue, but overloaded to int values.
		/// </summary>
		/// <param name="rawlines">
		/// Raw line array.
		/// </param>
		/// <param name="key">
		/// Key string.
		/// </param>
		/// <param name="value">
		/// Output value.
		/// </param>
		/// <returns>
		/// If the key was found.
		/// </returns>
		private static bool GetConfig_Int(string[] rawlines, string key, out int value)
		{
			value = 0;
			string rawValue = GetRawValue(rawlines, key);
			if (string.IsNullOrEmpty(rawValue)) return false;
			// A value that is not a whole number returns false with value 0, so callers fall back
			// to their default.
			return int.TryParse(rawValue, out value);
		}
		
		/// <summary>
		/// Like GetConfigValue, but overloaded to bool values.
		/// </summary>
		/// <param name="rawlines">
		/// Raw line array.
		/// </param>
		/// <param name="key">
		/// Key string.
		/// </param>
		/// <param name="value">
		/// Output value.
		/// </param>
		/// <returns>
		/// If the key was found.
		/// </returns>
		private static bool GetConfig_Bool(string[] rawlines, string key, out bool value)
		{
			value = false;
			string rawValue = GetRawValue(rawlines, key);
			// An empty value, or any text other than true or false in any case, leaves value false
			// and returns false.
			if (string.IsNullOrEmpty(rawValue)) return false;
			
			//"true" and "false" are both possible strings for bool values
			if (string.Compare(rawValue, "true", true) == 0)
				value = true;
			else if (string.Compare(rawValue, "false", true) == 0)
				value = false;
			else return false;
			
			return true;
		}

		/// <summary>
		/// Writes the options to disk.
		/// </summary>
		public static bool WriteConfigFile()
		{
			OptionsData blankData = new OptionsData();
			Type classType = blankData.GetType();
			// GetFields with no flags lists the public fields, so every public field of
			// OptionsData is written, and ReadConfigFile reads each back.
			System.Reflection.FieldInfo[] fis = classType.GetFields();
			string configOutput = string.Empty;
			for (int i = 0; i < fis.Length; i++) {
				string fieldName = fis[i].Name;
				// The written text comes from ToString, so bools appear as True or False, which
				// GetConfig_Bool accepts because it ignores case.
				string fieldValue = fis[i].GetValue(Globals.optionsData).ToString();
				configOutput += fieldName;
				// Names are padded with spaces to column 20 and always get at least one space:
				// "fullscreen" gets 10, and a 25-character name gets 1.
				int numSpaces = Math.Max(20 - fieldName.Length, 1);
				for (int s = 0; s < numSpaces; s++) {
					configOutput += ' ';
				}
				configOutput += string.Format("{0}\n", fieldValue);
			}
			string path = System.IO.Path.Combine(StorageManager.GetSettingsDirectory(), SETTINGSFILE);
			return Helpers.WriteTextFile(configOutput, path);
		}
		
		/// <summary>
		/// Opens the settings files and returns an OptionsData class.
		/// </summary>
		/// <returns>
		/// A <see cref="OptionsData"/>
		/// </returns>
		public static OptionsData ReadConfigFile()
		{
			string path = System.IO.Path.Combine(StorageManager.GetSettingsDirectory(), SETTINGSFILE);
			
			Helpers.WriteLog(string.Format("OptionsManager: loading settings: {0}", path));
			
			if (!File.Exists(path))
			{
				Helpers.WriteLog(string.Format("*** OptionsManager: Cannot find settings file: {0}", path));
				// A missing or empty file is replaced by writing the current Globals.optionsData,
				// and the caller gets those options back in both cases.
				WriteConfigFile();
				return Globals.optionsData;
			}
			
			string configLines = Helpers.GetFileContents(path);
			if (string.IsNullOrEmpty(configLines))
			{
				Helpers.WriteLog(string.Format("*** OptionsManager: Settings file empty: {0}", path));
				WriteConfigFile();
				return Globals.optionsData;
			}
			
			OptionsData result = new OptionsData();
			
			// Both CRLF and LF endings are accepted, blank lines are dropped, and each line is
			// trimmed before lookup.
			string[] lines = configLines.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < lines.Length; i++) {
				lines[i] = lines[i].Trim();
			}
			
			// Each read passes the value already in result as its fallback, so an absent or bad
			// entry keeps the OptionsData default.
			result.videoWidth = GetIntValue("videowidth", lines, result.videoWidth);
			result.videoHeight = GetIntValue("videoheight", lines, result.videoHeight);
			result.fullscreen = GetBoolValue("fullscreen", lines, result.fullscreen);
			result.vSync = GetBoolValue("vsync", lines, result.vSync);
			result.musicVolume = GetIntValue("musicvolume", lines, result.musicVolume);
			result.soundVolume = GetIntValue("soundvolume", lines, result.soundVolume);
			result.soundEnabled = GetBoolValue("soundenabled", lines, result.soundEnabled);
			result.screenPosX = GetIntValue("screenposx", lines, result.screenPosX);
			result.screenPosY  = GetIntValue("screenposy", lines, result.screenPosY);
			result.framelimit = GetIntValue("framelimit", lines, result.framelimit);
			result.playerCount = GetIntValue("playercount", lines, result.playerCount);
			result.isNetbookMode = GetBoolValue("isnetbookmode", lines, result.isNetbookMode);
			
			Helpers.WriteLog("OptionsManager: done loading settings.");
			
			return result;
		}
		
		private static bool GetBoolValue(string keyName, string[] rawlines, bool defaultValue)
		{
			bool val;
			if (GetConfig_Bool(rawlines, keyName, out val))
				return val;
			return defaultValue;
		}
		
		private static int GetIntValue(string keyName, string[] rawlines, int defaultValue)
		{
			int val;
			if (GetConfig_Int(rawlines, keyName, out val))
				return val;
			return defaultValue;
		}
	}
}
