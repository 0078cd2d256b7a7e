/*
 * Writes a tab-separated device table to a temporary file and points WMI_DEVICE_TABLE at it.
 * Update_COMPortsInfo then rescans from that table. The test checks which ports are kept as USB
 * serial and as Arduino ports, the serial numbers derived from their device IDs, and that each
 * derived serial's CID is registered with CsDevManager.
 */
using System;
using System.IO;
using CS.Device;
using Xunit;

public class ComPortInfoTests
{
    [Fact]
    public void TheScanKeepsUSBSerialAdaptersAndRegistersThem()
    {
        Assert.Empty(ComPortInfo.GetUSBComPort());
        Assert.Empty(ComPortInfo.GetArduinoCOMPorts());

        // Init runs before the scan, which registers the ports it keeps.
        CS.Core.System.Init("Rescue", "ann", 3);
        string table = Path.GetTempFileName();
        File.WriteAllLines(table, new[]
        {
            "Caption\tDeviceID\tConfigManagerErrorCode",
            "USB Serial Port (COM5)\tFTDIBUS\\A50285BIA\t0",
            "Arduino Mega 2560 (COM7)\tUSB\\VID_2341&PID_0042\\5&1\t0",
            "Communications Port (COM1)\tACPI\\PNP0501\\1\t0",
            "USB-SERIAL CH340 (COM9)\tUSB\\VID_1A86&PID_7523\\5&2\t22",
        });
        Environment.SetEnvironmentVariable("WMI_DEVICE_TABLE", table);
        ComPortInfo.Update_COMPortsInfo();

        var ports = ComPortInfo.GetUSBComPort();
        // COM1 is dropped for its ACPI device ID, and COM9 for its nonzero error code (22).
        Assert.Equal(new[] { "COM5", "COM7" }, ports.ConvertAll(p => p.Name).ToArray());
        // The device IDs' letters and digits backwards, at most twenty; padded by how much the
        // whole ID is under twenty.
        Assert.Equal(new[] { "AIB58205ASUBIDTF000", "152400DIP1432DIVBSU" }, ports.ConvertAll(p => p.SerialNumber).ToArray());
        // Only the device ID under USB counts as Arduino; the FTDIBUS one does not.
        Assert.Equal(new[] { "COM7" }, ComPortInfo.GetArduinoCOMPorts().ConvertAll(p => p.Name).ToArray());
        Assert.Contains(CsDevManager.GetCID("AIB58205ASUBIDTF000"), CsDevManager.GetAllCIDs());
        Assert.Contains(CsDevManager.GetCID("152400DIP1432DIVBSU"), CsDevManager.GetAllCIDs());
    }
}
