/*
 * Loads named sound cues and their Ogg buffers from content folders, then plays them through a
 * fixed pool of SFML Sound objects. LoadAssets must run first. It reads each folder's cue file,
 * collects the sound names the cues refer to, loads one buffer per name, and gives each cue an
 * array of buffer indices. PlaySound finds a cue by name, takes the cue's next index in shuffled
 * order, and starts the first stopped pooled Sound with that buffer. When sound is disabled in the
 * options, nothing is loaded and PlaySound returns at once.
 */
using SFML.Audio;
using SFML.System;
using System;
using System.Collections.Generic;
using System.Linq;

namespace privalia
{
    public static class AudioManager
    {
		const string FILENAME = "sounds.txt";
		const string FOLDERNAME = "sounds";
		/// <summary>
		/// Size of the voice pool. When every voice is playing, further PlaySound calls are dropped
		/// without a log entry.
		/// </summary>
		const int MAXSIMULTANEOUSSOUNDS = 64;
		const string SOUNDEXTENSION = "ogg";
		
		static Dictionary<string, int> bufferDictionary;
		static Dictionary<string, int> cueDictionary;
		static SoundCue[] soundCues;
		static SoundBuffer[] soundBuffer;
		static Sound[] soundArray;

		static int systemVolumeModifier = 1;
		public static int SystemVolumeModifier { get { return systemVolumeModifier; } }
		public static void SetSystemVolumeModifier(int value)
		{
			value = (int)Helpers.Clamp(value);
			systemVolumeModifier = value;
		}
		public static SoundCue[] soundcues
		{
			get { return soundCues; }
		}
		public static void LoadAssets(string[] contentFolders)
		{
			if (!Globals.optionsData.soundEnabled)
				return;

			soundArray = new Sound[MAXSIMULTANEOUSSOUNDS];
			for (int i = 0; i < soundArray.Length; i++)
				soundArray[i] = new Sound();
			
			// Order matters: the buffer list comes from the merged cues, and InitializeSoundCues
			// needs bufferDictionary to turn sound names into buffer indices.
			LoadSoundCues(contentFolders, out soundCues, out cueDictionary);
			LoadSoundBuffers(contentFolders, soundCues, out soundBuffer, out bufferDictionary);

			soundCues = InitializeSoundCues(bufferDictionary, soundCues); //build the play history shuffle arrays
		}

		static void LoadSoundCues(string[] contentFolders, out SoundCue[] assetArray, out Dictionary<string, int> cueDictionary)
		{
			cueDictionary = new Dictionary<string, int>();
			assetArray = null;

			List<SoundCue> list = new List<SoundCue>();

			for (int folderIndex = 0; folderIndex < contentFolders.Length; folderIndex++)
			{
				// Each folder contributes its own cue file. A missing or unparsable file is logged
				// and skipped, so the other folders still load.
				string fileContents = Helpers.GetFileContents(Helpers.ContentPath(new string[] { contentFolders[folderIndex] }, FILENAME));
				SoundCue[] tmpCues;
				if (!ParseSoundShader(fileContents, out tmpCues))
				{
					Helpers.WriteLog(string.Format("*** AudioManager: Failed to load audio text file: {0}/{1}/{2}", contentFolders[folderIndex], FOLDERNAME, FILENAME));
					continue;
				}

				//remove named duplicates. Later entries take priority.
				for (int i = 0; i < tmpCues.Length; i++)
				{
					// Matching ignores case, and a replaced cue keeps the slot of the first one,
					// so cue order follows first appearance. For example, "Click" from folder 1
					// and "click" from folder 2 leave one entry holding folder 2's cue. Duplicates
					// inside one file merge the same way.
					int index = list.FindIndex(
						(SoundCue cue) =>
						{
							return cue.CueName.Equals(tmpCues[i].CueName, StringComparison.InvariantCultureIgnoreCase);
						});

					if (index >= 0)
						list[index] = tmpCues[i];
					else
						list.Add(tmpCues[i]);
				}
			}

			assetArray = list.ToArray();
			for (int count = 0; count < assetArray.Length; count++)
				cueDictionary.Add(assetArray[count].CueName, count);
		}

