using System;

namespace privalia {
	[Serializable]
	public class OptionsData : DataFormat {
		public bool fullscreen = false;
		public bool isNetbookMode = false;
		public int videoWidth = 1024;
		public int videoHeight = 768;
		public int soundVolume = 100;
		public int musicVolume = 60;
		public int playerCount = 1;
		public bool soundEnabled = true;
		public bool vSync = true;
		public int framelimit = 60; // 0 -means no limit
		public int screenPosX = -1;//a value of -1 implies that it's not set
		public int screenPosY = -1;//a value of -1 implies that it's not set
	}
}
