/*
 * A number parameter that stands in for another parameter in backup mode. The constructor copies
 * the referenced parameter's modes mask, siblings, name, label and unit. Mode-dependent queries
 * (controlled modes, default value, range) are forwarded with the mode mapped through
 * BackupMode(), and formatting and resolution are forwarded unchanged.
 */
using System;
using VentBackend;

/// <summary>
/// opposed to ControlledBackupInt which is meant to be used with
/// "standard" ControlledInt...
/// </summary>
class ControlledBackupParameter : ControlledNumberParameter
{
	private ControlledNumberParameter m_referencedParameter;
	
	public ControlledBackupParameter(ModeControlID id, ControlledParameter referencedParameter)
	{
		// The cast throws InvalidCastException if the referenced parameter is not a
		// ControlledNumberParameter.
		m_referencedParameter = (ControlledNumberParameter)referencedParameter;
		init(
			VentBackend.UnityID.CTL_UID[(int)id],
			(int)id,
			referencedParameter.GetModesMask(),
			referencedParameter.GetSiblings(),
			referencedParameter.Name,
			referencedParameter.LabelID,
			referencedParameter.Unit
		);
	}
	
	public override bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
	{
		return m_referencedParameter.ControlsMode(vctp, mode.BackupMode());
	}
	
	public override float getDefaultValue( VentModeID mode, float IBW)
	{
		return m_referencedParameter.getDefaultValue(mode.BackupMode(), IBW);
	}
	
	public override int getDecimalsAfterComma(float x)
	{
		return m_referencedParameter.getDecimalsAfterComma(x);
	}
	
	public override string FormatValue(float value)
	{
		return m_referencedParameter.FormatValue(value);
	}

	public override float getResolution(float x)
	{
		return m_referencedParameter.getResolution( x);
	}

	public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
	{
		m_referencedParameter.initRange(mode.BackupMode(), ref min, ref max, ref offMode);
	}
	
	protected override void InternalReloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode)
	{
		// The current range is handed to the referenced parameter's reload for the backup mode,
		// and a true result raises RANGE.
		ControlledNumberParameter.Range prevRange = GetRange();
		beginUpdate();
		// endUpdate sits in finally, so the beginUpdate/endUpdate pair stays balanced even if the
		// reload throws.
		try
		{
			// HINR controlled in primary mode, no need to use custom limits here
			if (m_referencedParameter._reloadDynamicLimits(vctp, mode.BackupMode(), true, prevRange))
				dispatchEvent(ParameterEvents.RANGE);
			
			// Pulls this parameter's own value back inside prevRange without flagging the change
			// as a user change.
			_setValue( prevRange.coerce(m_value), false);
		} finally
		{
			endUpdate();
		}
	}
}
