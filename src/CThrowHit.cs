/*
 * Component holding only an effect string; it keeps the default empty turn hook.
 */
using SFML.System;
using SFML.Window;
using Newtonsoft.Json;

namespace privalia
{
public class CThrowHit : Component
{
	public string effect {get;set;}
	
	public CThrowHit()
	{
	}
}
}