		static void LoadSoundBuffers(string[] contentFolders, SoundCue[] cueArray, out SoundBuffer[] assetArray, out Dictionary<string, int> assetDictionary)
		{
			assetDictionary = new Dictionary<string, int>();
			int count = 0;

			string[] bufferList = GenerateBufferList(cueArray);
			List<SoundBuffer> buffers = new List<SoundBuffer>();

			for (int nameCount = 0; nameCount < bufferList.Length; nameCount++) //step through all unique buffer names
			{
				string contentString = string.Empty;

				// Every folder is checked, and the last one holding the file wins, the same
				// precedence as the cue merge.
				for (int i = 0; i < contentFolders.Length; i++)
				{
					string s = Helpers.GetAssetPath(bufferList[nameCount], new string[] { contentFolders[i], FOLDERNAME });
					s = string.Format("{0}.{1}", s, SOUNDEXTENSION);

					if (System.IO.File.Exists(s))
						contentString = s;
				}

				if (!string.IsNullOrEmpty(contentString))
				{
					try
					{
						SoundBuffer buffer = new SoundBuffer(contentString);
						buffers.Add(buffer);
						assetDictionary.Add(bufferList[nameCount], count);
						// count only advances on success, so buffer indices stay dense. With names
						// a, b, c and b failing, a maps to 0 and c to 1. Any exception from the
						// SoundBuffer constructor falls through to the failure log below.
						count++;
						Helpers.WriteLog(string.Format("AudioManager: loaded \"{0}\" {1}", bufferList[nameCount], contentString));
						continue;
					}
					catch { }
				}
				Helpers.WriteLog(string.Format("*** AudioManager: failed to load sound asset: {0}", bufferList[nameCount]));
			}

			assetArray = buffers.ToArray();
		}

		static SoundCue[] InitializeSoundCues(Dictionary<string, int> bufferDictionary, SoundCue[] soundCues)
		{
			for (int i = 0; i < soundCues.Length; i++)
				if (soundCues[i].Sounds != null && soundCues[i].Sounds.Length > 0)
				{
					// One buffer index per sound name, in the same order as Sounds. A name with no
					// loaded buffer becomes -1 so the positions still line up; PlaySound later
					// logs and skips it.
					int[] bufferArray = new int[soundCues[i].Sounds.Length];
					for (int s = 0; s < soundCues[i].Sounds.Length; s++)
					{
						string soundName = soundCues[i].Sounds[s];

						int bufferIndex = Helpers.GetDictionaryIndex(soundName, bufferDictionary);
						if (bufferIndex < 0)
						{
							Helpers.WriteLog(string.Format("Error generating sound cue history: {0}", soundName));
							bufferArray[s] = -1;
						}
						else
							bufferArray[s] = bufferIndex;
					}

					soundCues[i].CreateCues(bufferArray);
				}
			return soundCues;
		}

		static string[] GenerateBufferList(SoundCue[] cueArray)
		{
			List<string> list = new List<string>();

			for (int j = 0; j < cueArray.Length; j++)
			{
				if (cueArray[j].Sounds != null && cueArray[j].Sounds.Length > 0)
					for (int k = 0; k < cueArray[j].Sounds.Length; k++)
					{
						// List.Contains compares case-sensitively, so names differing only in case
						// become separate buffers.
						if (!list.Contains(cueArray[j].Sounds[k]))
							list.Add(cueArray[j].Sounds[k]);
					}
			}

			return list.ToArray();
		}

