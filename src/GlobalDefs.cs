/*
 * Shared enums for tuning parameters, screen states, directions, map cell types, control devices,
 * fonts, text alignment, buttons and liquids.
 */
using SFML.Graphics;

namespace privalia {
public enum Parm {
	modname,					// string
	capturetime_unsupplied,		// in seconds
	capturetime_supplied,
	gridsize,					// tile size on the map
	warp_energycost,
	warp_moralecost,
	buildRadius, 				// how far from a structure can you build?
	fleet_rupeecost,
	shipyard_energycost,
	railgun_energycost,
	fleet_movespeed_min,
	fleet_movespeed_max,
	fleet_fleetsizescalar,
	fleet_combatspeed,
	relay_diameter,
	supply_rupeecost,
	planet_rupeeIncome,
	catbirdreal_energycost,
	catbird_energy_maintcost
}


/// <summary>
/// The order here is north, west, east, south, but Cardinal9 uses north, east, west, south, so
/// equal numbers name different directions, e.g. 1 is west here and east there.
/// </summary>
internal enum Direction {
  north,
  west,
  east,
  south
}

public enum ScreenState {
  TransitionOn,
  Active,
  TransitionOff,
  Deactivated
};


public enum Cardinal9 {
  north,
  east,
  west,
  south,
  northwest,
  northeast,
  southwest,
  southeast,
  central
};


public enum CellType {
  exterior,
  clear,
  wall
};


public enum ControlType {
	mouse,
	joystick1,
	joystick2,
	joystick3,
	joystick4,
	joystick5,
	joystick6,
	joystick7,
	joystick8
};

public enum Fonts {
	Default,
	squib
}

public enum TextAlign {
  leftTop,
  leftCenter,
  leftBottom,
  centerTop,
  centerCenter,
  centerBottom,
  rightTop,
  rightCenter,
  rightBottom
};

public enum ButtonAction {
	button0,
	/// <summary>
	/// mouseleftclick is an alias of button0, so both equal 0 and button1 is 1.
	/// </summary>
	mouseleftclick = button0,
	button1
};



public enum Liquid {
	none,
	waterShallow,
	waterDeep
}

/// <summary>
/// Powers of two let values combine bitwise, e.g. north | east is 3.
/// </summary>
[System.Flags]
public enum Cardinal {
	north = 1,
	east = 2,
	west = 4,
	south = 8
};

}
