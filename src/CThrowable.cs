/*
 * Component holding an integer distance, mapped to the JSON key "distance", with no turn
 * behaviour.
 */
using SFML.System;
using SFML.Window;
using Newtonsoft.Json;

namespace privalia
{
public class CThrowable : Component
{
	[JsonProperty("distance")]
	public int distance {get;set;}
	
	public CThrowable()
	{
	}
}
}
