namespace AutoGRAPHMobile.Server {
	/// <summary>
	/// Node type of a map page request (ApiMobile/LastPosition): a vehicle, a group or an organisation.
	/// </summary>
	static class ContScreen {
		internal const int CS_Unit = 0;
		internal const int CS_Group = 1;
		internal const int CS_Org = 2;
	}
}
