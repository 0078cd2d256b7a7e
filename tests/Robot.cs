using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CSR;

/// <summary>
/// A robot with one distance sensor and two wheels, its state machines, and its generated C code
/// built with gcc, warnings as errors: as a program whose main plays the simulator, or as a shared object.
/// </summary>
static class Robot
{
    public delegate string Start(string filename, TreeNode tree, string RobotID);

    public static readonly Start[] Starts = { AI_Manager.GenerateCode, AI_Manager.GenerateGame0Code, AI_Manager.GenerateTurnToCode };

    // Arguments: gN sets game N, a number is one tick's distance; each tick prints the wheels and bGameEnd.
    const string Simulator = @"
#include <stdlib.h>
int main(int argc, char **argv)
{
    int in[1], packet[2], out[2], i;
    for (i = 1; i < argc; i++)
    {
        if (argv[i][0] == 'g') { SetGameID(atoi(argv[i] + 1)); continue; }
        in[0] = atoi(argv[i]);
        SetDataAI(packet, in);
        OnTimer();
        GetCommand(out);
        printf(""%d %d %d\n"", out[0], out[1], bGameEnd);
    }
    return 0;
}
";

    static ParameterDesp Param(string name, int min, int max)
    {
        ParameterDesp p = new ParameterDesp();
        p.Name = name;
        p.VarType = VariableType.Int16;
        p.Min = min;
        p.Max = max;
        return p;
    }

    /// <summary>
    /// An empty AI on platform 3 for the distance sensor and the two wheels.
    /// </summary>
    public static SM_AI Setup()
    {
        CS.Core.System.Init("Rescue", "ann", 3);
        AI_Manager.Sensors = new List<ParameterDesp> { Param("Distance", 0, 100) };
        AI_Manager.Actions = new List<ParameterDesp> { Param("WheelLeft", -100, 100), Param("WheelRight", -100, 100) };
        AI_Manager.AI = new SM_AI();
        AI_Manager.AI.TeamName = "Testers";
        AI_Manager.AI.MB_Interface.InputPins.Add(AI_Manager.Sensors[0]);
        AI_Manager.AI.MB_Interface.OutputPins.AddRange(AI_Manager.Actions);
        return AI_Manager.AI;
    }

    public static SM_Node Node(int level, int min, int max, int left, int right, int duration, ACTION_TYPE type = ACTION_TYPE.Default)
    {
        SM_Node n = new SM_Node();
        n.Init();
        n.Level = level;
        n.State.sensors[0].ValMin = min;
        n.State.sensors[0].ValMax = max;
        n.Action.actuators[0].val = left;
        n.Action.actuators[1].val = right;
        n.Action.Duration = duration;
        n.Action.type = type;
        return n;
    }

    /// <summary>
    /// Two top nodes (near: turn for 2 more ticks, else forward), a child that spins when very
    /// near, and a Super node that reverses when far.
    /// </summary>
    public static SM_AI Machine()
    {
        SM_AI ai = Setup();
        ai.Nodes0.Add(Node(0, 0, 29, -30, 30, 2));
        ai.Nodes0.Add(Node(1, 0, 9, -60, 60, 0));
        ai.Nodes0.Add(Node(0, 0, 100, 50, 50, 0));
        ai.Nodes0.Add(Node(0, 90, 100, -60, -60, 1, ACTION_TYPE.Super));
        return ai;
    }

    public static string Sh(string file, string args)
    {
        ProcessStartInfo psi = new ProcessStartInfo(file, args);
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.RedirectStandardError = true;
        using (Process p = Process.Start(psi))
        {
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0)
            {
                throw new Exception(file + " " + args + ": " + output);
            }
            return output;
        }
    }

    /// <summary>
    /// Generates the C file with the start and builds it; returns the built file's path.
    /// </summary>
    public static string Build(Start start, bool shared, out string code)
    {
        string dir = Path.Combine(Path.GetTempPath(), "csr-ai-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string source = Path.Combine(dir, "ai.c");
        code = start(source, null, "R1");
        if (shared)
        {
            Sh("gcc", "-Werror -shared -fPIC -o " + dir + "/ai.so " + source);
            return dir + "/ai.so";
        }
        File.AppendAllText(source, Simulator);
        Sh("gcc", "-Werror -o " + dir + "/ai " + source);
        return dir + "/ai";
    }

    public static string[] Run(string program, string args)
    {
        return Sh(program, args).Trim().Split('\n');
    }
}
