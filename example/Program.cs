/*
 * Sets the core up, prints its data folder, and fills AI_Manager with one distance sensor, two
 * wheel actions and two nodes in Nodes0. It then writes robot.c into the data folder with robot ID
 * R1 and lists each USB serial port with its CID. Sensors and Actions are filled before the nodes
 * are built, because the nodes index them by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CS.Device;
using CSR;

/// <summary>
/// Plays the host program: sets the core up, generates a robot's C code from a two-node state
/// machine and lists the USB serial ports.
/// </summary>
static class Program
{
    /// <summary>
    /// Builds a parameter description with the given name and inclusive range; Main uses it for the
    /// sensor and both wheels.
    /// </summary>
    static ParameterDesp Param(string name, int min, int max)
    {
        ParameterDesp p = new ParameterDesp();
        p.Name = name;
        p.Min = min;
        p.Max = max;
        return p;
    }

    /// <summary>
    /// Builds a node whose state limits sensor 0 (Distance) to maxDistance and whose action sets
    /// actuator 0 (WheelLeft) and actuator 1 (WheelRight).
    /// </summary>
    static SM_Node Node(int maxDistance, int left, int right)
    {
        SM_Node node = new SM_Node();
        // Init runs before the sensors and actuators are indexed.
        node.Init();
        node.State.sensors[0].ValMax = maxDistance;
        node.Action.actuators[0].val = left;
        node.Action.actuators[1].val = right;
        return node;
    }

    static void Main()
    {
        Console.WriteLine("Init: " + CS.Core.System.Init("Rescue", "ann", 3));
        string data = CS.Core.System.GetCSFolder((int)ZalleRaFolder.ZALLERA_DATA);
        Console.WriteLine("Data folder: " + data);

        AI_Manager.Sensors = new List<ParameterDesp> { Param("Distance", 0, 100) };
        AI_Manager.Actions = new List<ParameterDesp> { Param("WheelLeft", -100, 100), Param("WheelRight", -100, 100) };
        AI_Manager.AI = new SM_AI();
        AI_Manager.AI.TeamName = "Example";
        AI_Manager.AI.MB_Interface.InputPins.AddRange(AI_Manager.Sensors);
        AI_Manager.AI.MB_Interface.OutputPins.AddRange(AI_Manager.Actions);
        // Distance up to 29 gives left -30 and right 30, wheels in opposite directions.
        AI_Manager.AI.Nodes0.Add(Node(29, -30, 30));
        // Distance up to 100 gives both wheels 50.
        AI_Manager.AI.Nodes0.Add(Node(100, 50, 50));
        string file = Path.Combine(data, "robot.c");
        AI_Manager.GenerateCode(file, null, "R1");
        Console.WriteLine("Generated: " + file);

        // The port list is updated before GetUSBComPort reads it.
        ComPortInfo.Update_COMPortsInfo();
        foreach (ComPortInfo port in ComPortInfo.GetUSBComPort())
        {
            Console.WriteLine(port.Name + " " + port.SerialNumber + " " + CsDevManager.GetCID(port.SerialNumber));
        }
    }
}
