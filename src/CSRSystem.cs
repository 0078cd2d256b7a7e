using System.Runtime.InteropServices;

/// <summary>
/// The core object shared by the device and AI managers: 856 bytes of unmanaged memory that
/// Module1.afb empties and Module1.afs or aft sets up. ID is the platform number.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 856)]
public unsafe struct CSRSystem
{
    public int ID;
    public fixed char Platform[64];
    public fixed char User[64];
    public fixed char Root[260];
}

/// <summary>
/// The folders under the core's root folder; Module1.aga names each after its code without the
/// prefix. CS.Core.System.GetCSFolder casts 0 to 8 to these codes.
/// </summary>
public enum ZalleRaFolder
{
    ZALLERA_DATA = 0,
    ZALLERA_AI = 1,
    ZALLERA_MAP = 2,
    ZALLERA_ROBOT = 3,
    ZALLERA_PROJECT = 4,
    ZALLERA_CONFIG = 5,
    ZALLERA_LOG = 6,
    ZALLERA_TEMP = 7,
    ZALLERA_DOWNLOAD = 8,
}
