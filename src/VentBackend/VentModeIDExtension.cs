namespace VentBackend
{
	/// <summary>
	/// Mode groups. A mode's apnea backup is a mandatory mode with the same target: volume for the
	/// volume modes, pressure (PCMV) for the others; modes without apnea backup (no Apnea_backup
	/// control) give VOID, in which no backup control is active.
	/// </summary>
	public static class VentModeIDExtension
	{
		public static VentModeID BackupMode(this VentModeID mode)
		{
			switch (mode)
			{
			case VentModeID.SIMV:
				return VentModeID.CMV;
			case VentModeID.APVSIMV:
				return VentModeID.APVCMV;
			case VentModeID.SPONT:
			case VentModeID.DUOPAP:
			case VentModeID.APRV:
			case VentModeID.NIV:
			case VentModeID.NIV_ST:
			case VentModeID.NCPAP_PS:
				return VentModeID.PCMV;
			default:
				return VentModeID.VOID;
			}
		}

		/// <summary>
		/// The apnea watchdog is armed in the modes that have an apnea backup.
		/// </summary>
		public static bool ModeHasApneaAlarm(this VentModeID mode)
		{
			return BackupMode(mode) != VentModeID.VOID;
		}

		public static bool ModeIsVolumeControlled(this VentModeID mode)
		{
			return mode == VentModeID.CMV || mode == VentModeID.SIMV;
		}

		public static bool ModeIs_APV(this VentModeID mode)
		{
			return mode == VentModeID.APVCMV || mode == VentModeID.APVSIMV;
		}

		public static bool ModeIs_ASV(this VentModeID mode)
		{
			return mode == VentModeID.ASV || mode == VentModeID.IASV;
		}

		/// <summary>
		/// The modes whose timing follows the timing philosophy (the modes with an I:E control).
		/// </summary>
		public static bool RegardTimingPhilosophy(this VentModeID mode)
		{
			return mode == VentModeID.CMV || mode == VentModeID.PCMV || mode == VentModeID.SIMV || mode == VentModeID.APVCMV;
		}
	}
}
