/*
 * Checks CS.Core.System's two initialisers, Init (app, user, platform) and Init_CSC (app,
 * platform). Init answers a refused licence state. The platform each initialiser sets decides what
 * GenerateCode emits. GetCSFolder maps codes 0 to 8 to nine distinct, existing folders under
 * ApplicationData and any other code to "C:\". Every licence call is refused both in a fresh
 * AppDomain, before any Init, and after Init.
 */
using System;
using System.IO;
using Xunit;

public class CoreTests
{
    static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

    [Fact]
    public void InitAnswersTheLicenceStateAndSetsThePlatform()
    {
        Robot.Setup();
        string answer = CS.Core.System.Init("Rescue", "ann", 3);
        // The answer names the refused call and its app argument.
        Assert.StartsWith("Refused by the licence server stand-in: GetLicenceState(Rescue)", answer);
        // Only platform 3's code has UpdateRobInfo.
        Assert.Contains("UpdateRobInfo", CSR.AI_Manager.GenerateCode(Path.GetTempFileName(), null, "R1"));

        CS.Core.System.Init_CSC("Junior", 2);
        // Platform 2 switches the generated code away from platform 3's.
        Assert.DoesNotContain("UpdateRobInfo", CSR.AI_Manager.GenerateCode(Path.GetTempFileName(), null, "R1"));
    }

    [Fact]
    public void EachFolderCodeHasItsOwnFolderUnderTheRoot()
    {
        CS.Core.System.Init("Rescue", "ann", 3);
        string root = Path.Combine(AppData, "Rescue", "ann");
        string[] folders = new string[9];
        for (int k = 0; k < 9; k++)
        {
            folders[k] = CS.Core.System.GetCSFolder(k);
            Assert.Equal(root, Path.GetDirectoryName(folders[k]));
            Assert.True(Directory.Exists(folders[k]));
        }
        // All nine folders are distinct.
        Assert.Equal(9, new System.Collections.Generic.HashSet<string>(folders).Count);
        // Codes outside 0..8, high or negative, give "C:\".
        Assert.Equal("C:\\", CS.Core.System.GetCSFolder(9));
        Assert.Equal("C:\\", CS.Core.System.GetCSFolder(-1));
        // Init also points CsDevManager's work folder at folder 0.
        Assert.Equal(folders[0], CS.Device.CsDevManager.work_dir);

        CS.Core.System.Init_CSC("Junior", 2);
        // Init_CSC has no user, so its folders sit directly under the app's folder.
        Assert.Equal(Path.Combine(AppData, "Junior"), Path.GetDirectoryName(CS.Core.System.GetCSFolder(0)));
    }

    static void AssertAllRefused()
    {
        // Refusals echo the call and its arguments; the numeric calls give 0 and Generate gives
        // false.
        Assert.Contains("Authenticate(app)", CS.Core.System.Authenticate("app"));
        Assert.Equal(0, CS.Core.System.Get_CSC_DayInfo("Rescue"));
        Assert.Contains("Get_CSC_RegInfo(Rescue)", CS.Core.System.Get_CSC_RegInfo("Rescue"));
        Assert.Contains("Get_CSS_MapInfo(Rescue)", CS.Core.System.Get_CSS_MapInfo("Rescue"));
        Assert.Equal(0, CS.Core.System.Reg_CSC("Rescue"));
        Assert.Contains("InitRobot(web, hid, wid)", CS.Core.System.InitRobot("web", "hid", "wid"));
        Assert.Contains("IVCall(a, b, c, d)", CS.Core.System.IVCall("a", "b", "c", "d"));
        Assert.False(CS.Core.System.Generate("ss", "sec", "sc", "scpp"));
    }

    [Fact]
    public void EveryLicenceCallIsRefusedBeforeAndAfterInit()
    {
        // A new application domain has a library that no Init has reached.
        AppDomain fresh = AppDomain.CreateDomain("before Init", null, AppDomain.CurrentDomain.SetupInformation);
        // DoCallBack runs the static method inside the fresh domain, where no Init has run.
        fresh.DoCallBack(AssertAllRefused);
        AppDomain.Unload(fresh);
        CS.Core.System.Init("Rescue", "ann", 3);
        AssertAllRefused();
    }
}
