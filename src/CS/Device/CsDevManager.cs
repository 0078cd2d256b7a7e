/*
 * Finds USB serial adapters through WMI, caches the list, and registers each newly seen device
 * with the native layer. ComPortInfo.Update_COMPortsInfo queries Win32_PnPEntity through a
 * ProcessConnection scope. It keeps only captions that name a COM port from a known adapter
 * family, and derives a serial of up to 20 characters from each device ID. When the port count
 * changes, it calls CsDevManager.RegisterCsDevice for serials missing from the previous scan, so
 * CsDevManager.Init, software and userType must be set before that. ComPara carries port settings
 * into CsDevManager's Open, Close and Send wrappers, and ComPort pairs a SerialPort with robot
 * parsers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO.Ports;
using System.Management;

namespace CS.Device
{
	/// <summary>
	/// A Serializable value type whose properties carry ComponentModel Category, Description and
	/// ReadOnly attributes for display in a property grid. Each CsDevManager port call receives its
	/// own copy by value.
	/// </summary>
	[Serializable]
	public struct ComPara
	{
		System.IO.Ports.Parity _Parity;
		int _DataBits;
		System.IO.Ports.StopBits _StopBits;
		int _WriteTimeout;
		int _ReadTimeout;
		/// <summary>
		/// It has no Category attribute, and its property is marked ReadOnly, so a property grid
		/// shows the name but does not let the user edit it.
		/// </summary>
		string _PortName;
		int _BaudRate;
		int _WriteBufferSize;
		int _ReadBufferSize;
		bool _DtrEnable;
		bool _RtsEnable;

        [System.ComponentModel.Description("The scheme for pariting each receieved byte and making each transmitted byte.")]
        [System.ComponentModel.Category("Basic")]
		public System.IO.Ports.Parity Parity
		{
			get { return _Parity; }
			set { _Parity = value; }
		}
        
        [System.ComponentModel.Description("The number of data bits per transmitted/receieved byte.")]
        [System.ComponentModel.Category("Basic")]
        public int DataBits
		{
			get { return _DataBits; }
			set { _DataBits = value; }
		}
        
        [System.ComponentModel.Description("The number of stop bits per transmitted/receieved byte.")]
        [System.ComponentModel.Category("Basic")]
        public System.IO.Ports.StopBits StopBits
		{
			get { return _StopBits; }
			set { _StopBits = value; }
		}
        
        [System.ComponentModel.Description("The write time out in milliseconds.")]
        [System.ComponentModel.Category("Advanced")]
        public int WriteTimeout
		{
			get { return _WriteTimeout; }
			set { _WriteTimeout = value; }
		}
        
        [System.ComponentModel.Description("The read time out in milliseconds.")]
        [System.ComponentModel.Category("Advanced")]
        public int ReadTimeout
		{
			get { return _ReadTimeout; }
			set { _ReadTimeout = value; }
		}
        
        [System.ComponentModel.Description("The name of communication port to open.")]
        [System.ComponentModel.ReadOnly(true)]
		public string PortName
		{
			get { return _PortName; }
			set { _PortName = value; }
		}

        [System.ComponentModel.Description("The baud rate to use on this port.")]
        [System.ComponentModel.Category("Basic")]
        public int BaudRate
		{
			get { return _BaudRate; }
			set { _BaudRate = value; }
		}
        
        [System.ComponentModel.Description("The size of write buffer in bytes. This is maxium number of read bytes which can be buffered.")]
        [System.ComponentModel.Category("Advanced")]
        public int WriteBufferSize
		{
			get { return _WriteBufferSize; }
			set { _WriteBufferSize = value; }
		}
        
        [System.ComponentModel.Description("The size of read buffer in bytes. This is maxium number of bytes which can be queued for read.")]
        [System.ComponentModel.Category("Advanced")]
        public int ReadBufferSize
		{
			get { return _ReadBufferSize; }
			set { _ReadBufferSize = value; }
		}
        
        [System.ComponentModel.Description("Whether to enable the Data Terminal Ready (RTS) line during communication.")]
        [System.ComponentModel.Category("Advanced")]
        public bool DtrEnable
		{
			// U1 marshalling sends this bool across to native code as a single byte instead of the
			// default four-byte form. RtsEnable and ComPortInfo.bRegged do the same.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _DtrEnable; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { _DtrEnable = value; }
		}

        [System.ComponentModel.Description("Whether to enable the Request to Send (RTS) line during communication.")]
        [System.ComponentModel.Category("Advanced")]
        public bool RtsEnable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _RtsEnable; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { _RtsEnable = value; }
		}

	}

    /// <summary>
    /// Pairs a robot ID with the delegate that handles that robot's incoming data. A ComPort holds
    /// a list of these, so several robots can share one port.
    /// </summary>
    public class RobotPacketPaser
    {
        public string robID;
        public ParsePacket Paser;
    }
	/// <summary>
	/// The constructor creates Port and RobotParser, so neither starts out null. PortName is a
	/// separate field from Port.PortName, and this class does not keep them in step.
	/// </summary>
	public class ComPort
	{
        public SerialPort Port;
        public string PortName;
		public List<RobotPacketPaser> RobotParser;
        public ComPort()
        {
            this.Port = new SerialPort();
            this.RobotParser = new List<RobotPacketPaser>();
        }
	}

    internal class ProcessConnection
    {
        /// <summary>
        /// Sets up a WMI connection that uses impersonation, default authentication, and privileges
        /// enabled for calls made through the scope.
        /// </summary>
        public static ConnectionOptions ProcessConnectionOptions()
        {
            ConnectionOptions options = new ConnectionOptions();
            options.Impersonation = ImpersonationLevel.Impersonate;
            options.Authentication = AuthenticationLevel.Default;
            options.EnablePrivileges = true;
            return options;
        }


        public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
        {
            ManagementScope connectScope = new ManagementScope();
            // Puts two backslashes before the machine name and appends the namespace path. For
            // example, "PC1" with "\root\CIMV2" gives "\\PC1\root\CIMV2".
            connectScope.Path = new ManagementPath("\\\\" + machineName + path);
            connectScope.Options = options;
            // Connects before returning, so a connection failure shows up here rather than at the
            // first query.
            connectScope.Connect();
            return connectScope;
        }
    }
	#region Com Port Info


    /// <summary>
    /// One USB serial adapter found by the latest scan. The static list caches the whole scan and
    /// is shared by the static getters.
    /// </summary>
    public class ComPortInfo
    {
        private string name = String.Empty;
        private string description = String.Empty;
        private string serial_number = String.Empty;
        private string cid = String.Empty;
        private bool regged = false;


        public string Name { get { return this.name; } set{ this.name = value; } }
        public string Description { get { return this.description; } set { this.description = value; } }
        public string SerialNumber { get { return this.serial_number; } set { this.serial_number = value; } }
        public string CID { get { return this.cid; } set { this.cid = value; } }
        public bool bRegged { [return: MarshalAs(UnmanagedType.U1)] get { return this.regged; } [param: MarshalAs(UnmanagedType.U1)] set { this.regged = value; } }

		/// <summary>
		/// Null until the first Update_COMPortsInfo call. Until then, both getters return an empty
		/// list.
		/// </summary>
		static List<ComPortInfo> _ComPortInfoList = null; 
		public override string ToString()
		{
			return this.name;
		}
        public static void Update_COMPortsInfo()
        {
            string pnpDeviceID;
            int i;
            ComPortInfo portInfo;

            List<ComPortInfo> temp_list = new List<ComPortInfo>();

            String temp_description = null;

            ConnectionOptions connectOptions = ProcessConnection.ProcessConnectionOptions();
            ManagementScope connectScope = ProcessConnection.ConnectionScope(Environment.MachineName, connectOptions, @"\root\CIMV2");
            // ConfigManagerErrorCode = 0 keeps only devices that Windows reports as working.
            ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");

            using ( ManagementObjectSearcher searcher = new ManagementObjectSearcher(connectScope, objectQuery))
            {
                using ( ManagementObjectCollection ports = searcher.Get())
                {
                    foreach ( ManagementObject port in ports)
                    {
                        if (port != null)
                        {
                            object captionObj = port["Caption"];   
                            if (captionObj != null)
                            {
                                temp_description = captionObj.ToString();   
                                // Captions without "(COM" are skipped, since they do not name a
                                // serial port.
                                if (temp_description.Contains("(COM"))
                                {
                                    // Only these adapter families are kept. GetArduinoCOMPorts
                                    // narrows the set again later.
                                    if (temp_description.Contains("USB Serial") || temp_description.Contains("USB-SERIAL") || temp_description.Contains("CP210x") || temp_description.Contains("Arduino") || temp_description.Contains("2560") || temp_description.Contains("CH340"))
                                    {
                                        portInfo = new ComPortInfo();   
                                        // Takes the text from the last "(COM" to the end, then
                                        // drops the parentheses. For example, "USB Serial Port
                                        // (COM3)" becomes "COM3".
                                        String portNamePart = temp_description.Substring(temp_description.LastIndexOf("(COM"));   
                                        String portName = portNamePart.Replace("(", String.Empty).Replace(")", String.Empty);   
                                        portInfo.name = portName;   
                                        portInfo.description = temp_description;   
                                        // The entry is listed before its serial is filled in. The
                                        // list holds the same reference, so the later assignment
                                        // still reaches it.
                                        temp_list.Add(portInfo); 
                                            
                                        pnpDeviceID = port["DeviceID"].ToString();
                                        if (pnpDeviceID == null || pnpDeviceID.Length <= 0)
                                        {
                                            portInfo.serial_number = "00000000000000000000";
                                        }
                                       else
                                        {
                                            portInfo.serial_number = "";
                                            // Walks the device ID backwards, keeping only ASCII
                                            // digits and letters, so the serial comes out
                                            // reversed. The walk stops at 20 characters. For
                                            // example, "AB-12" yields "21BA".
                                            for (i = pnpDeviceID.Length - 1; i >= 0; i--)
                                            {
                                                if ((pnpDeviceID[i] >= 0x30 && pnpDeviceID[i] <= 0x39)
                                                    || (pnpDeviceID[i] >= 0x61 && pnpDeviceID[i] <= 0x7a)
                                                    || (pnpDeviceID[i] >= 0x41 && pnpDeviceID[i] <= 0x5a))
                                                {
                                                    portInfo.serial_number += pnpDeviceID[i];
                                                    if (portInfo.serial_number.Length >= 20)
                                                        break;
                                                }
                                            }

                                            if (portInfo.serial_number.Length < 20)
                                            {
                                                // Adds one "0" for each position from the device
                                                // ID's length up to 20. For example, "AB-12" (length
                                                // 5) gets 15 zeros, and an ID of 20 or more
                                                // characters gets none.
                                                for (i = pnpDeviceID.Length; i < 20; i++)
                                                {
                                                    portInfo.serial_number += "0";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
   

            // An equal count is treated as no change: the cache is replaced but nothing is
            // registered, so swapping one adapter for another between scans registers nothing.
            if (_ComPortInfoList != null && _ComPortInfoList.Count == temp_list.Count)
            {
                _ComPortInfoList = temp_list;
            }
            else
            {
                // 이전에 없던 포트가 새로 생겨났으므로 이를 Manager에 등록하자
                foreach (ComPortInfo info in temp_list)
                {
                    // Only ports not already in the previous scan are registered.
                    bool known = false;
                    // On the first scan the previous list is null, so every serial found is
                    // registered.
                    if (_ComPortInfoList != null)
                    {
                        foreach (ComPortInfo info2 in _ComPortInfoList)
                        {
							// Matches on the derived serial, not the port name, so a device that
							// moved to another COM number still counts as known.
							if(info.SerialNumber.Equals(info2.serial_number))
							{
								known = true;
								break;
							}
                        }
                    }

					if (!known)
						CsDevManager.RegisterCsDevice(info.serial_number);
                }

                // Replaced only after registration, so the next scan compares against this one.
                _ComPortInfoList = temp_list;
            }
        }

        /// <summary>
        /// Returns a new list on each call, but the ComPortInfo objects inside it are shared with
        /// the cache.
        /// </summary>
        public static List<ComPortInfo> GetUSBComPort()
        {
            List<ComPortInfo> temp = new List<ComPortInfo>();

            if (_ComPortInfoList == null)
            {
                return temp;
            }

            foreach ( ComPortInfo info in _ComPortInfoList)
            {
                temp.Add(info);
            }

            return temp;
        }

		public static List<ComPortInfo> GetArduinoCOMPorts()
		{
			List<ComPortInfo> list = new List<ComPortInfo>();
			if (_ComPortInfoList == null)
			{
				return list;
			}
			foreach (ComPortInfo info in _ComPortInfoList)
			{
				// Leaves out the generic "USB Serial" and "USB-SERIAL" matches. "CP210" still
				// matches the "CP210x" captions that the scan keeps.
				if ((info.description.Contains("Arduino") || info.description.Contains("2560")) || (info.description.Contains("CP210") || info.description.Contains("CH340")))
				{
					list.Add(info);
				}
			}
			return list;
		}
	}
	#endregion
	
	#region CsDevManager
	/// <summary>
	/// Static wrapper over native port, robot and device-registration calls. Init stores the
	/// CSRSystem pointer and the data folder. RegisterCsDevice uses that pointer plus software and
	/// userType, so all three must be set before a scan registers anything.
	/// </summary>
	public sealed class CsDevManager
	{
		unsafe static CSRSystem* csr_system;
		/// <summary>
		/// CS.Core.System.Init and Init_CSC copy this into CBase.LanHelp.iLanguage. It is 0 unless
		/// a caller sets it first.
		/// </summary>
		public static int iLanguage = 0;

        public static string software;
        public static string userType;
        public static string work_dir;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Open(ComPara port_para, string RobotID, ParsePacket packet_paser)
        {
            return Module1.akc(port_para, RobotID, packet_paser);
        }

        public static int Close(ComPara port_para, string RobotID)
        {
            return Module1.akh(port_para, RobotID);
        }

        /// <summary>
        /// There are two Send overloads: one takes a byte array and an explicit length, the other a
        /// char array with no length.
        /// </summary>
        public static void Send(ComPara port_para, Byte[] data, int len)
        {
            Module1.aki(port_para, data, len);
        }
        public static void Send(ComPara port_para, char[] data)
        {
            Module1.aki(port_para, data);
        }
		public static int DetectUnplug()
		{
			return Module1.akj();
		}

		/// <summary>
		/// Called from CS.Core.System.Init and Init_CSC with the shared native object. work_dir is
		/// resolved from the ZALLERA_DATA folder before ajw runs.
		/// </summary>
		public unsafe static void Init(CSRSystem* csr_sys)
		{
			csr_system = csr_sys;
			work_dir = Module1.aga(csr_sys, ZalleRaFolder.ZALLERA_DATA);
            Module1.ajw();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool FindRobot(string CID)
		{
			return Module1.ajy(CID);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsCorretPID(string HID, string PID)
		{
			// Uses plain string equality against the value ajt derives from HID, so case and
			// whitespace must match exactly.
			return PID == Module1.ajt(HID);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		static public unsafe bool RegisterCsDevice(string SerialNumber)
		{
			// Uses the static software, userType and csr_system fields as they stand, so a call
			// made before they are set passes null values.
			return Module1.aka(SerialNumber, software, userType, csr_system);
		}

		static public string GetCID(string SerialNumber)
		{
			// Takes two native steps: ajs combines software, userType and the serial, then aju
			// turns that result into the returned CID.
			return Module1.aju(Module1.ajs(software, userType, SerialNumber));
		}

		static public List<string> GetAllCIDs()
		{
			return Module1.ajx();
		}

		#region  RobotPacketParser
		/// <summary>
		/// A static list of open ports shared by all callers. Nothing in this class adds to it or
		/// clears it.
		/// </summary>
		public static List<ComPort> ComPorts = new List<ComPort>();
		#endregion

		public static string sp_data = "";
	}
	#endregion

}
