/*
 * Holds one named sound cue: its sound names, the buffer indices handed over by CreateCues, and a
 * play position into them. AudioManager advances the position with UpdateHistory and resets it
 * with ShuffleArray.
 */
namespace privalia
{
    public class SoundCue
    {
		string cueName;
		int playHistory;
		int[] cueHistory;
		string[] sounds;

        public string CueName { get { return cueName; } }
        public int PlayHistory { get { return playHistory; } }
        public int[] CueHistory { get { return cueHistory; } }
        public string[] Sounds { get { return sounds; } }
		
		public SoundCue(string name, string[] soundArray)
		{
			cueName = name;
			sounds = soundArray;
		}

		public void ShuffleArray()
		{
			this.playHistory = 0;
			int index;
			int count = cueHistory.Length;
			// Fisher–Yates shuffle. With three entries, slot 2 swaps with a random slot from 0 to
			// 2, then slot 1 with slot 0 or 1.
			while (count > 1)
			{
				index = Helpers.random.Next(count);
				--count;
				int value = cueHistory[count];
				cueHistory[count] = cueHistory[index];
				cueHistory[index] = value;
			}
		}

		public void UpdateHistory()
		{
			++playHistory;
		}
		
		public void CreateCues(int[] cues)
		{
			cueHistory = cues;
		}
	}
}
