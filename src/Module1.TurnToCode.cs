/*
 * Builds the C source of a robot AI library as one string and writes it to a file. amf starts from
 * the text returned by amc, then appends exported setter, getter, debug and pin I/O functions
 * built from the AI's interface pins, a TurnTo helper, the Game0 body from amh and an OnTimer
 * dispatcher. amh turns a list of state-machine nodes into a GameN function: alu arranges the
 * nodes into a tree, and ami emits code for each node while filling a shared node list. Those
 * nodes then become the cases of a switch on CurAction, where amg supplies the TurnTo call for
 * turn actions. Everything is plain string concatenation with \r\n line ends, and d[n] in each
 * method holds 4n spaces of indentation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CSR;

/// <summary>
/// The C code of game 0 with TurnTo (amf, amg), and the Game functions every generator writes (amh).
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Returns the whole generated source and also writes it to filename.
    /// </summary>
    unsafe internal static string amf(AI_Fun* b, string filename, TreeNode tree, string RobotID)
    {
        SM_AI ai = AI_Manager.AI;


        string c;
        string[] d = new[]{ "",
   "    ",
  "        ",
 "            ",
   null, null, null, null, null };


        List<VariableDesp> Vars = null;
        // amc produces the leading part of the source and returns Vars, the variable list that
        // GetDebugInfo formats; Vars is walked with foreach, so amc has to set it to a list.
        c = amc(b, out Vars, RobotID, d);


        c += "\r\n#define CsBot_AI_C//DO NOT delete this line\r\n";
        c += "\r\n";
        ////Set RealGameID.
        c += "DLL_EXPORT void SetGameID(int GameID)\r\n";
        c += "{\r\n";
        c += d[1] + "CurGame = GameID;\r\n";
        c += "}\r\n";
        c += "\r\n";


        c += "\r\n";
        ////Set State_1
        c += "DLL_EXPORT void SetMyState_1(int State_1)\r\n";
        c += "{\r\n";
        c += d[1] + "MyState_1 = State_1;\r\n";
        c += "}\r\n";
        c += "\r\n";


        c += "DLL_EXPORT int GetGameID()\r\n";
        c += "{\r\n";
        c += d[1] + "return CurGame;\r\n";
        c += "}\r\n";
        c += "\r\n";
        c += "#ifndef CSBOT_REAL\r\n\r\n";
        c += "DLL_EXPORT char* GetDebugInfo()\r\n";
        c += "{\r\n";
        c += d[1] + "static char info[3000];\r\n";
        c += d[1] + "sprintf(info, \"";

        // The format string and the argument list come from two passes over Vars in the same
        // order, so the n-th %d matches the n-th name; with variables x and y the line reads
        // sprintf(info, "x=%d;y=%d;",x,y);.
        foreach (var item in Vars)
        {
c += (item.Name + "=%d;");
        }
c += "\"";
        foreach (var item in Vars)
        {
            c += ("," + item.Name);

        }
        c += ");\r\n";
        c += d[1] + "return info;\r\n";
        c += "}\r\n";
        c += " \r\n";
        c += d[0] + "DLL_EXPORT char* GetTeamName()\r\n";
        c += d[0] + "{\r\n";
        c += d[1] + " return \"" + ai.TeamName + "\";\r\n";
        c += d[0] + "}\r\n";
        c += "\r\n";
        c += "DLL_EXPORT int GetCurAction()\r\n";
        c += "{\r\n";
        c += d[1] + "return CurAction;\r\n";
        c += "}\r\n";
        c += "\r\n";
        c += "#endif ////CSBOT_REAL\r\n\r\n";
        c += d[0] + "DLL_EXPORT void SetDataAI(volatile int* packet, volatile int *AI_IN)\r\n";
        c += d[0] + "{\r\n\r\n";
        c += d[1] + "int sum = 0;\r\n\r\n";
        int i = 0;
        // Each input pin i is read from AI_IN[i], copied into packet[i] and added to sum; the sum
        // goes one slot past the last pin, so with three pins packet[3] holds the total and packet
        // needs four entries.
        foreach (ParameterDesp item in ai.MB_Interface.InputPins)
        {
         c += d[1] + item.Name + " = AI_IN[" + i + "]; packet[" + i + "] = " + item.Name + "; sum += " + item.Name + ";\r\n";
            i += 1;
        }
        c += d[1] + "packet[" + i + "] = sum;\r\n\r\n";
       c += d[0] + "}\r\n";
       c += d[0] + "DLL_EXPORT void GetCommand(int *AI_OUT)\r\n";
       c += d[0] + "{\r\n";
       ////Output function.
        int j = 0;
        // Output pins are copied out in OutputPins order, so AI_OUT index j follows pin order just
        // as AI_IN does for InputPins.
        foreach (ParameterDesp item in ai.MB_Interface.OutputPins)
        {
            c += d[1] + "AI_OUT[" + j + "] = " + item.Name + ";\r\n";
            j += 1;
        }
   c += d[0] + "}\r\n";

       // AdvFunction text is pasted in verbatim only when it is longer than 10 characters; null or
       // shorter text is dropped.
       if (CSR.AI_Manager.AI.AdvFunction != null &&
           CSR.AI_Manager.AI.AdvFunction.Length > 10)
       {
           c += CSR.AI_Manager.AI.AdvFunction;
       }




    // The emitted TurnTo compares curRot with bands around targetRot, all reduced modulo 360, and
    // the first band that matches sets the wheels. Duration starts at 6, and only the stop band
    // clears it. For a band with l < r the test is a plain range; when l > r the band wraps past
    // 0, so the test becomes curRot above l or below r. Example: targetRot 0 gives n3 = 357 and p3
    // = 3, so headings 359 and 1 both fall in the stop band.
    c += "void TurnTo(int curRot, int targetRot)\r\n";
    c += "{\r\n";
    c += d[1] + "int p0 = targetRot;\r\n";
    c += d[1] + "int p3 = (targetRot + 3) % 360;\r\n";
    c += d[1] + "int p15 = (targetRot + 15) % 360;\r\n";
    c += d[1] + "int n3 = (targetRot - 3 + 360) % 360;\r\n";
    c += d[1] + "int n15 = (targetRot - 15 + 360) % 360;\r\n";
    c += d[1] + "int p180 = (targetRot + 180) % 360;\r\n";
    c += d[1] + "int l = 0, r = 0;\r\n";
    c += d[1] + "Duration = 6;\r\n";
    c += d[1] + "//Within(-3,+3)deg, stop turing.\r\n";
    // The stop band uses strict comparisons, so a heading exactly 3 degrees off is not stopped and
    // falls into a slow band instead.
    c += d[1] + "l = n3; r = p3;\r\n";
    c += d[1] + "if ((l < r && curRot > l && curRot < r) ||\r\n";
    c += d[1] + "(l > r && (curRot > l || curRot < r)))\r\n";
    c += d[1] + "{\r\n";
    c += d[2] + "WheelLeft = 0;\r\n";
    c += d[2] + "WheelRight = 0;\r\n";
    c += d[2] + "Duration = 0;\r\n";
    c += d[2] + "return;\r\n";
    c += d[1] + "}\r\n";
    c += d[1] + "//Within[3,15]deg,Turn Slowly\r\n";
    // Headings 3 to 15 degrees above the target turn slowly. With target 90 and heading 100, l =
    // 93 and r = 105, so the wheels get 10 and -10. Shared edges such as p15 go to whichever band
    // is tested first.
    c += d[1] + "l = p3; r = p15;\r\n";
    c += d[1] + "if ((l < r && curRot >= l && curRot <= r) ||\r\n";
    c += d[1] + "    (l > r && (curRot >= l || curRot <= r)))\r\n";
    c += d[1] + "{\r\n";
    c += d[2] + "WheelLeft = 10;\r\n";
    c += d[2] + "WheelRight = -10;\r\n";
    c += d[2] + "return;\r\n";
    c += d[1] + "}\r\n";
    c += d[1] + "//Within[15,180]deg,Turn Faast\r\n";
    c += d[1] + "l = p15; r = p180;\r\n";
    c += d[1] + "if ((l < r && curRot >= l && curRot <= r) ||\r\n";
    c += d[1] + "   (l > r && (curRot >= l || curRot <= r)))\r\n";
    c += d[1] + "{\r\n";
    c += d[2] + "WheelLeft = 30;\r\n";
    c += d[2] + "WheelRight = -30;\r\n";
    c += d[2] + "return;\r\n";
    c += d[1] + "}\r\n";
    c += d[1] + "//Within[-15,-3]deg,Turn Slowly\r\n";
    c += d[1] + "l = n15; r = n3;\r\n";
    c += d[1] + "if ((l < r && curRot >= l && curRot <= r) ||\r\n";
    c += d[1] + "(l > r && (curRot >= l || curRot <= r)))\r\n";
    c += d[1] + "{\r\n";
    c += d[2] + "WheelLeft = -10;\r\n";
    c += d[2] + "WheelRight = 10;\r\n";
    c += d[2] + "return;\r\n";
    c += d[1] + "}\r\n";
    c += d[1] + "//Within[-180,-15]deg,Turn Fast\r\n";
    // This band runs from p180 to n15; p180 itself was already taken by the fast band above.
    c += d[1] + "l = p180; r = n15;\r\n";
    c += d[1] + "if ((l < r && curRot >= l && curRot <= r) ||\r\n";
    c += d[1] + "(l > r && (curRot >= l || curRot <= r)))\r\n";
    c += d[1] + "{\r\n";
    c += d[2] + "WheelLeft = -30;\r\n";
    c += d[2] + "WheelRight = 30;\r\n";
    c += d[2] + "return;\r\n";
    c += d[1] + "}\r\n";
    c += "}\r\n";



 // amh returns an empty string when Nodes0 is empty, which is why OnTimer adds case 0 only when
 // Nodes0 has entries.
 c += amh(b, 0, ai.Nodes0, ai.Game0);



c+="\r\n";
c+=d[0]+"DLL_EXPORT void OnTimer()\r\n";
c+=d[0]+"{\r\n";
c+=d[1]+"switch (CurGame)\r\n";
c+=d[1]+"{\r\n";
// Game 9 does nothing on a tick, while game 10 sets every output pin variable to 0.
c+=d[2]+"case 9:\r\n";
c+=d[3]+"break;\r\n";

c+=d[2]+"case 10:\r\n";
foreach (ParameterDesp item in AI_Manager.AI.MB_Interface.OutputPins)
{
    c+=d[3]+item.Name+"=0;\r\n";
}
c+=d[3]+"break;\r\n";
if (ai.Nodes0.Count > 0)
            {
c+=d[2]+"case 0:\r\n";
c+=d[3]+"Game0();\r\n";
c+=d[3]+"break;\r\n";
            }
c+=d[2]+"default:\r\n";
c+=d[3]+"break;\r\n";
c+=d[1]+"}\r\n";

        // OnTimer is emitted void whatever its return type, so these return types get a bare return
        // and the rest no return statement.
        if (ai.OnTimerFunc.ReturnType == VariableType.Bool)
        {
            c += d[1] + "return;\r\n";
        }
        else if (ai.OnTimerFunc.ReturnType == VariableType.Byte || ai.OnTimerFunc.ReturnType == VariableType.Int16)
        {
            c += d[1] + "return;\r\n";
        }
c+=d[0]+"}\r\n\r\n";

        // File.CreateText replaces any existing file; the same text is also returned to the
        // caller.
        StreamWriter sw = File.CreateText(filename);
        sw.Write(c);
        sw.Close();

        return c;
    }

  
    /// <summary>
    /// Emits a TurnTo call at a fixed 12-space indent, matching d[3] in amh's case bodies, with
    /// Compass as the current heading; the output depends only on deg.
    /// </summary>
    unsafe internal static string amg(AI_Fun* b, string DurStr, int deg)
    {
        return "            TurnTo(Compass," + deg + ");\r\n";
    }
    /// <summary>
    /// Returns an empty string for GameID outside 0 to 8 or for an empty node list; otherwise it
    /// returns the full text of void GameN(). The generated function first counts down
    /// SuperDuration and Duration, then runs the node code from ami, then carries out the selected
    /// node's action in a switch on CurAction.
    /// </summary>
    unsafe internal static string amh(AI_Fun* b, int GameID, List<SM_Node> Nodes, FunctionDesp Func)
    {
        string[] d = new[]{ "",
            "    ",
            "        ",
            "            ",
            "                ",
            "                    ",
            "                        ",
            null, null };

        if (GameID >= 0 && GameID < 9)
        {
            if (Nodes.Count <= 0)
            {
                return string.Empty;
            }

            string c = "";

            string durStr;

            
c += d[0] + "void Game" + GameID + "()\r\n";
c += "{\r\n";
c += "\r\n";

    /////Super action Select.
              string superCode = "";
// superCode starts with the SuperDuration countdown, but it reaches the result only when some
// top-level node is a super action; without one, GameN never decrements SuperDuration.
superCode += d[1] + "if(SuperDuration>0)\r\n";
superCode += d[1] + "{\r\n";
superCode += d[2] + "SuperDuration--;\r\n";
superCode += d[1] + "}\r\n";




    // alu fills tree from Nodes, and the walk below casts each Tag to SM_Node and uses it
    // directly.
    TreeNode tree = new TreeNode();
        alu(b, tree, Nodes);
    // nodes starts empty and is passed to every ami call; the CurAction switch later emits one
    // case per entry it then holds. CurID, starting at 1, is shared by reference across all ami
    // calls in the same way.
    List<SM_Node> nodes = new List<SM_Node>();

string otherCode = "";
if (0 < tree.Nodes.Count)
{
    int ii = 0;
    int CurID = 1;
   bool bAddSuper = false;
    do
    {
        TreeNode topTree = tree.Nodes[ii];
        SM_Node topNode = topTree.Tag as SM_Node;
        int topSuper = 0;

        // Each top-level node and its whole subtree go to one buffer: super actions into superCode,
        // all others into otherCode. topSuper records the choice for the child levels.
        if (topNode.Action.type == ACTION_TYPE.Super)
        {
            topSuper=1; 
            bAddSuper = true;
            superCode += ami(b, nodes, ref  CurID, false, topNode, 1);
        }
        else
        {
            topSuper = 2; 
            otherCode += ami(b, nodes, ref  CurID, false, topNode, 1);
        }


        // Only three levels are walked: top nodes, their children and their grandchildren. The
        // first child and the first grandchild of each parent pass true as ami's fourth argument
        // and the rest pass false, while top nodes always pass false.
        int jj = 0;
        if (0 < topTree.Nodes.Count)
        {
            do
            {



                TreeNode childTree = topTree.Nodes[jj];
                SM_Node childNode = childTree.Tag as SM_Node;
                if (jj == 0)
                {
                    if (topSuper == 1){ superCode += ami(b, nodes, ref  CurID, true, childNode, 2);}
                    else { otherCode += ami(b, nodes, ref  CurID, true, childNode, 2); }
                }
                else
                {
                    if (topSuper == 1) { superCode += ami(b, nodes, ref  CurID, false, childNode, 2); }
                    else { otherCode += ami(b, nodes, ref  CurID, false, childNode, 2); }
                }
             

                int kk = 0;
                if (0 < childTree.Nodes.Count)
                {
                    do
                    {
                        SM_Node grandchildNode = childTree.Nodes[kk].Tag as SM_Node;
                        if (kk == 0)
                        {
                            if (topSuper == 1)
                            {
                                superCode += ami(b, nodes, ref  CurID, true, grandchildNode, 3);
                                // A closing brace at 12 spaces follows each grandchild, one at 8
                                // spaces follows each child after its grandchildren, and one at 4
                                // spaces follows each top node after its children. Each brace goes
                                // into the buffer chosen by topSuper.
                                superCode += d[3] + "}\r\n";
                            }
                            else
                            {
                                otherCode += ami(b, nodes, ref CurID, true, grandchildNode, 3);
                                otherCode += d[3] + "}\r\n";
                            }
                        }
                        else
                        {
                            if (topSuper == 1)
                            {
                                superCode += ami(b, nodes, ref CurID, false, grandchildNode, 3);
                                superCode += d[3] + "}\r\n";
                            }
                            else
                            {
                                otherCode += ami(b, nodes, ref CurID, false, grandchildNode, 3);
                                otherCode += d[3] + "}\r\n";
                            }
                        }
                        
                        kk += 1;
                    } while (kk < childTree.Nodes.Count);
                }
             if (topSuper == 1) { superCode += d[2]+"}\r\n"; } else { otherCode += d[2] + "}\r\n"; }
                jj += 1;
            } while (jj < topTree.Nodes.Count);
        }
        if (topSuper == 1)
        { superCode += d[1] + "}\r\n"; } else { otherCode += d[1] + "}\r\n"; }
        ii += 1;
    } while (ii < tree.Nodes.Count);
    // With super actions, superCode comes first and the Duration countdown is attached to it with
    // else; without them a plain if is used. In both cases GameN runs the countdowns, then
    // otherCode, then the switch.
    if (bAddSuper)
    {
        c += superCode;
        c += d[1]+"else if(Duration>0)\r\n";
    }
    else
    {
        c += d[1]+"if(Duration>0)\r\n";
    }

}
else
{
    c += d[1]+"if(Duration>0)\r\n";
}

c+=d[1]+"{\r\n";
c+=d[2]+"Duration--;\r\n";
c+=d[1]+"}\r\n";

c += otherCode;



c+=d[1] + "switch(CurAction)\r\n";
c+=d[1]+"{\r\n";

foreach (SM_Node item in nodes)
{
// Each node's case sets its actuators, then applies its timing behaviour, then any State_Action
// and Adv_Action text, and ends with break.
c+=d[2] + "case "+item.Index+":\r\n";
    foreach (SM_Acuator act in item.Action.actuators)
    {
        string name = CSR.AI_Manager.Actions[act.index].Name;
        if (CSR.AI_Manager.Actions[act.index].VarType == VariableType.Bool)
        {
            // Bool actuators are set to false for val 0 and to true for any other value.
            if (act.val == 0)
            {
                ////Down order.
                c += d[3] + name + " = false;\r\n";
            }
            else
            {
                ////Up order.
                c += d[3] + name + " = true;\r\n";
            }
        }
        else
        {
            if (CSR.AI_Manager.Actions[act.index].bInOut == InOut.InOut)
            {
                // For InOut actuators, a val of Min - 1 emits no assignment, so that variable
                // keeps its previous value; with Min 0, a val of -1 is skipped.
                if (act.val == (CSR.AI_Manager.Actions[act.index].Min - 1))
                {
                    continue;
                }
            }

            c += d[3] + name + "="+act.val+";\r\n";
        }
    }
    // durStr names the counter that the timed actions test: SuperDuration for super actions,
    // Duration for all others.
    durStr="Duration";
    SM_Action action = item.Action;
    if(action.type==ACTION_TYPE.Super)
    {
        durStr="SuperDuration";
    }
    if(action.type==ACTION_TYPE.Non_Interrupt)
    {
        // Non-interrupt actions reset Duration to 128 on every tick and clear it only when the
        // exit state holds; they skip the KeyAction switch. The GenerateStateString text follows
        // if directly, so it has to be a parenthesised C condition.
        c += d[3] + "Duration = 128;\r\n";
        c += d[3] + "if" + CSR.AI_Manager.FindState(item.Action.ExitState).GenerateStateString(false) + " Duration=0;\r\n";
    }
    else
    {
        switch (action.KeyAction)
        {
            case TribotKeyAction.GameEnd:
                // GameEnd stops the wheels and LED and sets bGameEnd when either counter is on its
                // last tick (1) or when both have already run out.
                c += d[3] + "if ((Duration == 1 || SuperDuration == 1) || (Duration < 1 && SuperDuration < 1))  \r\n";
                c += d[3] + "{\r\n";
                c += d[4] + "WheelLeft = 0;  WheelRight = 0;  LED_1=0;\r\n";   
                c += d[4] + "Duration = 0;  SuperDuration = 0; bGameEnd = true;\r\n";
                 c += d[3] + "}\r\n";
                break;
            case TribotKeyAction.FindObject:
       c +=     d[3]+"if("+durStr+" == 1) LoadedObjects++;\r\n";
       // FindObject counts one loaded object when the counter reaches 1 and drives both wheels
       // forward at 40 while the counter is 5 down to 1.
       c +=     d[3]+"if("+durStr+" < 6)\r\n";
               c += d[3] + "{\r\n";
           c +=d[4] +    "WheelLeft = 40;\r\n";
           c +=d[4] +    "WheelRight = 40;\r\n";
               c += d[3] + "}\r\n";
                break;
            case TribotKeyAction.Deposit:
       c +=     d[3]+"if("+durStr+" == 1) {LoadedObjects = 0;} \r\n";
       // Both Deposit conditions can hold at once, and the later assignment wins: at counter 12
       // the robot reverses at -50/-50, and from 7 down it spins at -50/+50 instead. LoadedObjects
       // is reset when the counter is 1.
       c +=     d[3]+"if("+durStr+" < 16)\r\n";
c+= d[3] + "{\r\n";
c += d[4] + "WheelLeft = -50;\r\n";
                c+= d[4]+"WheelRight = -50;\r\n";
c += d[3] + "}\r\n";
       c +=     d[3]+"if("+durStr+" < 8)\r\n";
c+= d[3] + "{\r\n";
c += d[4] + "WheelLeft = -50;\r\n";
c += d[4] + "WheelRight = +50;\r\n";
c += d[3] + "}\r\n";
                break;
            case TribotKeyAction.Deposit2:
       c +=     d[3]+"if("+durStr+" == 1) {LoadedObjects = 0;} \r\n";
       c +=     d[3]+"if("+durStr+" < 12)\r\n";
c+= d[3] + "{\r\n";
c += d[4] + "WheelLeft = 60;\r\n";
c += d[4] + "WheelRight = 60;\r\n";
c += d[3] + "}\r\n";
                break;

          

            case TribotKeyAction.Teleport1:
            case TribotKeyAction.Teleport2:
            case TribotKeyAction.Teleport3:
                // The three teleport actions share one body: Teleport gets the enum's integer
                // value minus 3, and loaded objects, wheels, LED and both counters are all cleared
                // at once.
                c += d[3] + " Teleport =" + ((int)action.KeyAction - 3) + ";  \r\n";
c += d[3] + "LoadedObjects = 0;\r\n";
c += d[3] + "WheelLeft = 0;  WheelRight = 0;  LED_1=0;\r\n";
c += d[3] + "Duration = 0;   SuperDuration = 0;\r\n";
                break;

            case TribotKeyAction.TurnTo_0Deg:
                                // Turn actions ignore durStr and simply call TurnTo toward a fixed
                                // angle.
                                c += amg(b, durStr, 0);
                break;
            case TribotKeyAction.TurnTo_45Deg:
                                c += amg(b, durStr, 45);
                break;
            case TribotKeyAction.TurnTo_90Deg:
                                c += amg(b, durStr, 90);
                break;
            case TribotKeyAction.TurnTo_135Deg:
                                c += amg(b, durStr, 135);
                break;
            case TribotKeyAction.TurnTo_180Deg:
                                c += amg(b, durStr, 180);
                break;
            case TribotKeyAction.TurnTo_225Deg:
                c += amg(b, durStr, 225);
                break;
            case TribotKeyAction.TurnTo_270Deg:
                                c += amg(b, durStr, 270);
                break;
            case TribotKeyAction.TurnTo_315Deg:
                                c += amg(b, durStr, 315);
                break;

            case TribotKeyAction.DeliveryB:
                c += d[3] + "if(" + durStr + " < 16)\r\n";
                c += d[3] + "{\r\n";
                c += d[4] + "WheelLeft = +60;\r\n";
                c += d[4] + "WheelRight = +60;\r\n";
                c += d[3] + "}\r\n";
                break;
            case TribotKeyAction.DeliveryA:
                // DeliveryA runs in phases, each overwriting the one before: at counter 50 the
                // robot reverses at -20/-20, at 30 it spins at -50/+50, and at 3 it turns gently
                // at -20/+20.
                c += d[3] + "if(" + durStr + " < 52)\r\n";
                c += d[3] + "{\r\n";
                c += d[4] + "WheelLeft = -20;\r\n";
                c += d[4] + "WheelRight = -20;\r\n";
                c += d[3] + "}\r\n";
                c += d[3] + "if(" + durStr + " < 46)\r\n";
                c += d[3] + "{\r\n";
                c += d[4] + "WheelLeft = -50;\r\n";
                c += d[4] + "WheelRight = +50;\r\n";
                c += d[3] + "}\r\n";
                c += d[3] + "if(" + durStr + " < 6)\r\n";
                c += d[3] + "{\r\n";
                c += d[4] + "WheelLeft = -20;\r\n";
                c += d[4] + "WheelRight = +20;\r\n";
                c += d[3] + "}\r\n";
                break;
        }
    }


    
    if (item.Action.State_Action!=null)
    {
        string v;
        // State_Action has all spaces removed and is used only if more than two characters remain.
        // Each semicolon is followed by a line break and 20 spaces, so each statement gets its own
        // line.
        v = item.Action.State_Action.Replace(" ", "");
        if (v.Length > 2)
        {

            c += d[3] + v.Replace(";", ";\r\n" + d[5]) + "\r\n";
        }
    }




     if (item.Action.Adv_Action != null)
     {
         // Adv_Action gets the same length test with spaces ignored, but it is emitted with its
         // spaces kept.
         if (item.Action.Adv_Action.Replace(" ", "").Length > 2)
        {
            c += d[3] + item.Action.Adv_Action.Replace(";", ";\r\n" + d[5]) + "\r\n";
        }
    }
    c += d[3]+"break;\r\n";

}


c+=d[2] + "default:\r\n";
c+=d[3]+"break;\r\n";
c+=d[1]+"}\r\n";
c+= "\r\n";
c+=d[0]+"}\r\n\r\n";



return c;
        }
   
        return string.Empty;
    }
}
