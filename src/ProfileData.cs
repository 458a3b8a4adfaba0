using System;

namespace privalia {
	[Serializable]
	public class ProfileData : DataFormat {
		public string name;
	}
}
