/*
 * Wraps a native loader object, reached through a raw pointer, that loads an AI library and
 * exchanges game data with it. LoadAI allocates the object and asks it to load the library, and
 * UnLoadAI or Dispose release it. Between those calls the other public methods forward to a
 * NativeLoader function with the same pointer. While no loader is attached, each forwarding method
 * skips the native call and returns a fixed fallback, so callers must check that value. Strings
 * coming back from native code are copied into managed strings by reading UTF-8 bytes up to the
 * terminating zero.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CSR
{
    public sealed class AILoader : IDisposable
    {
        /// <summary>
        /// Null whenever no loader is attached, and every public method tests it before passing it
        /// to native code. Besides the constructor, only LoadAI, UnLoadAI and DeleteLoader change
        /// it.
        /// </summary>
        unsafe private CLoader* m_loader;
        /// <summary>
        /// Keeps the constructor's default until a successful LoadAI gets a non-null name from the
        /// native loader; a later failed load leaves it unchanged.
        /// </summary>
        public string TeamName;
        public List<string> GameNames;


        public AILoader()
        {
            unsafe
            {
                m_loader = null;
                TeamName = "CoSpaceRobot";
                GameNames = new List<string>();
            }
        }
            
      
        /// <summary>
        /// Passes the pointer together with a size of 756 bytes to the native delete, which leaves
        /// a null pointer alone, then clears the field so nothing is freed or used twice.
        /// </summary>
        unsafe private void DeleteLoader()
	    {
		    NativeLoader.delete(m_loader, 756u);
		    m_loader = null;
	    }


         /// <summary>
         /// Counts bytes up to the first zero byte and decodes exactly that many as UTF-8, so the
         /// length is in bytes, not characters: two ASCII letters followed by é give a length of 4
         /// and a three-character string. The pointer must not be null, since the loop reads
         /// through it at once.
         /// </summary>
         public static unsafe string PtrToStringUtf8(sbyte* ptr) // ptr is nul-terminated
        {
            sbyte* tempPtr = ptr;
            // The terminating zero itself is not counted in the length.
            while (*tempPtr != 0)
            {
                tempPtr++;
            }          
            int length = (int)(tempPtr - ptr);     
          
            return new string(ptr, 0, length, Encoding.UTF8);
        }
        


        /// <summary>
        /// Attaches a loader for the AI library DllName, after unloading any AI already attached.
        /// On failure the loader is freed and none stays attached. When the library exports
        /// GetTeamName, TeamName takes its answer.
        /// </summary>
        unsafe public bool LoadAI(string DllName)
        {
            // Releases any loader already attached before m_loader is overwritten, so the old
            // native object is not lost.
            UnLoadAI();
            // Allocates 756 bytes for the native loader; DeleteLoader hands the same size back
            // when freeing.
            m_loader = (CLoader*)Module1.@new(756u);
            if (!CSR.NativeLoader.CLoader_LoadAI(m_loader, DllName))
            {
                // Frees the half-built loader so m_loader is null again and every forwarding
                // method falls back to its default answer.
                DeleteLoader();
                return false;
            }
            sbyte* name = CSR.NativeLoader.CLoader_GetTeamName(m_loader);
            // A null name leaves TeamName as it was, so the constructor default or an earlier
            // library's name stays.
            if (name != null)
            {
                TeamName = PtrToStringUtf8(name);
            }
            return true;
        }

        /// <summary>
        /// Asks the native loader to unload its library, then frees the loader block and clears the
        /// pointer. With nothing attached it does nothing, so calling it again has no effect.
        /// </summary>
        unsafe public void UnLoadAI()
        {
            if (m_loader != null)
            {
                CSR.NativeLoader.CLoader_UnLoadAI(m_loader);
                CSR.NativeLoader.free(m_loader);
                m_loader = null;
            }
        }

        /// <summary>
        /// Like each forwarding method below, returns the native answer while a loader is attached.
        /// With none attached it returns a fallback: false for the bool methods, -1 for most int
        /// methods and an empty string for GetDebugInfo.
        /// </summary>
        unsafe public bool SetGameID(int GameID)
        {
            if (m_loader != null)
            {
               return CSR.NativeLoader.CLoader_SetGameID(m_loader, GameID);
            }
            else
            {
                return false;
            }
        }

        unsafe public bool SetMyState_1(int State_1)
        {
            if (m_loader != null)
            {
                return CSR.NativeLoader.CLoader_SetMyState_1(m_loader, State_1);
            }
            else
            {
                return false;
            }
        }

        unsafe public bool SetTeamID(int TeamID)
        {
            if (m_loader != null)
            {
                return CSR.NativeLoader.CLoader_SetTeamID(m_loader, TeamID);
            }
            else
            {
                return false;
            }
        }

        unsafe public int GetGameID()
        {
            if (m_loader != null)
            {
                return CSR.NativeLoader.CLoader_GetGameID(m_loader);
            }
            else
            {
                return -1;
            }
        }

        unsafe public int LoadPy(int RobID)
        {
            if (m_loader != null)
            {
                return CSR.NativeLoader.CLoader_LoadPy(m_loader, RobID);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// With no loader attached, this method and SetImgSize do nothing.
        /// </summary>
        unsafe public void UnLoadPy()
        {
            if (m_loader != null)
            {
                CSR.NativeLoader.CLoader_UnLoadPy(m_loader);
            }
        }

        unsafe public string GetDebugInfo()
        {
            if (m_loader != null)
            {
                // Copies the native text at once, so the returned managed string does not depend
                // on the native buffer afterwards.
                sbyte* ptr = CSR.NativeLoader.CLoader_GetDebugInfo(m_loader);
                return PtrToStringUtf8(ptr);
            }
            else
            {
                return "";
            }
        }

        unsafe public int GetCurAction()
        {
            if (m_loader != null)
            {
                return CSR.NativeLoader.CLoader_GetCurAction(m_loader);
            }
            else
            {
                return -1;
            }
        }

        unsafe public bool IsGameEnd()
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_IsGameEnd(m_loader);
            }
            else
            {
                return false;
            }
        }

        unsafe public bool SetSuperObj(int X, int Y, int num)
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_SetSuperObj(m_loader, X, Y, num);
            }
            else
            {
                return false;
            }
        }

        unsafe public int GetTeleport()
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_GetTeleport(m_loader);
            }
            else
            {
                return -1;
            }
        }

        unsafe public int GetCurStep()
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_GetCurStep(m_loader);
            }
            else
            {
                return -1;
            }
        }

        unsafe public int SetTask(int stepID, int ActID, float X, float Y, float Z, float rHead, int WaitTime, int bSucktionCup)
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_SetTask(m_loader, stepID, ActID, X, Y, Z, rHead, WaitTime, bSucktionCup);
            }
            else
            {
                return -1;
            }
        }

        unsafe public void SetImgSize(int width, int height)
        {
            if (m_loader != null)
            {
               NativeLoader.CLoader_SetImgSize(m_loader, width, height);
            }
        }

        /// <summary>
        /// Its fallback is 0 rather than -1, so a caller cannot tell "no loader" apart from a
        /// native answer of 0.
        /// </summary>
        unsafe public int gGetMySMS()
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_gGetMySMS(m_loader);
            }
            else
            {
                return 0;
            }
        }

        unsafe public bool gUpdateRobInfo(int sms, int X, int Y)
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_gUpdateRobInfo(m_loader, sms, X, Y);
            }
            else
            {
                return false;
            }
        }

        unsafe public bool gUpdateObjectInfo(int X, int Y, int state, int duration)
        {
            if (m_loader != null)
            {
                return NativeLoader.CLoader_gUpdateObjectInfo(m_loader, X, Y, state, duration);
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Only the disposing path frees the loader; a call with false does nothing.
        /// </summary>
        protected unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeleteLoader();
            }
        }

        /// <summary>
        /// Frees the native loader and tells the runtime that no finalizer needs to run for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
