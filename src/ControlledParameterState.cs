/*
 * Control states as bit flags; one value can combine several, e.g. Active | Edit.
 */
using System;

[Flags]
public enum ControlledParameterState
{
	Standby = 1,
	Active = 2,
	Preset = 4,
	Edit = 8,
	Hidden = 16,
	DefaultActive = 32,
	DefaultPreset = 64,
	OVERRIDEN = 128
}
