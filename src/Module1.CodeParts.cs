using System.Collections.Generic;
using System.Windows.Forms;
using CSR;

/// <summary>
/// The pieces the C code generators share: the file's leading part, the node tree and the opening
/// of a node's selection block.
/// </summary>
internal unsafe partial class Module1
{
    /// <summary>
    /// The leading part of the C file: a header comment naming the robot, the includes, DLL_EXPORT
    /// for a Windows DLL or a Linux shared object, and one global int set to 0 for each name the
    /// generated code uses, each once. used gets each declared variable in order.
    /// </summary>
    internal static string amc(AI_Fun* b, out List<VariableDesp> used, string RobotID, string[] tt)
    {
        string c = "/* AI of robot " + RobotID + ", generated from its state machine. */\r\n";
        c += "#include <stdio.h>\r\n";
        c += "#include <stdbool.h>\r\n\r\n";
        c += "#ifdef _WIN32\r\n";
        c += "#define DLL_EXPORT __declspec(dllexport)\r\n";
        c += "#else\r\n";
        c += "#define DLL_EXPORT\r\n";
        c += "#endif\r\n\r\n";

        List<string> names = new List<string>();
        MotherBoard_Interface mb = AI_Manager.AI.MB_Interface;
        foreach (List<ParameterDesp> list in new[] { mb.InputPins, mb.OutputPins, mb.InOutPins, AI_Manager.Sensors, AI_Manager.Actions })
        {
            foreach (ParameterDesp p in list)
            {
                names.Add(p.Name);
            }
        }
        names.AddRange(new[] { "Duration", "SuperDuration", "bGameEnd", "CurAction", "CurGame", "AI_TeamID", "MyState_1",
            "LoadedObjects", "Teleport", "SuperObj_X", "SuperObj_Y", "SuperObj_Num", "OtherRob_SMS", "OtherRob_PositionX",
            "OtherRob_PositionY", "ObjState", "ObjPositionX", "ObjPositionY", "ObjDuration", "MySMS", "WheelLeft", "WheelRight",
            "LED_1", "Compass" });

        used = new List<VariableDesp>();
        foreach (string name in names)
        {
            if (used.Exists(v => v.Name == name))
            {
                continue;
            }
            VariableDesp vd = new VariableDesp();
            vd.Name = name;
            vd.VarType = VariableType.Int16;
            vd.InitialValue = "0";
            used.Add(vd);
            c += tt[0] + "int " + name + " = 0;\r\n";
        }
        return c;
    }

    /// <summary>
    /// Adds the flat node list to root as a tree, each TreeNode's Tag its node: a node of Level 0
    /// is a top node, one of level n goes under the nearest earlier node of level n-1, or at the
    /// top when there is none.
    /// </summary>
    internal static void alu(AI_Fun* b, TreeNode root, List<SM_Node> nodes)
    {
        List<TreeNode> added = new List<TreeNode>();
        foreach (SM_Node node in nodes)
        {
            TreeNode tn = new TreeNode(node.Name);
            tn.Tag = node;
            TreeNode parent = node.Level > 0 ? added.FindLast(t => ((SM_Node)t.Tag).Level == node.Level - 1) : null;
            if (parent != null)
            {
                parent.Nodes.Add(tn);
            }
            else
            {
                root.Nodes.Add(tn);
            }
            added.Add(tn);
        }
    }

    /// <summary>
    /// Opens one node's selection block at indent depth: "if" when first, else "else if", the
    /// node's condition, then the action's duration and CurAction = CurID. The block is left open
    /// for the caller to close. A clone of the node with Index = CurID goes to nodes, and CurID
    /// counts up.
    /// </summary>
    internal static string ami(AI_Fun* b, List<SM_Node> nodes, ref int CurID, bool first, SM_Node node, int depth)
    {
        string tab = new string(' ', 4 * depth);
        string c = tab + (first ? "if" : "else if") + node.State.GenerateStateString(false) + "\r\n";
        c += tab + "{\r\n";
        c += tab + "    " + (node.Action.type == ACTION_TYPE.Super ? "SuperDuration" : "Duration") + " = " + node.Action.Duration + ";\r\n";
        c += tab + "    CurAction = " + CurID + ";\r\n";

        SM_Node copy = node.Clone();
        copy.Index = CurID;
        nodes.Add(copy);
        CurID++;
        return c;
    }
}