		static bool ParseSoundShader(string fileContents, out SoundCue[] allCues)
		{
			allCues = null;
			if (fileContents == null)
				return false;

			List<SoundCue> list = new List<SoundCue>();

			//sound definitions
			bool searching = true;
			while (searching)
			{
				// Expects repeated blocks of the form name { sound names }, where the trimmed text
				// before each opening brace is the cue name. For example, "jump { jump1 jump2 }"
				// gives cue "jump", with the block body handed to CommentStrip. Each block is cut
				// off the front of fileContents, and trailing text without a brace ends the loop.
				int startIndex = fileContents.IndexOf("{", System.StringComparison.CurrentCultureIgnoreCase);
				if (startIndex < 0) //not found
				{
					searching = false;
				}
				else //found openning bracket
				{
					string cueName = fileContents.Substring(0, startIndex);
					cueName = cueName.Trim();
					fileContents = fileContents.Remove(0, startIndex + 1);

					int closingBracket = fileContents.IndexOf("}", System.StringComparison.CurrentCultureIgnoreCase);
					// An opening brace without a closing one rejects the whole file, dropping the
					// cues already parsed from it.
					if (closingBracket < 0) //not found
					{
						searching = false;
						return false;
					}

					string tmpFileContents = fileContents.Substring(0, closingBracket);
					string[] soundNames = Helpers.CommentStrip(tmpFileContents);
					fileContents = fileContents.Remove(0, closingBracket + 1);

					list.Add(new SoundCue(cueName, soundNames));
				}
			}

			allCues = list.ToArray();
			return true;
        }

		#region - public API -

		public static Sound GetSound(string cueName)
		{
			try
			{
				// Uses the first history entry rather than the shuffled position, and returns a
				// new Sound outside the pool. Any exception along the way, such as an unknown cue
				// or a -1 buffer index, gives null.
				int index = Helpers.GetDictionaryIndex(cueName, cueDictionary);
				int bufferIndex = soundCues[index].CueHistory[0];
				return new Sound
				{
					SoundBuffer = soundBuffer[bufferIndex],
					RelativeToListener = true
				};
			}
			catch { return null; }
		}

		public static void PlaySound(string cueName)
		{
			PlaySound(cueName, 1.0f);
		}

		public static void PlaySound(string cueName, float pitch)
		{
			if (!Globals.optionsData.soundEnabled)
				return;

			int index = Helpers.GetDictionaryIndex(cueName, cueDictionary);
			if (index < 0)
			{
				Helpers.WriteLog(string.Format("Missing sound shader: \"{0}\"", cueName));
				return;
			}

			int bufferIndex = GetSoundCueHistory(index);
			if (bufferIndex < 0)
			{
				Helpers.WriteLog(string.Format("Cannot find sound cue history: \"{0}\"", cueName));
				return;
			}
						
			PlaySound(bufferIndex, pitch);
        }

        static int GetSoundCueHistory(int cueIndex) // gets a random sound from the cue array
		{
			// Trace with three sounds and playHistory 0: calls return positions 1 and 2. Then
			// playHistory 2 reaches Length - 1, the history is reshuffled and position 0 is
			// returned, followed again by 1, 2 and another shuffle. A single-sound cue returns its
			// only entry without touching playHistory.
			int arrayLength = soundCues[cueIndex].Sounds.Length;
			if (arrayLength <= 0)
				return -1;
			else if (arrayLength <= 1) //return the only sound
				return soundCues[cueIndex].CueHistory[0];
			//else if cue history needs to be shuffled
			else if (soundCues[cueIndex].PlayHistory >= soundCues[cueIndex].Sounds.Length - 1)
			{
				//shuffle the cue history
				soundCues[cueIndex].ShuffleArray();
			}
			else
				soundCues[cueIndex].UpdateHistory();

			return soundCues[cueIndex].CueHistory[soundCues[cueIndex].PlayHistory];
		}
		
        static void PlaySound(int bufferIndex, float pitch)
        {
            // Takes the first stopped voice. Buffer, listener mode, volume and pitch are set on
            // every reuse, so nothing carries over from the previous sound.
            for (int i = 0; i < soundArray.Length; i++)
            {
                if (soundArray[i].Status == SoundStatus.Stopped)
                {
                    soundArray[i].SoundBuffer = soundBuffer[bufferIndex];
					soundArray[i].RelativeToListener = true;
					soundArray[i].Play();
                    // With modifier 1 the options volume passes through unchanged; a modifier of 0
                    // gives volume 0.
                    soundArray[i].Volume = Globals.optionsData.soundVolume * SystemVolumeModifier;
                    soundArray[i].Pitch = pitch;
                    return;
                }
            }
        }
		#endregion
	}
}
