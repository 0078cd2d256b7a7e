/*
 * Loads a native AI library into a caller-supplied CLoader and keeps each export's address, or
 * zero where the library lacks that export. Each wrapper turns a stored address into a cdecl
 * delegate when it is called. A missing export gives a fixed fallback: false, -1, 0, null, or no
 * action. CLoader_LoadAI comes first, then any of the wrappers, then CLoader_UnLoadAI, or delete
 * to unload and also free the struct's memory.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// One loaded AI library: its handle and the addresses of its exports, zero where the library
/// has none. 756 bytes of unmanaged memory, as AILoader allocates it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4, Size = 756)]
internal struct CLoader
{
    /// <summary>
    /// Zero means nothing is loaded; CLoader_UnLoadAI checks it before closing.
    /// </summary>
    public IntPtr Library;
    /// <summary>
    /// Fn turns any of these that is zero into a null delegate, which triggers the wrapper's
    /// fallback.
    /// </summary>
    public IntPtr SetGameID, SetMyState_1, SetTeamID, GetGameID, LoadPy, UnLoadPy, GetDebugInfo, GetCurAction, IsGameEnd,
        SetSuperObj, GetTeleport, GetCurStep, SetTask, SetImgSize, GetMySMS, UpdateRobInfo, UpdateObjectInfo, GetTeamName;
}

namespace CSR
{
    /// <summary>
    /// Loads an AI library (kernel32 on Windows, libdl elsewhere) and calls its cdecl exports.
    /// Where an export is missing a call does nothing and gives AILoader's own fallback.
    /// </summary>
    internal static unsafe class NativeLoader
    {
        /// <summary>
        /// These signatures must match the library's C exports, because nothing here checks that
        /// they do.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void Act();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void Act1(int a);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void Act2(int a, int b);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void Act3(int a, int b, int c);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void Act4(int a, int b, int c, int d);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int Fun();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int Fun1(int a);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr Text();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int Task(int stepID, int ActID, float X, float Y, float Z, float rHead, int WaitTime, int bSucktionCup);

        /// <summary>
        /// Picks kernel32 on Win32NT and libdl on every other platform, for loading and lookups
        /// alike.
        /// </summary>
        static readonly bool Windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        /// <summary>
        /// Allocated once and handed to every caller of CLoader_GetDebugInfo that gets no text, so
        /// no caller may free it.
        /// </summary>
        static readonly IntPtr EmptyText = Marshal.StringToHGlobalAnsi("");

        [DllImport("kernel32", CharSet = CharSet.Unicode)] static extern IntPtr LoadLibrary(string fileName);
        /// <summary>
        /// Export names are ANSI strings, so this import marshals the name as ANSI while
        /// LoadLibrary takes Unicode.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi)] static extern IntPtr GetProcAddress(IntPtr module, string name);
        [DllImport("kernel32")] static extern bool FreeLibrary(IntPtr module);
        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string fileName, int flags);
        [DllImport("libdl.so.2")] static extern IntPtr dlsym(IntPtr handle, string name);
        [DllImport("libdl.so.2")] static extern int dlclose(IntPtr handle);

        /// <summary>
        /// Builds a new delegate on each call; a zero address gives null instead.
        /// </summary>
        static T Fn<T>(IntPtr export) where T : class
        {
            return export == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer<T>(export);
        }

        /// <summary>
        /// Both lookups return zero for a name the library does not export.
        /// </summary>
        static IntPtr Export(IntPtr library, string name)
        {
            return Windows ? GetProcAddress(library, name) : dlsym(library, name);
        }

        /// <summary>
        /// Loads the library and finds its exports; false when it cannot be loaded.
        /// </summary>
        internal static bool CLoader_LoadAI(CLoader* l, string DllName)
        {
            *l = new CLoader();
            // When loading fails, the struct stays all zero, so a later CLoader_UnLoadAI or delete
            // closes nothing.
            IntPtr h = Windows ? LoadLibrary(DllName) : dlopen(DllName, 2 /* RTLD_NOW */);
            if (h == IntPtr.Zero)
            {
                return false;
            }
            l->Library = h;
            // Names must match the exports exactly; each one that is missing stays zero.
            l->SetGameID = Export(h, "SetGameID");
            l->SetMyState_1 = Export(h, "SetMyState_1");
            l->SetTeamID = Export(h, "SetTeamID");
            l->GetGameID = Export(h, "GetGameID");
            l->LoadPy = Export(h, "LoadPy");
            l->UnLoadPy = Export(h, "UnLoadPy");
            l->GetDebugInfo = Export(h, "GetDebugInfo");
            l->GetCurAction = Export(h, "GetCurAction");
            l->IsGameEnd = Export(h, "IsGameEnd");
            l->SetSuperObj = Export(h, "SetSuperObj");
            l->GetTeleport = Export(h, "GetTeleport");
            l->GetCurStep = Export(h, "GetCurStep");
            l->SetTask = Export(h, "SetTask");
            l->SetImgSize = Export(h, "SetImgSize");
            l->GetMySMS = Export(h, "GetMySMS");
            l->UpdateRobInfo = Export(h, "UpdateRobInfo");
            l->UpdateObjectInfo = Export(h, "UpdateObjectInfo");
            l->GetTeamName = Export(h, "GetTeamName");
            return true;
        }

        /// <summary>
        /// Zeroes the struct after closing, so a repeated call closes nothing and every wrapper
        /// falls back.
        /// </summary>
        internal static void CLoader_UnLoadAI(CLoader* l)
        {
            if (l->Library != IntPtr.Zero)
            {
                if (Windows)
                {
                    FreeLibrary(l->Library);
                }
                else
                {
                    dlclose(l->Library);
                }
            }
            *l = new CLoader();
        }

        /// <summary>
        /// Releases memory from Module1.@new, which allocates with AllocHGlobal.
        /// </summary>
        internal static void free(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>
        /// Unloads and frees a loader; a null pointer is left alone.
        /// </summary>
        internal static void delete(void* p, uint size)
        {
            if (p != null)
            {
                // Unloads while the struct is still readable, before its memory is released.
                CLoader_UnLoadAI((CLoader*)p);
                free(p);
            }
        }

        /// <summary>
        /// Returns false without calling when the export is missing, true once it has run.
        /// </summary>
        static bool Call(IntPtr export, int a)
        {
            Act1 f = Fn<Act1>(export);
            if (f == null)
            {
                return false;
            }
            f(a);
            return true;
        }

        /// <summary>
        /// Returns the export's result, or fallback when the export is missing.
        /// </summary>
        static int Get(IntPtr export, int fallback)
        {
            Fun f = Fn<Fun>(export);
            return f == null ? fallback : f();
        }

        static bool Call3(IntPtr export, int a, int b, int c)
        {
            Act3 f = Fn<Act3>(export);
            if (f == null)
            {
                return false;
            }
            f(a, b, c);
            return true;
        }

        internal static bool CLoader_SetGameID(CLoader* l, int GameID) { return Call(l->SetGameID, GameID); }
        internal static bool CLoader_SetMyState_1(CLoader* l, int State_1) { return Call(l->SetMyState_1, State_1); }
        internal static bool CLoader_SetTeamID(CLoader* l, int TeamID) { return Call(l->SetTeamID, TeamID); }
        /// <summary>
        /// Missing getters give -1, but a missing IsGameEnd gives 0, so the game reads as not
        /// ended, and GetMySMS gives 0.
        /// </summary>
        internal static int CLoader_GetGameID(CLoader* l) { return Get(l->GetGameID, -1); }
        internal static int CLoader_GetCurAction(CLoader* l) { return Get(l->GetCurAction, -1); }
        internal static bool CLoader_IsGameEnd(CLoader* l) { return Get(l->IsGameEnd, 0) != 0; }
        internal static int CLoader_GetTeleport(CLoader* l) { return Get(l->GetTeleport, -1); }
        internal static int CLoader_GetCurStep(CLoader* l) { return Get(l->GetCurStep, -1); }
        internal static int CLoader_gGetMySMS(CLoader* l) { return Get(l->GetMySMS, 0); }
        /// <summary>
        /// Arguments are passed in the order shown: X, Y, num here and sms, X, Y below.
        /// </summary>
        internal static bool CLoader_SetSuperObj(CLoader* l, int X, int Y, int num) { return Call3(l->SetSuperObj, X, Y, num); }
        internal static bool CLoader_gUpdateRobInfo(CLoader* l, int sms, int X, int Y) { return Call3(l->UpdateRobInfo, sms, X, Y); }

        /// <summary>
        /// Returns -1 when LoadPy is missing, otherwise the library's result for RobID.
        /// </summary>
        internal static int CLoader_LoadPy(CLoader* l, int RobID)
        {
            Fun1 f = Fn<Fun1>(l->LoadPy);
            return f == null ? -1 : f(RobID);
        }

        /// <summary>
        /// A missing UnLoadPy or SetImgSize is skipped silently, with no result to show it.
        /// </summary>
        internal static void CLoader_UnLoadPy(CLoader* l)
        {
            Act f = Fn<Act>(l->UnLoadPy);
            if (f != null)
            {
                f();
            }
        }

        internal static void CLoader_SetImgSize(CLoader* l, int width, int height)
        {
            Act2 f = Fn<Act2>(l->SetImgSize);
            if (f != null)
            {
                f(width, height);
            }
        }

        /// <summary>
        /// Returns false when the export is missing, true after it runs.
        /// </summary>
        internal static bool CLoader_gUpdateObjectInfo(CLoader* l, int X, int Y, int state, int duration)
        {
            Act4 f = Fn<Act4>(l->UpdateObjectInfo);
            if (f == null)
            {
                return false;
            }
            f(X, Y, state, duration);
            return true;
        }

        /// <summary>
        /// Returns -1 when SetTask is missing; the four positions travel as C floats.
        /// </summary>
        internal static int CLoader_SetTask(CLoader* l, int stepID, int ActID, float X, float Y, float Z, float rHead, int WaitTime, int bSucktionCup)
        {
            Task f = Fn<Task>(l->SetTask);
            return f == null ? -1 : f(stepID, ActID, X, Y, Z, rHead, WaitTime, bSucktionCup);
        }

        /// <summary>
        /// The AI's debug text; an empty C string where the export is missing or gives null.
        /// </summary>
        internal static sbyte* CLoader_GetDebugInfo(CLoader* l)
        {
            Text f = Fn<Text>(l->GetDebugInfo);
            // A null from the export is treated like a missing export.
            IntPtr text = f == null ? IntPtr.Zero : f();
            return (sbyte*)(text == IntPtr.Zero ? EmptyText : text);
        }

        /// <summary>
        /// The AI's team name, or null where the library does not export GetTeamName.
        /// </summary>
        internal static sbyte* CLoader_GetTeamName(CLoader* l)
        {
            Text f = Fn<Text>(l->GetTeamName);
            // Unlike GetDebugInfo, a missing export gives a null pointer, so callers must check
            // before reading.
            return f == null ? null : (sbyte*)f();
        }
    }
}
