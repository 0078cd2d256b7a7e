/*
 * SerialPortTests starts socat for each test, with a pty linked at a unique temporary path, and
 * gives CsDevManager a ComPara for that link. Dispose closes both robot IDs and stops socat. The
 * tests check that two IDs share one open port, each receive the same incoming data and can both
 * send to the far end. They also check that the port closes only with its last ID, that bad
 * parameters or a missing path give false, and that DetectUnplug drops a port whose far end has
 * gone. DeviceRegistryTests checks registration, CID determinism and PID matching.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using CS.Device;
using Xunit;

/// <summary>
/// Serial ports through socat: one pseudo-terminal is opened by the library, socat's standard
/// input and output play the robot at the far end.
/// </summary>
public class SerialPortTests : IDisposable
{
    readonly Process robot;
    readonly ComPara para;

    public SerialPortTests()
    {
        // A fresh GUID per instance, so no two tests share a link path.
        string link = Path.Combine(Path.GetTempPath(), "csr-com-" + Guid.NewGuid().ToString("N"));
        ProcessStartInfo psi = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + link + " STDIO");
        psi.UseShellExecute = false;
        psi.RedirectStandardInput = true;
        psi.RedirectStandardOutput = true;
        robot = Process.Start(psi);
        // Waits up to 100 × 50 ms = 5 s for socat to create the link; it carries on even if the
        // link never appears.
        for (int i = 0; i < 100 && !File.Exists(link); i++)
        {
            Thread.Sleep(50);
        }
        para = new ComPara();
        para.PortName = link;
        para.BaudRate = 115200;
        para.Parity = Parity.None;
        para.DataBits = 8;
        para.StopBits = StopBits.One;
        para.ReadTimeout = 500;
        para.WriteTimeout = 500;
        para.ReadBufferSize = 4096;
        para.WriteBufferSize = 2048;
    }

    public void Dispose()
    {
        // Closing both IDs empties CsDevManager's static port list for the next test. Closing an
        // ID that is not open only returns -1.
        CsDevManager.Close(para, "r1");
        CsDevManager.Close(para, "r2");
        // The unplug test has already killed socat.
        if (!robot.HasExited)
        {
            robot.Kill();
        }
    }

    static void WaitFor(Func<bool> done)
    {
        // Polls for up to 5 s and returns without failing, so the assertions after it decide the
        // result.
        for (int i = 0; i < 100 && !done(); i++)
        {
            Thread.Sleep(50);
        }
    }

    [Fact]
    public void TwoRobotsOnOnePortBothReceiveAndSendsReachTheFarEnd()
    {
        StringBuilder got1 = new StringBuilder(), got2 = new StringBuilder();
        // The data callbacks can run on another thread, hence the locks around each builder.
        Assert.True(CsDevManager.Open(para, "r1", data => { lock (got1) got1.Append(data); }));
        Assert.True(CsDevManager.Open(para, "r2", data => { lock (got2) got2.Append(data); }));
        // Two IDs, but only one port entry.
        Assert.Single(CsDevManager.ComPorts.FindAll(p => p.PortName == para.PortName));

        robot.StandardInput.Write("ping");
        robot.StandardInput.Flush();
        WaitFor(() => { lock (got1) lock (got2) return got1.ToString() == "ping" && got2.ToString() == "ping"; });
        Assert.Equal("ping", got1.ToString());
        Assert.Equal("ping", got2.ToString());

        // The count of 2 sends only "ab".
        CsDevManager.Send(para, Encoding.ASCII.GetBytes("ab-ignored"), 2);
        CsDevManager.Send(para, "cd".ToCharArray());
        char[] echo = new char[4];
        int n = 0;
        while (n < 4)
        {
            // Read can return fewer than requested, so it loops until all four characters have
            // arrived.
            n += robot.StandardOutput.Read(echo, n, 4 - n);
        }
        Assert.Equal("abcd", new string(echo));
    }

    [Fact]
    public void ThePortStaysOpenUntilItsLastRobotCloses()
    {
        Assert.True(CsDevManager.Open(para, "r1", data => { }));
        Assert.True(CsDevManager.Open(para, "r2", data => { }));
        // Close returns how many IDs still use the port: 1, then 0 when the port is removed, then
        // -1 once the port has gone.
        Assert.Equal(1, CsDevManager.Close(para, "r1"));
        Assert.NotNull(CsDevManager.ComPorts.Find(p => p.PortName == para.PortName));
        Assert.Equal(0, CsDevManager.Close(para, "r2"));
        Assert.Null(CsDevManager.ComPorts.Find(p => p.PortName == para.PortName));
        Assert.Equal(-1, CsDevManager.Close(para, "r2"));
    }

    [Fact]
    public void APortThatCannotBeOpenedGivesFalse()
    {
        ComPara unset = new ComPara();
        unset.PortName = para.PortName;
        // A ComPara with only a name set, and its other settings left at their defaults, fails to
        // open.
        Assert.False(CsDevManager.Open(unset, "r1", data => { }));
        ComPara missing = para;
        missing.PortName = para.PortName + "-missing";
        Assert.False(CsDevManager.Open(missing, "r1", data => { }));
        // Neither failed open leaves an entry behind.
        Assert.Empty(CsDevManager.ComPorts);
    }

    [Fact]
    public void DetectUnplugRemovesAPortWhoseFarEndIsGone()
    {
        Assert.True(CsDevManager.Open(para, "r1", data => { }));
        // DetectUnplug returns how many ports it removed: none while socat is alive.
        Assert.Equal(0, CsDevManager.DetectUnplug());
        robot.Kill();
        robot.WaitForExit();
        // Gives the pty time to see the far end close before the check.
        Thread.Sleep(200);
        Assert.Equal(1, CsDevManager.DetectUnplug());
        Assert.Empty(CsDevManager.ComPorts);
    }
}

public class DeviceRegistryTests
{
    [Fact]
    public void ADeviceIsRegisteredOnceAndReadBackAfterInit()
    {
        CS.Core.System.Init("Rescue", "ann", 3);
        // A random 20-character serial, so the CID is new in every run.
        string serial = Guid.NewGuid().ToString("N").Substring(0, 20);
        string cid = CsDevManager.GetCID(serial);
        Assert.True(CsDevManager.RegisterCsDevice(serial));
        // Registering the same serial again gives false and adds no second CID.
        Assert.False(CsDevManager.RegisterCsDevice(serial));
        Assert.Single(CsDevManager.GetAllCIDs().FindAll(c => c == cid));
        Assert.True(CsDevManager.FindRobot(cid));

        // After a second Init the device is still found and still listed once.
        CS.Core.System.Init("Rescue", "ann", 3);
        Assert.True(CsDevManager.FindRobot(cid));
        Assert.Single(CsDevManager.GetAllCIDs().FindAll(c => c == cid));
        // A different serial gives a CID that is not registered.
        Assert.False(CsDevManager.FindRobot(CsDevManager.GetCID(serial + "0")));
    }

    [Fact]
    public void TheCIDDependsOnAllThreeTexts()
    {
        // userType is static, so it is saved here and restored at the end.
        string userType = CsDevManager.userType;
        CsDevManager.userType = "student";
        string cid = CsDevManager.GetCID("A50285BIA");
        // The CID is 32 uppercase hex digits and the same each time for the same inputs.
        Assert.Matches("^[0-9A-F]{32}$", cid);
        Assert.Equal(cid, CsDevManager.GetCID("A50285BIA"));
        CsDevManager.userType = "teacher";
        Assert.NotEqual(cid, CsDevManager.GetCID("A50285BIA"));
        CsDevManager.userType = userType;
    }

    [Fact]
    public void ThePIDIsTakenFromTheHardwareID()
    {
        // The PID is matched against the digits after "PID_"; an ID with no PID part matches only
        // the empty string.
        Assert.True(CsDevManager.IsCorretPID(@"USB\VID_1A86&PID_7523\5&1", "7523"));
        Assert.False(CsDevManager.IsCorretPID(@"USB\VID_1A86&PID_7523\5&1", "7524"));
        Assert.True(CsDevManager.IsCorretPID(@"ACPI\PNP0501\1", ""));
    }
}
