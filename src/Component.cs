/*
 * Base for entity components: a JSON classname plus a turn hook that does nothing unless
 * overridden.
 */
using SFML.System;
using SFML.Window;
using Newtonsoft.Json;

namespace privalia
{
	public abstract class Component
	{
		[JsonProperty("classname")]
		public string classname {get;set;}
		public Component(){}
		public virtual void UpdateTurn (Entity ent, bool force)
		{
		}
	} // class Component
} // namespace privalia
