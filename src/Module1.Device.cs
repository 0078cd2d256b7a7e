using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CS.Device;

/// <summary>
/// Robots' serial ports for CsDevManager, and the registry of USB serial adapters by CID, kept one
/// CID a line in a file in CsDevManager.work_dir.
/// </summary>
internal unsafe partial class Module1
{
    static List<string> registeredCIDs = new List<string>();

    static string RegistryFile
    {
        get { return Path.Combine(CsDevManager.work_dir, "CsDevices.txt"); }
    }

    static ComPort FindPort(ComPara para)
    {
        return CsDevManager.ComPorts.Find(p => p.PortName == para.PortName);
    }

    /// <summary>
    /// Opens the port named in para, unless it is open already, with a background reader, and adds
    /// the robot's parser, replacing one with the same robot ID. False when the port cannot be
    /// opened.
    /// </summary>
    internal static bool akc(ComPara para, string RobotID, ParsePacket parser)
    {
        ComPort port = FindPort(para);
        if (port == null)
        {
            port = new ComPort();
            port.PortName = para.PortName;
            try
            {
                SerialPort sp = port.Port;
                sp.PortName = para.PortName;
                sp.BaudRate = para.BaudRate;
                sp.Parity = para.Parity;
                sp.DataBits = para.DataBits;
                sp.StopBits = para.StopBits;
                sp.WriteTimeout = para.WriteTimeout;
                sp.ReadTimeout = para.ReadTimeout;
                sp.WriteBufferSize = para.WriteBufferSize;
                sp.ReadBufferSize = para.ReadBufferSize;
                sp.DtrEnable = para.DtrEnable;
                sp.RtsEnable = para.RtsEnable;
                sp.Open();
            }
            catch (Exception ex)
            {
                CLR.Archive.Log(ex.Message);
                return false;
            }
            CsDevManager.ComPorts.Add(port);
            // Mono raises no DataReceived, so a thread of its own reads the port.
            Thread reader = new Thread(() => ReadPort(port));
            reader.IsBackground = true;
            reader.Start();
        }

        RobotPacketPaser rp = new RobotPacketPaser();
        rp.robID = RobotID;
        rp.Paser = parser;
        lock (port)
        {
            port.RobotParser.RemoveAll(r => r.robID == RobotID);
            port.RobotParser.Add(rp);
        }
        return true;
    }

    /// <summary>
    /// Hands each chunk of received characters to every parser on the port, until the port is
    /// closed or fails.
    /// </summary>
    static void ReadPort(ComPort port)
    {
        byte[] buffer = new byte[4096];
        try
        {
            while (port.Port.IsOpen)
            {
                if (port.Port.BytesToRead <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                int n = port.Port.Read(buffer, 0, buffer.Length);
                char[] data = new char[n];
                for (int i = 0; i < n; i++)
                {
                    data[i] = (char)buffer[i];
                }
                RobotPacketPaser[] parsers;
                lock (port)
                {
                    parsers = port.RobotParser.ToArray();
                }
                foreach (RobotPacketPaser rp in parsers)
                {
                    rp.Paser(data);
                }
            }
        }
        catch (Exception ex)
        {
            CLR.Archive.Log(ex.Message);
        }
    }

    /// <summary>
    /// Drops the robot's parser, and closes the port when none is left. Returns how many robots
    /// are still on the port, -1 when no open port has that name.
    /// </summary>
    internal static int akh(ComPara para, string RobotID)
    {
        ComPort port = FindPort(para);
        if (port == null)
        {
            return -1;
        }
        lock (port)
        {
            port.RobotParser.RemoveAll(r => r.robID == RobotID);
        }
        if (port.RobotParser.Count == 0)
        {
            port.Port.Close();
            CsDevManager.ComPorts.Remove(port);
        }
        return port.RobotParser.Count;
    }

    internal static void aki(ComPara para, byte[] data, int len)
    {
        ComPort port = FindPort(para);
        if (port != null)
        {
            port.Port.Write(data, 0, len);
        }
    }

    internal static void aki(ComPara para, char[] data)
    {
        ComPort port = FindPort(para);
        if (port != null)
        {
            port.Port.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// Closes and removes every port that is gone: no longer open, or failing when asked for
    /// BytesToRead. Returns how many.
    /// </summary>
    internal static int akj()
    {
        int gone = 0;
        foreach (ComPort port in CsDevManager.ComPorts.ToArray())
        {
            try
            {
                if (port.Port.IsOpen && port.Port.BytesToRead >= 0)
                {
                    continue;
                }
            }
            catch (Exception ex)
            {
                CLR.Archive.Log(ex.Message);
            }
            try
            {
                port.Port.Close();
            }
            catch (Exception ex)
            {
                CLR.Archive.Log(ex.Message);
            }
            CsDevManager.ComPorts.Remove(port);
            gone++;
        }
        return gone;
    }

    /// <summary>
    /// Empties the registry and reads back the CIDs saved in the data folder.
    /// </summary>
    internal static void ajw()
    {
        registeredCIDs.Clear();
        if (File.Exists(RegistryFile))
        {
            foreach (string line in File.ReadAllLines(RegistryFile))
            {
                if (line.Length > 0)
                {
                    registeredCIDs.Add(line);
                }
            }
        }
    }

    /// <summary>
    /// The CID's bytes: the MD5 of the three texts, a null text taken as empty.
    /// </summary>
    internal static byte[] ajs(string software, string userType, string SerialNumber)
    {
        using (MD5 md5 = MD5.Create())
        {
            return md5.ComputeHash(Encoding.UTF8.GetBytes((software ?? "") + (userType ?? "") + (SerialNumber ?? "")));
        }
    }

    /// <summary>
    /// The CID as upper-case hex.
    /// </summary>
    internal static string aju(byte[] cid)
    {
        return BitConverter.ToString(cid).Replace("-", "");
    }

    /// <summary>
    /// Registers the adapter's CID once and saves it; true when it is new.
    /// </summary>
    internal static bool aka(string SerialNumber, string software, string userType, CSRSystem* core)
    {
        string cid = aju(ajs(software, userType, SerialNumber));
        if (registeredCIDs.Contains(cid))
        {
            return false;
        }
        registeredCIDs.Add(cid);
        File.AppendAllText(RegistryFile, cid + Environment.NewLine);
        return true;
    }

    internal static bool ajy(string CID)
    {
        return registeredCIDs.Contains(CID);
    }

    internal static List<string> ajx()
    {
        return new List<string>(registeredCIDs);
    }

    /// <summary>
    /// The product ID in a hardware ID: the hex digits after "PID_"; empty when there is none.
    /// </summary>
    internal static string ajt(string HID)
    {
        int start = HID.IndexOf("PID_");
        if (start < 0)
        {
            return "";
        }
        start += "PID_".Length;
        int end = start;
        while (end < HID.Length && Uri.IsHexDigit(HID[end]))
        {
            end++;
        }
        return HID.Substring(start, end - start);
    }
}
