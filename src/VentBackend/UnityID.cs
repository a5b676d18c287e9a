using System.Collections.Generic;

namespace VentBackend
{
	/// <summary>
	/// The string names the UI uses: control unity ids and mode names. Register fills the tables
	/// from the controls themselves (their init ids, and the item list of the Mode control, which
	/// is in VentModeID order). Both calls may run again for a new ParameterLogic.
	/// </summary>
	public static class UnityID
	{
		public static string[] CTL_UID;
		public static string[] MODE_NAMES;
		public static Dictionary<string, ModeControlID> ControlsHash;
		public static Dictionary<string, VentModeID> ModesHash;

		public static void Initialize()
		{
			if (ControlsHash != null)
				return;
			ControlsHash = new Dictionary<string, ModeControlID>();
			ModesHash = new Dictionary<string, VentModeID>();
		}

		/// <summary>
		/// Called once the controls exist and before the backup controls are made: a backup control
		/// sits in the slot after its primary control and takes the uid "Backup_" + the primary's uid.
		/// </summary>
		public static void Register(ControlledParameter[] controls)
		{
			CTL_UID = new string[controls.Length];
			for (int id = (int)ModeControlID._FIRST; id < controls.Length; id++)
			{
				if (controls[id] != null)
					CTL_UID[id] = controls[id].UnityID;
			}
			foreach (ModeControlID backup in new ModeControlID[] { ModeControlID.BACKUP_PCONTROL_MBAR, ModeControlID.BACKUP_RATE_BPM,
				ModeControlID.BACKUP_TI_SEC, ModeControlID.BACKUP_I_2_E, ModeControlID.BACKUP_VT_ML })
				CTL_UID[(int)backup] = "Backup_" + CTL_UID[(int)backup - 1];
			for (int id = (int)ModeControlID._FIRST; id < controls.Length; id++)
				ControlsHash[CTL_UID[id]] = (ModeControlID)id;

			ControlledParameter modeControl = controls[(int)ModeControlID.ACTIVEMODE];
			MODE_NAMES = new string[(int)modeControl.GetMaxValue() + 1];
			for (int mode = 0; mode < MODE_NAMES.Length; mode++)
			{
				MODE_NAMES[mode] = modeControl.FormatValue(mode);
				ModesHash[MODE_NAMES[mode]] = (VentModeID)mode;
			}
		}
	}
}
