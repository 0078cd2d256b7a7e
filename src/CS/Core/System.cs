/*
 * Static facade over one native CSRSystem object, held as an unmanaged pointer and reached only
 * through Module1 calls. Init, Init_CSC, InitRobot and IVCall create the object the first time
 * they run. The other methods use the pointer as it stands, so they depend on one of those four
 * having run first. Both Init variants copy the language setting, configure the native object,
 * then pass the same pointer to CSR.AI_Manager and CsDevManager for their own native calls.
 */
using System.Runtime.InteropServices;

namespace CS.Core
{
	public class System
	{
		/// <summary>
		/// Shared by every method in this class. It stays null until one of the initialising
		/// methods allocates it, and nothing here frees it.
		/// </summary>
		unsafe static CSRSystem* m_CSRSystem = null;

		public unsafe static string Authenticate(string App)
		{
			return Module1.afh(m_CSRSystem, App);
		}

		public unsafe static string Init(string Platform, string User, int ID)
		{
			if (m_CSRSystem == null)
			{
				// Allocates an 856-byte block through Module1.@new and passes it to afb. Later
				// calls see a non-null pointer and reuse the same object.
				m_CSRSystem = Module1.afb((CSRSystem*)Module1.@new(856u));
			}

			// The copy happens before afs and the manager Init calls, so CsDevManager.iLanguage
			// must already be set when this method runs.
			CBase.LanHelp.iLanguage = CS.Device.CsDevManager.iLanguage;

			Module1.afs(m_CSRSystem, Platform, User, ID);

			CSR.AI_Manager.Init(m_CSRSystem);
			CS.Device.CsDevManager.Init(m_CSRSystem);

			return Module1.afl(m_CSRSystem);
		}

		public unsafe static void Init_CSC(string Cat, int ID)
		{
			if (m_CSRSystem == null)
			{
				m_CSRSystem = Module1.afb((CSRSystem*)Module1.@new(856u));
			}

			CBase.LanHelp.iLanguage = CS.Device.CsDevManager.iLanguage;

			Module1.aft(m_CSRSystem, Cat, ID);

			CSR.AI_Manager.Init(m_CSRSystem);
			CS.Device.CsDevManager.Init(m_CSRSystem);
		}

		public unsafe static int Get_CSC_DayInfo(string Platform)
		{
			return Module1.afu(m_CSRSystem, Platform);
		}
		public unsafe static string Get_CSS_MapInfo(string Platform)
		{
			return Module1.afw(m_CSRSystem, Platform);
		}
		public unsafe static string Get_CSC_RegInfo(string Platform)
		{
			return Module1.afv(m_CSRSystem, Platform);
		}

		public unsafe static int Reg_CSC(string Platform)
		{
			return Module1.afx(m_CSRSystem, Platform);
		}

		public unsafe static string InitRobot(string web_str, string HID, string WID)
		{
			if (m_CSRSystem == null)
			{
				m_CSRSystem = Module1.afb((CSRSystem*)Module1.@new(856u));
			}
			return Module1.agc(m_CSRSystem, web_str, HID, WID);
		}

		public unsafe static string IVCall(string SA, string SB, string SC, string SD)
		{
			if (m_CSRSystem == null)
			{
				m_CSRSystem = Module1.afb((CSRSystem*)Module1.@new(856u));
			}
			return Module1.agd(m_CSRSystem, SA, SB, SC, SD);
		}

		public unsafe static string GetCSFolder(int folder)
		{
			// Only 0 through 8 are cast to ZalleRaFolder. For example, 9 or -1 return "C:\\"
			// without any native call.
			if (folder >= 0 && folder <= 8)
			{
				return Module1.aga(m_CSRSystem, (ZalleRaFolder)folder);
			}
			return "C:\\";
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
        public static bool Generate(string SS, string SEC, string SC, string SCPP)
		{
            return Module1.agg(SS, SEC, SC, SCPP);
		}
	}
}
