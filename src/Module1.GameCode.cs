/*
 * Generates the C source of a robot control plug-in from the AI held in AI_Manager.AI, writes it
 * to a file and returns the same text. Both methods build one string in a fixed order. First comes
 * amc's leading text together with the list of used variables. Then come the exported helper
 * functions, the pin-copying functions built from the input and output pin lists, any extra code,
 * the per-game bodies from amh and finally an OnTimer dispatcher. ame follows the same sequence
 * but emits game 0 alone and leaves out SetTeamID and GetMySMS.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CSR;
using System.IO;

/// <summary>
/// The C code of a plug-in with all nine games (amd) and of one with game 0 alone (ame).
/// </summary>
internal unsafe partial class Module1
{
    /// <summary>
    /// Builds the nine-game source and writes it to filename; b is dereferenced for its platform
    /// value, so it must point to a valid AI_Fun.
    /// </summary>
    internal static string amd(AI_Fun * b, string filename, TreeNode tree, string RobotID)
    {
        string result;
        // tt[n] holds n indent levels of four spaces each, for n from 0 to 3, and is prefixed to
        // generated lines to nest them.
        string[] tt = new string[9];
        tt[0] = "";
        tt[1] = "    ";
        tt[2] = "        ";
        tt[3] = "            ";
        SM_AI ai = AI_Manager.AI;
             
        List<VariableDesp> UsedVariableSet = null;
        // amc returns the leading part of the source and fills UsedVariableSet. It must run before
        // the debug-info loops below, because they walk that list.
        result = amc(b, out UsedVariableSet, RobotID, tt);

        result += "\r\n#define CsBot_AI_C//DO NOT delete this line\r\n";
        result += "\r\n";
        
        // SetGameID also clears bGameEnd, so choosing a game in the generated plug-in resets the
        // end flag that IsGameEnd reports.
        result += "DLL_EXPORT void SetGameID(int GameID)\r\n";
        result += "{\r\n";
        result += tt[1] + "CurGame = GameID;\r\n";
        result += tt[1] + "bGameEnd = 0;\r\n";
        result += "}\r\n";
        result += "\r\n";
        result += "\r\n"; 
        
        result += "DLL_EXPORT void SetTeamID(int TeamID)\r\n";
        result += "{\r\n";
        result += tt[1] + "AI_TeamID = TeamID;\r\n";
        result += "}\r\n";
        result += "\r\n";
        
        result += "DLL_EXPORT int GetGameID()\r\n";
        result += "{\r\n";
        result += tt[1] + "return CurGame;\r\n";
        result += "}\r\n";

        result += "\r\n";
        result += "//Only Used by CsBot Dance Platform\r\n";
        result += "DLL_EXPORT int IsGameEnd()\r\n"; 
        result += "{\r\n";
        result += tt[1] + "return bGameEnd;\r\n"; 
        result += "}\r\n";

        result += "\r\n";
        // Everything from here to the matching #endif is compiled in the generated C only when
        // CSBOT_REAL is not defined; SetDataAI, GetCommand and OnTimer come after it and are
        // compiled either way.
        result += "#ifndef CSBOT_REAL\r\n";
        result += "\r\n";
        result += "DLL_EXPORT char* GetDebugInfo()\r\n";      
        result += "{\r\n";
        result += tt[1] + "static char info[3000];\r\n";
        // Builds one sprintf call: first a format string with name=%d; for each used variable,
        // then the same variables as arguments. With variables A and B this gives sprintf(info,
        // "A=%d;B=%d;",A,B); with an empty list it gives sprintf(info, "") and no arguments. The
        // generated buffer is 3000 chars.
        result += tt[1] + "sprintf(info, \"";
        foreach (VariableDesp v in UsedVariableSet)
        {
            result += (v.Name + "=%d;");
        }
        result += "\"";
        // Second pass over the same list, in the same order as the first, so each argument lines
        // up with its %d.
        foreach (VariableDesp v in UsedVariableSet)
        {
            result += ("," + v.Name);
        }
        result += ");\r\n";
        result += tt[1] + "return info;\r\n";
        result += "}\r\n";
        result += " \r\n";
        
        // The team name is placed between the quotes as is, with no escaping.
        result += tt[0] + "DLL_EXPORT char* GetTeamName()\r\n";
        result += tt[0] + "{\r\n";
        result += tt[1] + " return \"" + ai.TeamName + "\";\r\n"; 
        result += tt[0] + "}\r\n";
        result += "\r\n";
     
        result += "DLL_EXPORT int GetCurAction()\r\n";
        result += "{\r\n";
        result += tt[1] + "return CurAction;\r\n";
        result += "}\r\n";

        result += "\r\n";
        result += "//Only Used by CsBot Rescue Platform\r\n";
        result += "DLL_EXPORT int GetTeleport()\r\n";
        result += "{\r\n";
        result += tt[1] + "return Teleport;\r\n";
        result += "}\r\n";

        result += "\r\n";
        result += "//Only Used by CsBot Rescue Platform\r\n";
        result += "DLL_EXPORT void SetSuperObj(int X, int Y, int num)\r\n";
        result += "{\r\n";
        result += tt[1] + "SuperObj_X = X;\r\n";
        result += tt[1] + "SuperObj_Y = Y;\r\n";
        result += tt[1] + "SuperObj_Num = num;\r\n";
        result += "}\r\n";

        result += "//Only Used by CsBot Rescue Platform\r\n";
        result += "DLL_EXPORT void GetSuperObj(int *X, int *Y, int *num)\r\n";
        result += "{\r\n";
        result += tt[1] + "*X = SuperObj_X;\r\n";
        result += tt[1] + "*Y = SuperObj_Y;\r\n";
        result += tt[1] + "*num = SuperObj_Num;\r\n";
        result += "}\r\n";

        // Platform value 3 adds the functions through which the simulator pushes the other robot's
        // and the object's state and reads MySMS; other platform values get none of them.
        if((*b).platform == 3) //CoSpace Rescue Robot
        {
            result += "//Used by CoSpace Rescue Simulation. \r\n";
            result += "///Called each time frame by simulator to update the other robot information.\r\n";
            result += "DLL_EXPORT void UpdateRobInfo(int sms, int X, int Y)\r\n";
            result += "{\r\n";
            result += "\tOtherRob_SMS = sms;\r\n";
            result += "\tOtherRob_PositionX = X;\r\n";
            result += "\tOtherRob_PositionY = Y;\r\n";
            result += "}\r\n";
            result += "\r\n";
            result += "//Used by CsBot Rescue Platform\r\n";
            result += "DLL_EXPORT void UpdateObjectInfo(int X, int Y, int state, int duration)\r\n";
            result += "{\r\n";
            result += "\tObjState = state;\r\n";
            result += "\tObjPositionX = X;\r\n";
            result += "\tObjPositionY = Y;\r\n";
            result += "\tObjDuration = duration;\r\n";        
            result += "}\r\n";

            result += "DLL_EXPORT int GetMySMS()\r\n";
            result += "{\r\n";
            result += "\treturn MySMS;\r\n";
            result += "}\r\n";
        }
        result += "\r\n";
        result += "#endif ////CSBOT_REAL\r\n\r\n";

        // SetDataAI copies each input pin from AI_IN into its variable and into packet at the same
        // index, then stores the sum of all inputs in the slot after the last one.
        result += tt[0] + "DLL_EXPORT void SetDataAI(volatile int* packet, volatile int *AI_IN)\r\n";
        result += tt[0] + "{\r\n\r\n";
        result += tt[1] + "int sum = 0;\r\n\r\n";
        int ii = 0;
        foreach (ParameterDesp a in ai.MB_Interface.InputPins)
        {
            // Example: with input pins L and R this emits L = AI_IN[0]; packet[0] = L; sum += L;
            // and then the same line with index 1 for R.
            result += tt[1] + a.Name + " = AI_IN[" + ii + "]; packet[" + ii + "] = " + a.Name + "; sum += " + a.Name + ";\r\n";
            ii++;
        }
        // ii now equals the input pin count, so for L and R the sum goes to packet[2]; with no
        // input pins it is packet[0], which gets 0 because sum starts at 0.
        result += tt[1] + "packet[" + ii + "] = sum;\r\n\r\n";
        result += tt[0] + "}\r\n";
                
        // GetCommand writes the output pin variables into AI_OUT in pin-list order from index 0,
        // so the caller's array needs one int per output pin.
        result += tt[0] + "DLL_EXPORT void GetCommand(int *AI_OUT)\r\n";
        result += tt[0] + "{\r\n";
        ii = 0;
        foreach (ParameterDesp a in ai.MB_Interface.OutputPins)
        {
            result += tt[1] + "AI_OUT[" + ii + "] = " + a.Name + ";\r\n";
            ii++;
        }
        result += tt[0] + "}\r\n";

        // Extra code text is appended as is, but only when it is not null and longer than ten
        // characters; shorter text is dropped.
        if (AI_Manager.AI.AdvFunction != null && AI_Manager.AI.AdvFunction.Length > 10)
        {
            result += AI_Manager.AI.AdvFunction;
        }

        // amh is called for every game index from 0 to 8 with that game's node list and game
        // object, even when the list is empty, and its text is appended in index order.
        result += amh(b, 0, ai.Nodes0, ai.Game0);
        result += amh(b, 1, ai.Nodes1, ai.Game1);
        result += amh(b, 2, ai.Nodes2, ai.Game2);
        result += amh(b, 3, ai.Nodes3, ai.Game3);
        result += amh(b, 4, ai.Nodes4, ai.Game4);
        result += amh(b, 5, ai.Nodes5, ai.Game5);
        result += amh(b, 6, ai.Nodes6, ai.Game6);
        result += amh(b, 7, ai.Nodes7, ai.Game7);
        result += amh(b, 8, ai.Nodes8, ai.Game8);
        
        result += "\r\n";
        // OnTimer dispatches on CurGame, the value SetGameID stores.
        result += tt[0] + "DLL_EXPORT void OnTimer()\r\n";
        result += tt[0] + "{\r\n";
        result += tt[1] + "switch (CurGame)\r\n";
        result += tt[1] + "{\r\n";
        // Game id 9 does nothing; id 10 sets every output pin variable to 0.
        result += tt[2] + "case 9:\r\n";
        result += tt[3] + "break;\r\n";
        result += tt[2] + "case 10:\r\n";
        foreach (ParameterDesp a in AI_Manager.AI.MB_Interface.OutputPins)
        {
            result += tt[3] + a.Name + "=0;\r\n"; 
        }
        result += tt[3] + "break;\r\n";
        // A case label that calls GameN() is emitted only when game N's node list has items. For
        // example, if only Nodes0 and Nodes2 have items, cases 0 and 2 exist, and CurGame 1 falls
        // to default and does nothing.
        if (ai.Nodes0.Count > 0)
        {
            result += tt[2] + "case 0:\r\n";
            result += tt[3] + "Game0();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes1.Count > 0)
        {
            result += tt[2] + "case 1:\r\n";
            result += tt[3] + "Game1();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes2.Count > 0)
        {
            result += tt[2] + "case 2:\r\n";
            result += tt[3] + "Game2();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes3.Count > 0)
        {
            result += tt[2] + "case 3:\r\n";
            result += tt[3] + "Game3();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes4.Count > 0)
        {
            result += tt[2] + "case 4:\r\n";
            result += tt[3] + "Game4();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes5.Count > 0)
        {
            result += tt[2] + "case 5:\r\n";
            result += tt[3] + "Game5();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes6.Count > 0)
        {
            result += tt[2] + "case 6:\r\n";
            result += tt[3] + "Game6();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes7.Count > 0)
        {
            result += tt[2] + "case 7:\r\n";
            result += tt[3] + "Game7();\r\n";
            result += tt[3] + "break;\r\n";
        }
        if (ai.Nodes8.Count > 0)
        {
            result += tt[2] + "case 8:\r\n";
            result += tt[3] + "Game8();\r\n";
            result += tt[3] + "break;\r\n";
        }
        result += tt[2] + "default:\r\n";
        result += tt[3] + "break;\r\n";
        result += tt[1] + "}\r\n";

        // For a Bool, Byte or Int16 return type a bare return; is added at the end of OnTimer; for
        // any other type nothing is added before the closing brace.
        if (ai.OnTimerFunc.ReturnType == VariableType.Bool)
            result += tt[1] + "return;\r\n";
        else if (ai.OnTimerFunc.ReturnType == VariableType.Byte || ai.OnTimerFunc.ReturnType == VariableType.Int16)
            result += tt[1] + "return;\r\n";

        
        result += tt[0] + "}\r\n\r\n";
        // File.CreateText creates the file or overwrites an existing one and writes UTF-8; Close
        // flushes the text to disk.
        StreamWriter sw = File.CreateText(filename);
        sw.Write(result);
        sw.Close();

        // The returned string is the same text that was written to the file.
        return result;
    }

    /// <summary>
    /// Builds the game 0 variant in the same order as amd, writes it to filename and returns it; b
    /// must point to a valid AI_Fun because its platform value is read.
    /// </summary>
    internal static string ame(AI_Fun* b, string filename, TreeNode tree, string RobotID)
    {
        string result;
        string[] tt = new string[9];
        tt[0] = "";
        tt[1] = "    ";
        tt[2] = "        ";
        tt[3] = "            ";
        SM_AI ai = AI_Manager.AI;
              
        List<VariableDesp> UsedVariableSet = null;
        // Must run before the debug-info loops, since it fills UsedVariableSet.
        result = amc(b, out UsedVariableSet, RobotID, tt);

        result += "\r\n#define CsBot_AI_C//DO NOT delete this line\r\n";
        result += "\r\n";

        // Unlike amd, no SetTeamID is emitted, so the generated plug-in exports no way to set
        // AI_TeamID.
        result += "DLL_EXPORT void SetGameID(int GameID)\r\n";
        result += "{\r\n";
        result += tt[1] + "CurGame = GameID;\r\n";
        result += tt[1] + "bGameEnd = 0;\r\n";
        result += "}\r\n";
        result += "\r\n";
       
        result += "DLL_EXPORT int GetGameID()\r\n";
        result += "{\r\n";
        result += tt[1] + "return CurGame;\r\n";
        result += "}\r\n";

        result += "\r\n";
        result += "//Only Used by CsBot Dance Platform\r\n";
        result += "DLL_EXPORT int IsGameEnd()\r\n";
        result += "{\r\n";
        result += tt[1] + "return bGameEnd;\r\n";
        result += "}\r\n";


        result += "\r\n";
        // As in amd, the debug, team-name and rescue functions below are compiled only when
        // CSBOT_REAL is not defined.
        result += "#ifndef CSBOT_REAL\r\n";
        result += "\r\n";
        result += "DLL_EXPORT char* GetDebugInfo()\r\n";
        result += "{\r\n";
        result += tt[1] + "static char info[3000];\r\n";
        result += tt[1] + "sprintf(info, \"";
        // Same two-pass build of the format string and its arguments as in amd, kept in matching
        // order.
        foreach (VariableDesp v in UsedVariableSet)
        {
            result += (v.Name + "=%d;");
        }
        result += "\"";
        foreach (VariableDesp v in UsedVariableSet)
        {
            result += ("," + v.Name);
        }
        result += ");\r\n";
        result += tt[1] + "return info;\r\n";
        result += "}\r\n";
        result += " \r\n";

        result += tt[0] + "DLL_EXPORT char* GetTeamName()\r\n";
        result += tt[0] + "{\r\n";
        result += tt[1] + " return \"" + ai.TeamName + "\";\r\n";
        result += tt[0] + "}\r\n";
        result += "\r\n";

        result += "DLL_EXPORT int GetCurAction()\r\n";
        result += "{\r\n";
        result += tt[1] + "return CurAction;\r\n";
        result += "}\r\n";

        result += "\r\n";
        result += "//Only Used by CsBot Rescue Platform\r\n";
        result += "DLL_EXPORT int GetTeleport()\r\n";
        result += "{\r\n";
        result += tt[1] + "return Teleport;\r\n";
        result += "}\r\n";

        result += "\r\n";
        result += "//Only Used by CsBot Rescue Platform\r\n";       
        result += "DLL_EXPORT void SetSuperObj(int X, int Y, int num)\r\n";
        result += "{\r\n";
        result += tt[1] + "SuperObj_X = X;\r\n";
        result += tt[1] + "SuperObj_Y = Y;\r\n";
        result += tt[1] + "SuperObj_Num = num;\r\n";
        result += "}\r\n";
     
        result += "//Only Used by CsBot Rescue Platform\r\n";       
        result += "DLL_EXPORT void GetSuperObj(int *X, int *Y, int *num)\r\n";
        result += "{\r\n";
        result += tt[1] + "*X = SuperObj_X;\r\n";
        result += tt[1] + "*Y = SuperObj_Y;\r\n";
        result += tt[1] + "*num = SuperObj_Num;\r\n";
        result += "}\r\n";

        // On platform 3 only UpdateRobInfo and UpdateObjectInfo are added; GetMySMS is not emitted
        // by this method.
        if ((*b).platform == 3) //CoSpace Rescue Robot
        {
            result += "//Used by CoSpace Rescue Simulation. \r\n";
            result += "///Called each time frame by simulator to update the other robot information.\r\n";
            result += "DLL_EXPORT void UpdateRobInfo(int sms, int X, int Y)\r\n";
            result += "{\r\n";
            result += "\tOtherRob_SMS = sms;\r\n";
            result += "\tOtherRob_PositionX = X;\r\n";
            result += "\tOtherRob_PositionY = Y;\r\n";
            result += "}\r\n";
            result += "\r\n";

            result += "//Used by Only Used by CsBot Rescue Platform\r\n";
            result += "DLL_EXPORT void UpdateObjectInfo(int X, int Y, int state, int duration)\r\n";
            result += "{\r\n";
            result += "\tObjState = state;\r\n";
            result += "\tObjPositionX = X;\r\n";
            result += "\tObjPositionY = Y;\r\n";
            result += "\tObjDuration = duration;\r\n";
            result += "}\r\n";        
        }

        result += "\r\n";
        result += "#endif ////CSBOT_REAL\r\n\r\n";

        // Pin copying matches amd: inputs fill packet from index 0 and their sum lands at the
        // index equal to the input count.
        result += tt[0] + "DLL_EXPORT void SetDataAI(volatile int* packet, volatile int *AI_IN)\r\n";
        result += tt[0] + "{\r\n\r\n";
        result += tt[1] + "int sum = 0;\r\n\r\n";
        int ii = 0;
        foreach (ParameterDesp a in ai.MB_Interface.InputPins)
        {
            result += tt[1] + a.Name + " = AI_IN[" + ii + "]; packet[" + ii + "] = " + a.Name + "; sum += " + a.Name + ";\r\n";
            ii++;
        }
        result += tt[1] + "packet[" + ii + "] = sum;\r\n\r\n";
        result += tt[0] + "}\r\n";

        result += tt[0] + "DLL_EXPORT void GetCommand(int *AI_OUT)\r\n";
        result += tt[0] + "{\r\n";
        ii = 0;
        foreach (ParameterDesp a in ai.MB_Interface.OutputPins)
        {
            result += tt[1] + "AI_OUT[" + ii + "] = " + a.Name + ";\r\n";
            ii++;
        }
        result += tt[0] + "}\r\n";

        // Same ten-character threshold as amd for appending the extra code.
        if (AI_Manager.AI.AdvFunction != null && AI_Manager.AI.AdvFunction.Length > 10)
        {
            result += AI_Manager.AI.AdvFunction;
        }

        // Only game 0 gets a body from amh.
        result += amh(b, 0, ai.Nodes0, ai.Game0);

        result += "\r\n";
        result += tt[0] + "DLL_EXPORT void OnTimer()\r\n";
        result += tt[0] + "{\r\n";
        result += tt[1] + "switch (CurGame)\r\n";
        result += tt[1] + "{\r\n";
        result += tt[2] + "case 9:\r\n";
        result += tt[3] + "break;\r\n";
        // Id 10 zeroes every output pin, as in amd.
        result += tt[2] + "case 10:\r\n";
        foreach (ParameterDesp a in AI_Manager.AI.MB_Interface.OutputPins)
        {
            result += tt[3] + a.Name + "=0;\r\n";
        }
        result += tt[3] + "break;\r\n";
        // Case 0 is the only game case and appears only when Nodes0 has items; otherwise CurGame 0
        // falls to default.
        if (ai.Nodes0.Count > 0)
        {
            result += tt[2] + "case 0:\r\n";
            result += tt[3] + "Game0();\r\n";
            result += tt[3] + "break;\r\n";
        }
        result += tt[2] + "default:\r\n";
        result += tt[3] + "break;\r\n";
        result += tt[1] + "}\r\n";

        // As in amd, only Bool, Byte and Int16 return types add a bare return; at the end of
        // OnTimer.
        if (ai.OnTimerFunc.ReturnType == VariableType.Bool)
            result += tt[1] + "return;\r\n";
        else if (ai.OnTimerFunc.ReturnType == VariableType.Byte || ai.OnTimerFunc.ReturnType == VariableType.Int16)
            result += tt[1] + "return;\r\n";


        result += tt[0] + "}\r\n\r\n";
        // Creates or overwrites filename with the text, then returns that same text.
        StreamWriter sw = File.CreateText(filename);
        sw.Write(result);
        sw.Close();

        return result;
    }
}
