/*
 * Builds the test robot's state machine as a shared object through Robot.Build, then drives it
 * through AILoader's exports. BuildAI adds a load-time constructor, so MySMS is already 7 before
 * any call. The tests check three things: a loaded AI answers its exports; exports the AI lacks,
 * and a disposed or unloaded loader, give fallbacks (-1, false, "" or 0); and a failed LoadAI
 * after a good one leaves only the fallbacks. Each call to BuildAI writes and compiles into its
 * own temporary folder.
 */
using System.Collections.Generic;
using CSR;
using Xunit;

public class AILoaderTests
{
    static string BuildAI(int start)
    {
        SM_AI machine = Robot.Machine();
        // Run at load, so that GetMySMS has something of its own to answer.
        machine.AdvFunction = "\r\n__attribute__((constructor)) static void SetSMS(void) { MySMS = 7; }\r\n";
        string code;
        // shared: true makes gcc build ai.so. The generated source comes back in code, which is
        // not used here.
        return Robot.Build(Robot.Starts[start], true, out code);
    }

    public static IEnumerable<object[]> Starts()
    {
        // Uses the same generator indices as CodeGenerationTests, so every generator's output is
        // also loaded as a library.
        return CodeGenerationTests.Starts();
    }

    [Theory]
    [MemberData(nameof(Starts))]
    public void EachGeneratedAILoadsAndAnswers(int start)
    {
        AILoader loader = new AILoader();
        // The using block disposes the loader at its end, so the assertions after it run against a
        // disposed loader.
        using (loader)
        {
            Assert.True(loader.LoadAI(BuildAI(start)));
            Assert.Equal("Testers", loader.TeamName);
            Assert.True(loader.SetGameID(4));
            Assert.Equal(4, loader.GetGameID());
            // No data has been set and no tick has run, so every listed value is still 0.
            Assert.StartsWith("Distance=0;WheelLeft=0;WheelRight=0;Duration=0;", loader.GetDebugInfo());
            Assert.Equal(0, loader.GetCurAction());
            // SetMyState_1 answers true only for generator index 2 and false for the other two.
            Assert.Equal(start == 2, loader.SetMyState_1(3));
        }
        // A disposed loader gives the fallbacks, and a second Dispose frees nothing twice.
        Assert.Equal(-1, loader.GetGameID());
        loader.UnLoadAI();
        loader.Dispose();
    }

    [Fact]
    public void ARescueAIIsReachedThroughEveryExport()
    {
        AILoader loader = new AILoader();
        Assert.True(loader.LoadAI(BuildAI(0)));
        Assert.True(loader.SetTeamID(2));
        Assert.True(loader.SetSuperObj(10, 20, 3));
        Assert.True(loader.gUpdateRobInfo(1, 30, 40));
        Assert.True(loader.gUpdateObjectInfo(50, 60, 1, 9));
        Assert.Contains("AI_TeamID=2;", loader.GetDebugInfo());
        // Each value passed above shows up in the string. SetSuperObj(10, 20, 3) gives
        // SuperObj_X/Y/Num. gUpdateRobInfo(1, 30, 40) gives OtherRob_SMS and its position.
        // gUpdateObjectInfo(50, 60, 1, 9) gives ObjPositionX/Y, ObjState and ObjDuration. MySMS=7
        // comes from the constructor in BuildAI.
        Assert.Contains("SuperObj_X=10;SuperObj_Y=20;SuperObj_Num=3;OtherRob_SMS=1;OtherRob_PositionX=30;OtherRob_PositionY=40;ObjState=1;ObjPositionX=50;ObjPositionY=60;ObjDuration=9;MySMS=7;", loader.GetDebugInfo());
        Assert.Equal(7, loader.gGetMySMS());
        Assert.False(loader.IsGameEnd());
        Assert.Equal(0, loader.GetTeleport());
        // Exports that the AI lacks give the fallbacks.
        Assert.Equal(-1, loader.GetCurStep());
        Assert.Equal(-1, loader.LoadPy(1));
        Assert.Equal(-1, loader.SetTask(1, 2, 0, 0, 0, 0, 0, 0));
        // UnLoadAI alone, without Dispose, is enough to bring back the fallbacks.
        loader.UnLoadAI();
        Assert.Equal(-1, loader.GetGameID());
        loader.Dispose();
    }

    [Fact]
    public void AMissingFileLeavesTheFallbacks()
    {
        AILoader loader = new AILoader();
        Assert.True(loader.LoadAI(BuildAI(1)));
        // The failed second load also drops the AI that loaded first, so every call below falls
        // back.
        Assert.False(loader.LoadAI("/nonexistent/ai.so"));
        Assert.False(loader.SetGameID(1));
        Assert.Equal(-1, loader.GetGameID());
        Assert.Equal("", loader.GetDebugInfo());
        Assert.Equal(0, loader.gGetMySMS());
        Assert.False(loader.gUpdateRobInfo(1, 2, 3));
        loader.Dispose();
    }
}
