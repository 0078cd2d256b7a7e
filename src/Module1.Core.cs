using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The core object: its memory, its setup and its folders, and the licence and registration
/// calls, which go to the licence server.
/// </summary>
internal unsafe partial class Module1
{
    /// <summary>
    /// Allocates size bytes of unmanaged memory; CSR.NativeLoader.free releases them.
    /// </summary>
    internal static void* @new(uint size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    /// <summary>
    /// Makes the memory an empty core, all zero, and returns the same pointer.
    /// </summary>
    internal static CSRSystem* afb(CSRSystem* core)
    {
        byte* p = (byte*)core;
        for (int i = 0; i < sizeof(CSRSystem); i++)
        {
            p[i] = 0;
        }
        return core;
    }

    /// <summary>
    /// Sets the core up for a platform and a user; the root folder is
    /// &lt;application data&gt;/Platform/User.
    /// </summary>
    internal static void afs(CSRSystem* core, string Platform, string User, int ID)
    {
        aft(core, Platform, ID);
        SetText(core->User, 64, User);
        SetText(core->Root, 260, Path.Combine(new string(core->Root), User));
    }

    /// <summary>
    /// Sets the core up for a category and no user; the root folder is &lt;application data&gt;/Cat.
    /// </summary>
    internal static void aft(CSRSystem* core, string Cat, int ID)
    {
        core->ID = ID;
        SetText(core->Platform, 64, Cat);
        SetText(core->User, 64, "");
        SetText(core->Root, 260, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Cat));
    }

    /// <summary>
    /// Copies text into a fixed buffer of size characters, cut to leave room for the closing zero.
    /// </summary>
    static void SetText(char* buffer, int size, string text)
    {
        int n = Math.Min(text.Length, size - 1);
        for (int i = 0; i < n; i++)
        {
            buffer[i] = text[i];
        }
        buffer[n] = '\0';
    }

    /// <summary>
    /// The folder's path under the core's root folder, created when missing.
    /// </summary>
    internal static string aga(CSRSystem* core, ZalleRaFolder folder)
    {
        string path = Path.Combine(new string(core->Root), folder.ToString().Substring("ZALLERA_".Length));
        Directory.CreateDirectory(path);
        return path;
    }

    internal static string afh(CSRSystem* core, string App)
    {
        return LicenceServer.Ask("Authenticate", App);
    }

    /// <summary>
    /// The licence state of the platform the core is set up for.
    /// </summary>
    internal static string afl(CSRSystem* core)
    {
        return LicenceServer.Ask("GetLicenceState", new string(core->Platform));
    }

    /// <summary>
    /// Days left on the licence; a refused request leaves none.
    /// </summary>
    internal static int afu(CSRSystem* core, string Platform)
    {
        LicenceServer.Ask("Get_CSC_DayInfo", Platform);
        return 0;
    }

    internal static string afv(CSRSystem* core, string Platform)
    {
        return LicenceServer.Ask("Get_CSC_RegInfo", Platform);
    }

    internal static string afw(CSRSystem* core, string Platform)
    {
        return LicenceServer.Ask("Get_CSS_MapInfo", Platform);
    }

    /// <summary>
    /// Registers the platform; a refused request leaves it unregistered (0).
    /// </summary>
    internal static int afx(CSRSystem* core, string Platform)
    {
        LicenceServer.Ask("Reg_CSC", Platform);
        return 0;
    }

    internal static string agc(CSRSystem* core, string web_str, string HID, string WID)
    {
        return LicenceServer.Ask("InitRobot", web_str, HID, WID);
    }

    internal static string agd(CSRSystem* core, string SA, string SB, string SC, string SD)
    {
        return LicenceServer.Ask("IVCall", SA, SB, SC, SD);
    }

    /// <summary>
    /// Whether the server generated the files; a refused request generates nothing.
    /// </summary>
    internal static bool agg(string SS, string SEC, string SC, string SCPP)
    {
        LicenceServer.Ask("Generate", SS, SEC, SC, SCPP);
        return false;
    }
}
