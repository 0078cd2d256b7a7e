/*
 * Generates C from Robot's machines with each AI_Manager generator, compiles it with the simulator
 * main and runs it. In that run each argument is one tick and each output line is "left right
 * bGameEnd". Robot.Setup and Robot.Machine replace AI_Manager's static sensors, actions and AI, so
 * each test rebuilds its machine before generating. Other tests check SM_State condition strings,
 * Init ranges and Clone depth, an XML round trip of SM_AI, and the property grid editor for
 * PictureFile.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using CSR;
using Xunit;

public class CodeGenerationTests
{
    public static IEnumerable<object[]> Starts()
    {
        // One case per generator in Robot.Starts.
        for (int i = 0; i < Robot.Starts.Length; i++)
        {
            yield return new object[] { i };
        }
    }

    [Theory]
    [MemberData(nameof(Starts))]
    public void GeneratedCodeSelectsHoldsAndInterrupts(int start)
    {
        // OnTimer stays void whatever return type its description gives.
        Robot.Machine().OnTimerFunc.ReturnType = VariableType.Bool;
        string code;
        // shared: false appends the simulator main and builds an executable.
        string ai = Robot.Build(Robot.Starts[start], false, out code);

        // forward; near: turn; held; far: the Super node interrupts; held; game 10 stops.
        Assert.Equal(new[] { "50 50 0", "-30 30 0", "-30 30 0", "-60 -60 0", "-60 -60 0", "0 0 0" },
            Robot.Run(ai, "g0 50 10 50 95 50 g10 50"));
        // very near: the child node under the near node.
        Assert.Equal(new[] { "-60 60 0" }, Robot.Run(ai, "g0 5"));
    }

    [Fact]
    public void AllGamesCodeHasOnlyTheGamesWithNodesAndGameEndEndsTheGame()
    {
        SM_AI machine = Robot.Machine();
        SM_Node end = Robot.Node(0, 0, 100, 20, 20, 0);
        // A GameEnd node in Nodes1 makes game 1 exist; Nodes2 stays empty.
        end.Action.KeyAction = TribotKeyAction.GameEnd;
        machine.Nodes1.Add(end);
        string code;
        string ai = Robot.Build(Robot.Starts[0], false, out code);

        Assert.Contains("void Game0()", code);
        Assert.Contains("void Game1()", code);
        Assert.DoesNotContain("void Game2()", code);
        Assert.DoesNotContain("Game2();", code);
        // Distance 50 is within 0..100. The output is 0 0 with bGameEnd 1, not the node's own 20
        // 20 wheels.
        Assert.Equal(new[] { "0 0 1" }, Robot.Run(ai, "g1 50"));
    }

    [Fact]
    public void NonInterruptNodeHoldsUntilItsExitStateHolds()
    {
        SM_AI machine = Robot.Setup();
        // Holds 50 50 from 70 upward until the state named "Near" holds.
        SM_Node far = Robot.Node(0, 70, 100, 50, 50, 0, ACTION_TYPE.Non_Interrupt);
        far.Action.ExitState = "Near";
        SM_Node near = Robot.Node(0, 0, 29, -30, 30, 0);
        near.State.Name = "Near";
        machine.Nodes0.Add(far);
        machine.Nodes0.Add(near);
        string code;
        string ai = Robot.Build(Robot.Starts[0], false, out code);

        // FindState looks a state up by name in the current AI and gives null when no state has
        // that name.
        Assert.Same(near.State, AI_Manager.FindState("Near"));
        Assert.Null(AI_Manager.FindState("Nowhere"));
        // At 50 no range holds, so the far action continues. At the first 10, Near holds but far's
        // 50 50 is still output; the switch to -30 30 shows one tick later.
        Assert.Equal(new[] { "50 50 0", "50 50 0", "50 50 0", "-30 30 0" }, Robot.Run(ai, "g0 80 50 10 10"));
    }

    [Fact]
    public void TurnToNodesTurnTowardsTheirHeading()
    {
        SM_AI machine = Robot.Setup();
        SM_Node turn = Robot.Node(0, 0, 100, 0, 0, 0);
        turn.Action.KeyAction = TribotKeyAction.TurnTo_225Deg;
        machine.Nodes0.Add(turn);
        string code;
        // Index 2 is GenerateTurnToCode.
        string ai = Robot.Build(Robot.Starts[2], false, out code);

        // Compass 0 is 135 degrees short of 225: a fast turn.
        Assert.Equal(new[] { "30 -30 0" }, Robot.Run(ai, "g0 50"));
    }

    [Fact]
    public void StateStringsFollowTheSensorRanges()
    {
        Robot.Setup();
        // A second sensor, so every state Init'd from now on has two entries.
        AI_Manager.Sensors.Add(new ParameterDesp { Name = "Light", Min = 0, Max = 10 });
        SM_State s = new SM_State();
        s.Init();
        // With no range narrowed, the condition is "true", or "1" when the argument is true.
        Assert.Equal("(true)", s.GenerateStateString(false));
        Assert.Equal("(1)", s.GenerateStateString(true));
        s.sensors[0].ValMin = 20;
        // A bound appears only when it differs from the sensor's own range: ValMin 20 against Min
        // 0.
        Assert.Equal("(Distance>=20)", s.GenerateStateString(false));
        s.sensors[0].ValMax = 29;
        s.sensors[1].ValMax = 5;
        // Bounds are joined with " && " in sensor order. Distance's 29 is under its Max of 100,
        // and Light's 5 is under its Max of 10.
        Assert.Equal("(Distance>=20 && Distance<=29 && Light<=5)", s.GenerateStateString(false));
        s.AndOr = "||";
        s.Adv_State = "Compass > 3;";
        // AndOr joins Adv_State on with no spaces around it. Adv_State's spaces and trailing ';'
        // are dropped, and it is wrapped in its own parentheses.
        Assert.Equal("(Distance>=20 && Distance<=29 && Light<=5||(Compass>3))", s.GenerateStateString(false));

        SM_State adv = new SM_State();
        adv.Init();
        adv.Adv_State = "Compass > 3";
        Assert.Equal("(Compass>3)", adv.GenerateStateString(false));
        // An index beyond the two sensors makes the whole string empty, even though Adv_State is
        // set.
        adv.sensors[0].index = 5;
        Assert.Equal("", adv.GenerateStateString(false));
    }

    [Fact]
    public void InitAddsFullRangesAndClonesCopyDeep()
    {
        Robot.Setup();
        SM_Node node = new SM_Node();
        node.Init();
        // Each actuator starts at the minimum of its range, -100 for both wheels.
        Assert.Equal(new[] { -100, -100 }, node.Action.actuators.ConvertAll(a => a.val).ToArray());
        Assert.Equal(100, node.State.sensors[0].ValMax);
        node.State.Init();
        // A second Init appends another full-range entry instead of replacing the list: one
        // sensor, two entries.
        Assert.Equal(2, node.State.sensors.Count);

        node.Name = "n";
        node.State.Name = "s";
        node.Action.ExitState = "e";
        SM_Node copy = node.Clone();
        // Changing the copy must leave the original's sensor and actuator lists untouched.
        copy.State.sensors[0].ValMax = 1;
        copy.Action.actuators[0].val = 1;
        Assert.Equal(100, node.State.sensors[0].ValMax);
        Assert.Equal(-100, node.Action.actuators[0].val);
        Assert.Equal(new[] { "n", "s", "e" }, new[] { copy.Name, copy.State.Name, copy.Action.ExitState });

        StatementDesp st = new StatementDesp();
        st.Expressions.Add(new ExpressionDesp { Name = "x" });
        // Expressions are copied too, so renaming the copy's expression keeps "x" in the original.
        StatementDesp stCopy = st.Clone();
        stCopy.Expressions[0].Name = "y";
        Assert.Equal("x", st.Expressions[0].Name);
        Assert.Equal("Distance", AI_Manager.Sensors[0].Clone().Name);
    }

    [Fact]
    public void AnAIRoundTripsThroughXml()
    {
        SM_AI machine = Robot.Machine();
        XmlSerializer xs = new XmlSerializer(typeof(SM_AI));
        StringWriter w = new StringWriter();
        xs.Serialize(w, machine);
        SM_AI back = (SM_AI)xs.Deserialize(new StringReader(w.ToString()));

        Assert.Equal("Testers", back.TeamName);
        Assert.Equal(4, back.Nodes0.Count);
        // Index 3 is Machine's Super node; 29 and 30 below are the near node's Distance maximum
        // and right wheel.
        Assert.Equal(ACTION_TYPE.Super, back.Nodes0[3].Action.type);
        Assert.Equal(29, back.Nodes0[0].State.sensors[0].ValMax);
        Assert.Equal(30, back.Nodes0[0].Action.actuators[1].val);
        Assert.Equal("WheelRight", back.MB_Interface.OutputPins[1].Name);
    }

    [Fact]
    public void ThePropertyGridEditsPictureFileWithThePictureChooser()
    {
        // Mono's FileNameEditor.InitializeDialog, which the chooser's dialog setup calls first, is
        // not implemented, so the setup itself cannot run here.
        object editor = TypeDescriptor.GetProperties(typeof(ParameterDesp))["PictureFile"].GetEditor(typeof(UITypeEditor));
        // The editor comes from the property's attributes and is compared by type name only.
        Assert.Equal("PictureFileNameEditor", editor.GetType().Name);
    }
}
