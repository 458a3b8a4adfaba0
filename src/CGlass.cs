using SFML.System;
using SFML.Window;
using Newtonsoft.Json;

namespace privalia
{
/// <summary>
/// Marker component with no data.
/// </summary>
public class CGlass : Component
{
	// No parm fields
    public CGlass ()
    {

	}
} // CGlass
} // privalia
