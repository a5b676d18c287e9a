using System;

/// <summary>
/// What changed on a Parameter; handlers get the flags of one update batch combined.
/// ParameterLogic tests (ParameterEvents)5 = VALUE | USER: a value the user changed, in the
/// active mode or in a preview, but not a value the program set (limit reloads, patient model).
/// </summary>
[Flags]
public enum ParameterEvents
{
	VALUE = 1,
	ACTIVEVALUE = 2,
	USER = 4,
	DISPLAY = 8,
	EVENTLOG = 16,
	RANGE = 32,
	STATE = 64,
	ALARM = 128,
	_ANY = VALUE | ACTIVEVALUE | USER | DISPLAY | EVENTLOG | RANGE | STATE | ALARM
}
