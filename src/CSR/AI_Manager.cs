using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// What the code generators are given as b: the platform the code is generated for.
/// </summary>
internal struct AI_Fun
{
    public int platform;
}

namespace CSR
{
    /// <summary>
    /// The state machine being edited, the sensors and actions that its nodes index, and the
    /// starts of the C code generators. Init must run before a generator starts.
    /// </summary>
    public static class AI_Manager
    {
        unsafe static AI_Fun* m_AI_Fun = null;

        public static SM_AI AI = new SM_AI();
        public static List<ParameterDesp> Sensors = new List<ParameterDesp>();
        public static List<ParameterDesp> Actions = new List<ParameterDesp>();

        /// <summary>
        /// Makes the manager's one AI_Fun on the first call and copies the core's platform number
        /// into it.
        /// </summary>
        public unsafe static void Init(CSRSystem* csr_sys)
        {
            if (m_AI_Fun == null)
            {
                m_AI_Fun = (AI_Fun*)Module1.@new((uint)sizeof(AI_Fun));
            }
            m_AI_Fun->platform = csr_sys->ID;
        }

        /// <summary>
        /// The state of the first node, in Nodes0 to Nodes8, whose state has this name; null when
        /// there is none.
        /// </summary>
        public static SM_State FindState(string name)
        {
            foreach (List<SM_Node> nodes in new[] { AI.Nodes0, AI.Nodes1, AI.Nodes2, AI.Nodes3, AI.Nodes4, AI.Nodes5, AI.Nodes6, AI.Nodes7, AI.Nodes8 })
            {
                foreach (SM_Node node in nodes)
                {
                    if (node.State.Name == name)
                    {
                        return node.State;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the C code of all nine games to filename and returns it.
        /// </summary>
        public unsafe static string GenerateCode(string filename, TreeNode tree, string RobotID)
        {
            return Module1.amd(m_AI_Fun, filename, tree, RobotID);
        }

        /// <summary>
        /// Writes the C code of game 0 alone to filename and returns it.
        /// </summary>
        public unsafe static string GenerateGame0Code(string filename, TreeNode tree, string RobotID)
        {
            return Module1.ame(m_AI_Fun, filename, tree, RobotID);
        }

        /// <summary>
        /// Writes the C code of game 0 with TurnTo and SetMyState_1 to filename and returns it.
        /// </summary>
        public unsafe static string GenerateTurnToCode(string filename, TreeNode tree, string RobotID)
        {
            return Module1.amf(m_AI_Fun, filename, tree, RobotID);
        }
    }
}
