/*
 * An empty serializable base class that the options and profile data classes derive from.
 */
using System;

namespace privalia {
	[Serializable]
	public class DataFormat {
	}
}
