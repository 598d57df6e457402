/*
 * Holds one settable password string, with no checks on its value.
 */
namespace SELNERIO.ZWave.WCFService {
	public class UserAuth
	{
		#region Properties
		public string password { get; set; }
		#endregion
	}
}
