/*
 * Builds the music library and drives playback. LoadAssets first merges the music.txt name-to-file
 * lists of every content folder, then loads each listed track and drops any that fail, so
 * musicCues holds only cues that loaded. PlayMusic fades out whatever is playing and starts one
 * cue by name. Update must run every frame, because fades and volume changes happen inside each
 * cue's Update.
 */
using System.Collections.Generic;

namespace privalia
{
	/// <summary> Manages the loading and playing of audio. </summary>
	public static class MusicManager
	{
		const string MUSICFILE = "music.txt";
		const string MUSICFOLDER = "music";
		const string MUSICEXTENSION = ".ogg";
		
		//cue data declaration
		static MusicCue[] musicCues;
		
		/// <summary>
		/// Opens the sound data file and loads individual music cues.
		/// </summary>
		public static void LoadAssets(string[] contentFolders)
		{
			List<MusicCue> tmpCues = ParseMusicCues(contentFolders);
			musicCues = LoadMusics(tmpCues, contentFolders);
		}
		
		//loads the sound cues into memory, removes the invalid ones, and returns an array of good sound cues
		private static MusicCue[] LoadMusics(List<MusicCue> tmpCues, string[] contentFolders)
		{
			// Walking backwards lets RemoveAt drop a failed cue without shifting the entries still
			// to be visited.
			for (int i = tmpCues.Count - 1; i >= 0; i--)
			{
				//find the filename
				string fullPath = string.Empty;
				// Every folder is checked and the last one holding the file wins, so later content
				// folders override earlier ones.
				for (int j = 0; j < contentFolders.Length; j++) {
					string testPath = Helpers.ContentPath(contentFolders[j], MUSICFOLDER, tmpCues[i].Filename + MUSICEXTENSION);
					if (System.IO.File.Exists(testPath)) {
						fullPath = testPath;
					}
				}
				
				//try to load the track
				if (tmpCues[i].Initialize(fullPath)) {
					Helpers.WriteLog(string.Format("MusicManager: loaded \"{0}\" {1}", tmpCues[i].Name, fullPath));
				} else {
					Helpers.WriteLogError(string.Format("*** MusicManager: couldn't load music: \"{0}\"  {1}  {2}", tmpCues[i].Name, tmpCues[i].Filename + MUSICEXTENSION, fullPath));
					//clip invalid audio
					tmpCues.RemoveAt(i);
				}
			}

			//create an array of the cues and return it
			return tmpCues.ToArray();
		}
		
		private static List<MusicCue> ParseMusicCue(string fullpath, List<MusicCue> baseList)
		{
			string fileText = Helpers.GetFileContents(fullpath);
			
			string[] keys;
			string[] values;
			if (!Helpers.GetKeyValues(fileText, out keys, out values)) {
				Helpers.WriteLog(string.Format("*** MusicManager: couldn't find music text file: {0}", fullpath));
				// If GetKeyValues fails for this file, the list passes through unchanged.
				return baseList;
			}
			
			for (int i = 0; i < keys.Length; i++) {
				string key = keys[i];
				// Names compare ignoring case, and a name already listed by an earlier folder is
				// replaced in place, so it keeps its original position.
				int existingMusicIndex = baseList.FindIndex(cue => string.Compare(key, cue.Name, true) == 0);
				
				//sound cue index found; replace music cue
				if (existingMusicIndex >= 0) {
					baseList[existingMusicIndex] = new MusicCue(keys[i], values[i]);
				}
				//sound not index found; add new music cue
				else
				{
					baseList.Add(new MusicCue(keys[i], values[i]));
				}
			}
			
			return baseList;
		}
		
		//parses the music.txt file of each content folder
		private static List<MusicCue> ParseMusicCues(string[] contentFolders)
		{
			List<MusicCue> result = new List<MusicCue>();
			
			for (int i = 0; i < contentFolders.Length; i++) {
				// Folders are read in order and each result feeds the next, so a cue in a later
				// folder replaces an earlier one with the same name.
				result = ParseMusicCue(Helpers.ContentPath(contentFolders[i], MUSICFILE), result);
			}
			
			return result;
		}
		
		/// <summary>
		/// Plays a named music cue.
		/// </summary>
		/// <param name="musicName">
		/// Name of the music cue to play. (Case insensitive)
		/// </param>
		public static void PlayMusic(string musicName)
		{
			//make sure music cue exists
			if (musicCues == null || musicCues.Length <= 0) return;
			int index = GetMusicIndex(musicName);
			if (index < 0) {
				Helpers.WriteLogError(string.Format("*** Audiomanager: PlayMusic: cue \"{0}\" not found.", musicName));
				return;
			}
			
			// Every cue is told to fade before the chosen one plays. Play then resets the chosen
			// cue to active at full volume, so this call does not fade it.
			StopAllMusic();
			
			//play the cue
			musicCues[index].Play();
		}
		
		/// <summary>
		/// Update all sounds, kills sounds that have fully faded out.
		/// </summary>
		public static void Update(int elapsedTime)
		{
			if (musicCues == null) return;
			if (musicCues.Length <= 0) return;
			for (int i = 0; i < musicCues.Length; i++) {
				// The music volume option is reapplied every frame, so a changed setting takes
				// effect on the next Update.
				musicCues[i].Update(elapsedTime, Globals.optionsData.musicVolume);
			}
		}
		
		/// <summary>
		/// Kills all sounds.
		/// </summary>
		public static void KillAllMusic()
		{
			if (musicCues == null || musicCues.Length <= 0) return;
			for (int i = 0; i < musicCues.Length; i++) {
				// Unlike StopAllMusic, this stops playing cues at once without a fade.
				musicCues[i].Kill();
			}
		}
		
		/// <summary>
		/// Stops playing all music.
		/// </summary>
		public static void StopAllMusic()
		{
			if (musicCues == null || musicCues.Length <= 0) return;
			for (int i = 0; i < musicCues.Length; i++) {
				musicCues[i].Fadeout();
			}
		}
		
		//get the index of a sound by string name. This is necessary because we cannot hard
		//lock stuff in caches to specific classarray indicees
		private static int GetMusicIndex(string musicName)
		{
			if (musicCues == null || musicCues.Length <= 0) return -1;
			for (int i = 0; i < musicCues.Length; i++) {
				// Returns the first case-insensitive match, or -1 when nothing matches.
				if (string.Compare(musicName, musicCues[i].Name, true) == 0) {
					return i;
				}
			}
			return -1;
		}
	}
}
