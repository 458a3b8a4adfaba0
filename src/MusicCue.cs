/*
 * Wraps one looping SFML.Audio.Music track with a name, a file name and a fade state. The
 * constructor only records the names, and Initialize opens the stream. Play, Fadeout and Kill
 * change the state, while the per-frame Update applies volume and carries out any fade. Update,
 * Kill and Play use the stream, which is why MusicManager keeps only cues whose Initialize
 * succeeded.
 */
namespace privalia
{
	/// <summary>
	/// Wraps an SFML Music cue and provides fade functionality.
	/// Change this class if we ever need sound pitching, balance, or looping
	/// </summary>
	class MusicCue
	{
		//states available for music
		private enum MusicState
		{
			dormant,
			active,
			fadeOut,
		}
		private const float MUSICFADETIME = 2f;		//fade-out rate of the music
		
		/// <summary>
		/// The SFML Music Cue.
		/// </summary>
		SFML.Audio.Music cue;
		
		/// <summary>
		/// Get the name of the music cue.
		/// </summary>
		public string Name {
			get {
				return name;
			}
		}
		string name;
		
		/// <summary>
		/// Get the defined filepath of the music.
		/// </summary>
		public string Filename {
			get {
				return filename;
			}
		}
		string filename;
		
		/// <summary>
		/// The current volume modifier of the music.
		/// </summary>
		float fadeModifier;
		
		/// <summary>
		/// State of the music.
		/// </summary>
		MusicState musicState;
		
		/// <summary>
		/// Constructs this music cue.
		/// Because this doesn't load the cue samples yet, this constructor is lightweight so we can make a list of them before we load anything.
		/// </summary>
		/// <param name="name">
		/// Name of the music.
		/// </param>
		/// <param name="filename">
		/// Path to the music file.
		/// </param>
		public MusicCue(string name, string filename) {
			this.name = name;
			this.filename = filename;
		}

		/// <summary>
		/// Initializes the sound.
		/// </summary>
		public bool Initialize(string fullpath) {
			try {
				this.cue = new SFML.Audio.Music(fullpath);
				// With looping set, a playing track restarts by itself until it is stopped.
				this.cue.Loop = true;
			}
			catch {
				// Any exception while opening the file becomes a false result.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Handles starting and stopping the sound cues as desired.
		/// </summary>
		public void Update(int elapsedTime, int volume) {

			// Volume is recomputed every frame, in every state: option volume 80 with fadeModifier
			// 0.5 gives 40 before the system modifier is applied.
			this.cue.Volume = volume * this.fadeModifier * AudioManager.SystemVolumeModifier;

			if (musicState == MusicState.fadeOut)       //fading out...
			{
				if (this.fadeModifier > 0f) {
					this.fadeModifier = Helpers.Transition(elapsedTime, this.fadeModifier, -MUSICFADETIME);
					// Once the fade ends, the state stays fadeOut and no more steps are taken,
					// because fadeModifier is no longer above zero.
					if (this.fadeModifier <= 0f) {
						//stop when we're faded out so resources can be freed up now.
						this.cue.Stop();
					}
				}
			}
		}

        /// <summary>
        /// Kills this sound.
        /// </summary>
        public void Kill()
        {
            if (this.cue.Status == SFML.Audio.SoundStatus.Playing)
            {
                this.cue.Stop();
            }
        }

		/// <summary>
		/// Fades the music out.
		/// </summary>
		public void Fadeout() {
			// Only an active cue starts fading, and a dormant cue or one already fading is left
			// alone.
			if (musicState == MusicState.active) musicState = MusicState.fadeOut;
		}

		/// <summary>
		/// Plays the music.
		/// </summary>
		public void Play() {
			musicState = MusicState.active;
			this.fadeModifier = 1f;
			// Stopping first makes Play restart the track from the beginning when it is already
			// playing.
			if (this.cue.Status == SFML.Audio.SoundStatus.Playing) {
				this.cue.Stop();
			}
			this.cue.Play();
		}
    }
}
