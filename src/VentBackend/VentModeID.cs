namespace VentBackend
{
	/// <summary>
	/// Ventilation modes. The values are VentModel's internal mode ids (IDENT_*), bit numbers of the
	/// control mode masks and indices into UnityID.MODE_NAMES, so they must not change.
	/// </summary>
	public enum VentModeID
	{
		VOID = 0,
		CMV = 1,
		PCMV = 2,
		SIMV = 3,
		PSIMV = 4,
		SPONT = 5,
		APVCMV = 6,
		APVSIMV = 7,
		ASV = 8,
		IASV = 9,
		DUOPAP = 10,
		APRV = 11,
		NIV = 12,
		NIV_ST = 13,
		NCPAP_PS = 14
	}
}
