/*
 * Shared helpers used across the game: random numbers, clamps and lerps, transitions measured in
 * milliseconds, angle and distance maths, neighbour offsets, logging to log.txt in the settings
 * folder (and to Globals.debugMessages once Globals.Initialize has run), error reports, the
 * crash-report e-mail, text files, content paths and the parsing of the key/value and
 * "name { ... }" text formats.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using SFML.Graphics;
using SFML.System;

namespace privalia
{
    public static class Helpers
    {
        const string LOGFILE = "log.txt";

        /// <summary> Replaced by ScreenManager's constructor. </summary>
        public static Random random = new Random();

        /// <summary> The four cross offsets: up, left, right, down. </summary>
        public static readonly Vector2i[] surroundingFourway = {
            new Vector2i(0, -1), new Vector2i(-1, 0), new Vector2i(1, 0), new Vector2i(0, 1) };

        /// <summary> The eight neighbours of a tile. </summary>
        public static readonly Vector2i[] surroundingEightway = {
            new Vector2i(-1, -1), new Vector2i(0, -1), new Vector2i(1, -1),
            new Vector2i(-1, 0), new Vector2i(1, 0),
            new Vector2i(-1, 1), new Vector2i(0, 1), new Vector2i(1, 1) };

        /// <summary> The eight neighbours of a tile and the tile itself. </summary>
        public static readonly Vector2i[] surroundingNineway = {
            new Vector2i(-1, -1), new Vector2i(0, -1), new Vector2i(1, -1),
            new Vector2i(-1, 0), new Vector2i(0, 0), new Vector2i(1, 0),
            new Vector2i(-1, 1), new Vector2i(0, 1), new Vector2i(1, 1) };

        #region random numbers and maths

        /// <summary> The upper bound is exclusive. </summary>
        public static int RandInt(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float RandFloat()
        {
            return (float)random.NextDouble();
        }

        public static float RandFloat(float min, float max)
        {
            return min + (max - min) * (float)random.NextDouble();
        }

        /// <summary> Clamps to 0..1. </summary>
        public static float Clamp(float value)
        {
            return Clamp(value, 0, 1);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static float Lerp(float start, float end, float amount)
        {
            return start + (end - start) * amount;
        }

        public static Color Lerp(Color start, Color end, float amount)
        {
            return new Color((byte)Lerp(start.R, end.R, amount), (byte)Lerp(start.G, end.G, amount),
                (byte)Lerp(start.B, end.B, amount), (byte)Lerp(start.A, end.A, amount));
        }

        /// <summary>
        /// Goes from start to overshoot in the first half of amount and settles from overshoot on
        /// end in the second half.
        /// </summary>
        public static float PopLerp(float start, float overshoot, float end, float amount)
        {
            if (amount < 0.5f)
                return Lerp(start, overshoot, amount * 2);
            return Lerp(overshoot, end, (amount - 0.5f) * 2);
        }

        /// <summary> The fraction of duration that elapsed; both in milliseconds. </summary>
        public static float GetDelta(int elapsedTime, float duration)
        {
            return elapsedTime / duration;
        }

        /// <summary>
        /// Moves current toward 1 over duration milliseconds, or toward 0 when duration is
        /// negative; the result is clamped to 0..1 so it reaches both ends exactly.
        /// </summary>
        public static float Transition(int elapsedTime, float current, float duration)
        {
            return Clamp(current + elapsedTime / duration);
        }

        public static float DegreeToRadian(float degrees)
        {
            return degrees * (float)Math.PI / 180f;
        }

        public static float RadianToDegree(float radians)
        {
            return radians * 180f / (float)Math.PI;
        }

        /// <summary> Eases an angle from one yaw to another the short way round. </summary>
        public static float TurnToFaceTransition(float from, float to, float amount)
        {
            float difference = (to - from) % (2 * (float)Math.PI);
            if (difference > Math.PI)
                difference -= 2 * (float)Math.PI;
            else if (difference < -Math.PI)
                difference += 2 * (float)Math.PI;
            return from + difference * amount;
        }

        public static int GetDistanceSquared(int x1, int y1, int x2, int y2)
        {
            return (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
        }

        /// <summary> The whole distance between two points, no more than max. </summary>
        public static int GetDistanceFast(int x1, int y1, int x2, int y2, int max)
        {
            return Math.Min(max, (int)Math.Sqrt(GetDistanceSquared(x1, y1, x2, y2)));
        }

        public static Vector2f normalize(Vector2f vector)
        {
            float length = (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            if (length == 0)
                return vector;
            return new Vector2f(vector.X / length, vector.Y / length);
        }

        public static Vector2f GetScreenCenter()
        {
            return new Vector2f(Globals.optionsData.videoWidth / 2, Globals.optionsData.videoHeight / 2);
        }

        public static bool RectContainsMouse(RectangleShape rect)
        {
            float left = rect.Position.X - rect.Origin.X;
            float top = rect.Position.Y - rect.Origin.Y;
            return InputManager.MousePosX >= left && InputManager.MousePosX < left + rect.Size.X
                && InputManager.MousePosY >= top && InputManager.MousePosY < top + rect.Size.Y;
        }

        /// <summary> The colour with its alpha scaled by amount. </summary>
        public static Color fadeColor(Color color, float amount)
        {
            return new Color(color.R, color.G, color.B, (byte)(color.A * Clamp(amount)));
        }

        #endregion

        #region logging and errors

        public static void WriteLog(string message)
        {
            WriteLog(message, false);
        }

        /// <summary>
        /// Appends a line to the log file, which a new game starts afresh, and to
        /// Globals.debugMessages once that exists. Lines starting with "*" are errors.
        /// </summary>
        public static void WriteLog(string message, bool newFile)
        {
            if (Globals.debugMessages != null)
                Globals.debugMessages.Add(message);
            try
            {
                string line = string.Format("{0:HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine);
                string path = Path.Combine(StorageManager.GetSettingsDirectory(), LOGFILE);
                if (newFile)
                    File.WriteAllText(path, line);
                else
                    File.AppendAllText(path, line);
            }
            catch { }
        }

        public static void WriteLogError(string message)
        {
            WriteLog(message.StartsWith("*") ? message : "*** " + message);
        }

        public static void AddLogSysInfo()
        {
            WriteLog(string.Format("System: {0}, {1} processors, CLR {2}, {3}-bit",
                Environment.OSVersion, Environment.ProcessorCount, Environment.Version, IntPtr.Size * 8));
        }

        /// <summary> Logs a problem that the game goes on from. </summary>
        public static void ErrorReport(string message)
        {
            WriteLogError(message);
        }

        public static void ErrorPopup(string message)
        {
            WriteLogError(message);
            System.Windows.Forms.MessageBox.Show(message, Localization.Get("gametitle"));
        }

        /// <summary>
        /// Sends a message by SMTP to the server, port, sender and recipient named in the
        /// program's config file. Returns false when it could not be sent.
        /// </summary>
        public static bool SendEmail(string subject, string body, string attachment)
        {
            try
            {
                var settings = ConfigurationManager.AppSettings;
                using (var message = new MailMessage(settings["MailFrom"], settings["MailTo"], subject, body))
                using (var client = new SmtpClient(settings["SmtpHost"], int.Parse(settings["SmtpPort"])))
                {
                    if (!string.IsNullOrEmpty(attachment))
                        message.Attachments.Add(new Attachment(attachment));
                    client.Send(message);
                }
                return true;
            }
            catch (Exception e)
            {
                WriteLogError("SendEmail: " + e.Message);
                return false;
            }
        }

        #endregion

        #region files and paths

        public static bool WriteTextFile(string contents, string path)
        {
            try
            {
                File.WriteAllText(path, contents);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary> The text of a file, or null when it cannot be read. </summary>
        public static string GetFileContents(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch
            {
                return null;
            }
        }

        /// <summary> The files in dir ending in ext; dir may use either slash. </summary>
        public static string[] GetFiles(string dir, string ext)
        {
            dir = dir.Replace('\\', Path.DirectorySeparatorChar);
            if (!Directory.Exists(dir))
                return new string[0];
            string[] files = Directory.GetFiles(dir, "*." + ext);
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        public static string ContentPath(params string[] parts)
        {
            return Path.Combine(parts);
        }

        public static string ContentPath(string[] folders, string file)
        {
            return Path.Combine(Path.Combine(folders), file);
        }

        /// <summary> The path of an asset named in a data file, inside the given folders. </summary>
        public static string GetAssetPath(string name, string[] folders)
        {
            return ContentPath(folders, name);
        }

        #endregion

        #region text

        /// <summary>
        /// Splits each line that is not blank or a // comment into a key and the rest of the line
        /// as its value. Returns false when there is no text.
        /// </summary>
        public static bool GetKeyValues(string text, out string[] keys, out string[] values)
        {
            keys = null;
            values = null;
            if (text == null)
                return false;
            var keyList = new List<string>();
            var valueList = new List<string>();
            foreach (string line in CommentStrip(text))
            {
                int split = line.IndexOfAny(new char[] { ' ', '\t' });
                keyList.Add(split < 0 ? line : line.Substring(0, split));
                valueList.Add(split < 0 ? string.Empty : line.Substring(split).Trim());
            }
            keys = keyList.ToArray();
            values = valueList.ToArray();
            return true;
        }

        /// <summary> The trimmed lines of text, with // comments and blank lines dropped. </summary>
        public static string[] CommentStrip(string text)
        {
            var result = new List<string>();
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine;
                int comment = line.IndexOf("//", StringComparison.Ordinal);
                if (comment >= 0)
                    line = line.Substring(0, comment);
                line = line.Trim();
                if (line.Length > 0)
                    result.Add(line);
            }
            return result.ToArray();
        }

        public static string RemoveEmptyLines(string text)
        {
            string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            return string.Join("\n", Array.FindAll(lines, line => line.Trim().Length > 0));
        }

        public static string GetSentenceCase(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1).ToLower();
        }

        public static string GetMonthNameShort(int month)
        {
            return CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
        }

        /// <summary> The index stored under key, or -1. </summary>
        public static int GetDictionaryIndex(string key, Dictionary<string, int> dictionary)
        {
            int index;
            if (key != null && dictionary != null && dictionary.TryGetValue(key, out index))
                return index;
            return -1;
        }

        /// <summary>
        /// True when name holds every word of the filter, ignoring case; a null or empty filter
        /// matches every name.
        /// </summary>
        public static bool NameContainsText(string[] filter, string name)
        {
            if (filter == null)
                return true;
            foreach (string word in filter)
            {
                if (name.IndexOf(word, StringComparison.OrdinalIgnoreCase) < 0)
                    return false;
            }
            return true;
        }

        /// <summary> Reads the number after the switch name, e.g. "-width 800". </summary>
        public static bool ParseCommandline(string[] args, string name, out int value)
        {
            string text;
            value = 0;
            return ParseCommandline(args, name, out text) && int.TryParse(text, out value);
        }

        /// <summary> Reads the word after the switch name, e.g. "-mod example". </summary>
        public static bool ParseCommandline(string[] args, string name, out string value)
        {
            value = string.Empty;
            if (args == null)
                return false;
            int index = Array.FindIndex(args, arg => string.Equals(arg, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index + 1 >= args.Length)
                return false;
            value = args[index + 1];
            return true;
        }

        #endregion
    }
}
