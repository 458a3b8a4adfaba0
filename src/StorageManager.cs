using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Window;
using SFML.Graphics;
using SFML.System;
using SFML.Audio;
using System.IO;
using System.Net;

namespace privalia
{
    public static class StorageManager
    {
        private static readonly string PROFILEFILENAME = "profile.dat";

        public static readonly string PROFILEDIR = "profiles";
        private static readonly string SAVESUFFIX = ".sav";
        public static readonly string AUTOSAVEPREFIX = "autosave";

        /// <summary>
        /// Base directory for user mods. Mods are downloaded or created by the user and stored in here.
        /// </summary>
        public static readonly string MODDIR = "mods";

        /// <summary>
        /// The main file for a mod. This file is copied when a user creates a new mod.
        /// </summary>
        public static readonly string MODFILE = "manifest.txt";

        private static string SETTINGSDIRECTORY
        {
            get
            {
                return GAMEDIR;
            }
        }

        private static readonly string GAMEDIR = "privalia";

        #region METHODS

        /// <summary>
        /// Deletes folder with the given name inside the main save folder.
        /// All files are removed too, so be very sure that you want to delete this!
        /// </summary>
        /// <param name="directoryName"></param>
        public static bool DeleteFolder(string directoryName)
        {
            string dir = Path.Combine(GetSettingsDirectory(), directoryName);
            if (!Directory.Exists(dir))
            {
                return false;
            }

            try
            {
                Directory.Delete(dir, true);
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Return an array of creation dates in string format.
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        public static string[] GetFileCreationDates(string[] fileNames)
        {
            string[] fileDates = new string[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                try
                {
                    FileInfo info = new FileInfo(fileNames[i]);
                    fileDates[i] = String.Format("{0} {1}, {2}", Helpers.GetMonthNameShort(info.CreationTime.Month), info.CreationTime.Day, info.CreationTime.Year);
                }
                catch
                {
                    fileDates[i] = String.Empty;
                }
            }

            return fileDates;
        }

        public static DateTime[] GetFileDateTime(string[] fileNames)
        {
            DateTime[] fileDates = new DateTime[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                try
                {
                    FileInfo info = new FileInfo(fileNames[i]);
                    fileDates[i] = info.LastWriteTime;
                }
                catch
                {
                }
            }

            return fileDates;
        }

        public static string GetFileDateRaw(string filename)
        {
            try
            {
                FileInfo info = new FileInfo(filename);
                return info.LastWriteTime.ToShortDateString();
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Return an array of creation times in string format.
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        public static string[] GetFileTimes(string[] fileNames)
        {
            string[] fileTimes = new string[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                FileInfo info = new FileInfo(fileNames[i]);
                fileTimes[i] = info.LastWriteTime.ToShortTimeString();
            }

            return fileTimes;
        }

        /// <summary>
        /// Return an array of cleaned campaign names (no .sav suffix).
        /// </summary>
        /// <param name="fileNames">An array of all save files.</param>
        /// <param name="profileName">The name of the profile. This will be ignored.</param>
        /// <returns></returns>
        public static string[] GetCleanCampaignNames(string[] fileNames, string profileName)
        {
            //Copy the names from the original array.
            string[] fileList = new string[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                fileList[i] = fileNames[i];
            }

            //Remove the folder path. In effect, this returns the filename itself.
            for (int i = 0; i < fileList.Length; i++)
            {
                fileList[i] = Path.GetFileName(fileList[i]);
            }

            //Remove the suffix.
            for (int i = 0; i < fileList.Length; i++)
            {
                fileList[i] = fileList[i].Remove(fileList[i].Length - SAVESUFFIX.Length, SAVESUFFIX.Length);
            }

            return fileList;
        }

        private static bool SaveFileExists(string[] fileArray, string candidateName)
        {
            for (int i = 0; i < fileArray.Length; i++)
            {
                if (String.Compare(fileArray[i], candidateName, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        #region OPTIONS_DATA

        public static OptionsData LoadOptions()
        {
            return new OptionsData();
        }

        #endregion

        #region PROFILE_DATA

        /// <summary>
        /// Save a profile to disk. Returns boolean success.
        /// </summary>
        public static bool SaveProfile(ProfileData data)
        {
            return SerializeObject(Path.Combine(PROFILEDIR, data.name), PROFILEFILENAME, data);
        }

        /// <summary>
        /// Load a specific profile. Returns null if not found.
        /// </summary>
        public static ProfileData LoadProfile(string profileName)
        {
            DataFormat data = DeSerializeObject(Path.Combine(PROFILEDIR, profileName), PROFILEFILENAME);
            if (data == null)
            {
                return null;
            }
            else
            {
                return (ProfileData)data;
            }
        }

        /// <summary>
        /// Return a profile by creation or modified date. Null on none.
        /// </summary>
        public static ProfileData LoadLatestProfile()
        {
            CreateSettingsDirectory(PROFILEDIR);

            string[] list = GetProfileArray();
            if (list == null)
            {
                return null;
            }

            if (list.Length <= 0)
            {
                return null;
            }

            for (int i = list.Length - 1; i >= 0; i--)
            {
                ProfileData profile = LoadProfile(list[i]);
                if (profile != null)
                {
                    return profile;
                }
            }

            return null;
        }

        public static string[] GetProfileArray()
        {
            string[] fileNames;

            try
            {
                fileNames = Directory.GetDirectories(Path.Combine(GetSettingsDirectory(), PROFILEDIR));
            }
            catch
            {
                return null;
            }

            //Cull any incomplete profiles.
            List<string> fileList = new List<string>();
            for (int i = 0; i < fileNames.Length; i++)
            {
                fileList.Add(fileNames[i]);
            }

            for (int i = fileList.Count - 1; i >= 0; i--)
            {
                string fullFile = Path.Combine(fileList[i], PROFILEFILENAME);
                if (!File.Exists(fullFile))
                {
                    fileList.RemoveAt(i);
                }
            }

            fileNames = fileList.ToArray();
            if (fileNames.Length <= 0)
            {
                return null;
            }

            DateTime[] FileTime = new DateTime[fileNames.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                FileInfo info = new FileInfo(Path.Combine(fileNames[i], PROFILEFILENAME));
                FileTime[i] = info.LastWriteTime;
            }

            Array.Sort(FileTime, fileNames);

            for (int i = 0; i < fileNames.Length; i++)
            {
                fileNames[i] = Path.GetFileName(fileNames[i]);
            }

            return fileNames;
        }

        #endregion

        #region MODS

        /// <summary>
        /// Creates a mod directory (no manifest). May return false.
        /// </summary>
        /// <param name="modName"></param>
        /// <returns></returns>
        public static bool CreateModDir(string modName)
        {
            try
            {
                CreateSettingsDirectory(MODDIR);
                string modsPath = Path.Combine(GetSettingsDirectory(), MODDIR);
                string fullPath = Path.Combine(modsPath, modName);
                if (!IsInsideFolder(modsPath, fullPath))
                {
                    return false;
                }

                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool CopyBaseModFile(string modName)
        {
            try
            {
                string sourceFile = Helpers.ContentPath(new string[] { "base", "data" }, MODFILE);
                string destFile = Path.Combine(modName, MODFILE);

                if (!File.Exists(sourceFile))
                {
                    return false;
                }

                if (!File.Exists(destFile))
                {
                    File.Copy(sourceFile, destFile);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static void CreateExampleMod()
        {
            CreateSettingsDirectory(MODDIR);
            string exampleDir = Path.Combine(Path.Combine(GetSettingsDirectory(), MODDIR), "example_mod");

            try
            {
                if (!Directory.Exists(exampleDir))
                {
                    Directory.CreateDirectory(exampleDir);
                }
            }
            catch
            {
            }

            try
            {
                string exampleSourceFile = Helpers.ContentPath(new string[] { "base", "data" }, MODFILE);
                string exampleDestFile = Path.Combine(exampleDir, MODFILE);
                if (!File.Exists(exampleSourceFile))
                {
                    return;
                }

                if (!File.Exists(exampleDestFile))
                {
                    File.Copy(exampleSourceFile, exampleDestFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Return a list of mod names, based on their manifests. 
        /// </summary>
        /// <returns></returns>
        public static string[] GetModArray()
        {
            CreateSettingsDirectory(MODDIR);

            string dirPath = Path.Combine(GetSettingsDirectory(), MODDIR);

            string[] dirList = Directory.GetDirectories(dirPath);
            List<string> fileList = new List<string>();
            for (int i = 0; i < dirList.Length; i++)
            {
                fileList.Add(dirList[i]);
            }

            for (int i = fileList.Count - 1; i >= 0; i--)
            {
                string fullFile = Path.Combine(fileList[i], MODFILE);
                if (!File.Exists(fullFile))
                {
                    fileList.RemoveAt(i);
                }
            }

            //Sort (Windows Explorer style)
            fileList.Sort();
            return fileList.ToArray();
        }

        public static string GetModFullPath(string modName)
        {
            return Path.Combine(StorageManager.GetSettingsDirectory(), Path.Combine(StorageManager.MODDIR, modName));
        }

        /// <summary>
        /// Downloads a mod by its given name, if it exists. May throw an exception if there are network connection problems.
        /// </summary>
        /// <param name="modName"></param>
        public static bool DownloadMod(string modName, DownloadStringCompletedEventHandler doneEvent)
        {
            string website = String.Format("http://downloads.example/game/mods/{0}.txt", modName);
            Uri downloadLink = new Uri(website);

            try
            {
                WebClient client = new WebClient();
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(doneEvent);
                client.DownloadStringAsync(downloadLink);
                return true;
            }
            catch
            {
            }

            return false;
        }

        public static string DownloadMod(string modName)
        {
            string website = String.Format("http://downloads.example/game/mods/{0}.txt", modName);
            Uri downloadLink = new Uri(website);

            try
            {
                WebClient client = new WebClient();
                return client.DownloadString(downloadLink);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Writes the manifest file of the given mod, creating its folders if needed. Returns boolean success.
        /// </summary>
        /// <param name="modName"></param>
        /// <param name="rawContent"></param>
        public static bool SaveModFile(string modName, string rawContent)
        {
            if (!Directory.Exists(GetSettingsDirectory()))
            {
                StorageManager.CreateSettingsDirectory(null);
            }

            string mods = Path.Combine(GetSettingsDirectory(), MODDIR);
            if (!Directory.Exists(mods))
            {
                StorageManager.CreateSettingsDirectory(mods);
            }

            string fullModDir = Path.Combine(mods, modName);
            if (!IsInsideFolder(mods, fullModDir))
            {
                return false;
            }

            if (!Directory.Exists(fullModDir))
            {
                StorageManager.CreateSettingsDirectory(fullModDir);
            }

            return Helpers.WriteTextFile(rawContent, Path.Combine(fullModDir, MODFILE));
        }

        /// <summary>
        /// Returns true if the given path lies below the given base folder.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            try
            {
                string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Manages the creation of a subdirectory for saving and loading data. Returns true if the operation succeeded.
        /// </summary>
        /// <param name="subdirectory"></param>
        public static bool CreateSettingsDirectory(string subdirectory)
        {
            string path = GetSettingsDirectory();

            if (subdirectory != null)
            {
                try
                {
                    path = Path.Combine(path, subdirectory);
                }
                catch (Exception e)
                {
                    string msg = String.Format("Folder name has invalid characters: {0}\n\n{1}", subdirectory, e.Message);
                    Helpers.ErrorReport(msg);
                    return false;
                }
            }

            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch
                {
                    string msg = String.Format("Failed to create save folder: {0}", path);
                    Helpers.ErrorReport(msg);
                    return false;
                }
            }

            return true;
        }

        public static string GetSettingsDirectory()
        {
            string wd = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            wd = Path.Combine(wd, "My Games");

            if (!Directory.Exists(wd))
            {
                Directory.CreateDirectory(wd);
            }

            wd = Path.Combine(wd, SETTINGSDIRECTORY);

            if (!Directory.Exists(wd))
            {
                Directory.CreateDirectory(wd);
            }

            return wd;
        }

        #region SERIAL_IO

        /// <summary>
        /// Save data to a serialized format. Returns false if fails for any reason.
        /// </summary>
        /// <param name="subdirectory"></param>
        /// <param name="filename"></param>
        /// <param name="objectToSerialize"></param>
        private static bool SerializeObject(string subdirectory, string filename, DataFormat objectToSerialize)
        {
            //Make sure directory exists; create it if not.
            CreateSettingsDirectory(subdirectory);

            if (subdirectory != null)
            {
                try
                {
                    filename = Path.Combine(subdirectory, filename);
                }
                catch (Exception e)
                {
                    string msg = String.Format("Folder name has invalid characters: {0}\n\n{1}", subdirectory, e.Message);
                    Helpers.ErrorReport(msg);
                    return false;
                }
            }

            string path = Path.Combine(GetSettingsDirectory(), filename);

            try
            {
                using (Stream stream = File.Open(path, FileMode.Create))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    binaryFormatter.Serialize(stream, objectToSerialize);
                }
            }
            catch
            {
                //Failed to save data because the user may not have access. The user won't see this, 
                //because failure to save due to missing write access.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reconstitutes a class from a serialized file. Returns null if fails/does not exist.
        /// </summary>
        /// <param name="filename"></param>
        private static DataFormat DeSerializeObject(string subdirectory, string filename)
        {
            CreateSettingsDirectory(subdirectory);

            if (subdirectory != null)
            {
                filename = Path.Combine(subdirectory, filename);
            }

            string path = Path.Combine(GetSettingsDirectory(), filename);

            if (!File.Exists(path))
            {
                return null;
            }

            DataFormat objectToSerialize = null;

            try
            {
                using (FileStream stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    objectToSerialize = (DataFormat)binaryFormatter.Deserialize(stream);
                }
            }
            catch
            {
                return null;
            }

            return objectToSerialize;
        }

        #endregion

        #endregion
    }
}
