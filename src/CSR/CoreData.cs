/*
 * Serializable data classes that describe a robot program as edited in a designer. Parameters,
 * variables, expressions, statements and functions serve a drawn function view, and states,
 * actions and nodes serve a state-machine view; SM_AI gathers all of these together with a pin
 * interface. Category, Description, ReadOnly, Browsable and Editor attributes decide how a
 * property grid shows each property, while XmlArray and XmlArrayItem set element names when
 * XmlSerializer writes the lists. Most classes have a Clone that copies field by field. The
 * state-machine classes refer to sensors and actuators by index into AI_Manager.Sensors and
 * AI_Manager.Actions, which must already be filled when Init or GenerateStateString runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace CSR
{
    /// <summary>
    /// Describes one function parameter or board pin: its direction, type, name, allowed range,
    /// display text and picture, and the component and pin numbers it belongs to.
    /// MotherBoard_Interface uses it for its pins as well.
    /// </summary>
    [Serializable]
    public class ParameterDesp
    {
           
        /// <summary>
        /// File picker named by the PictureFile property's Editor attribute, so the grid's browse
        /// button opens this dialog instead of a plain one.
        /// </summary>
        internal class PictureFileNameEditor : FileNameEditor
        {
            protected override void InitializeDialog(OpenFileDialog openFileDialog)
            {
                base.InitializeDialog(openFileDialog);
                // Each pair of bar-separated parts is a label and a pattern; the first pair, JPEG,
                // is the one selected when the dialog opens.
                openFileDialog.Filter = "JPEG File(*.jpg)|*.jpg|BMP File(*.bmp)|*.bmp|All File(*.*)|*.*";
                openFileDialog.Title = "Select Picture File";
                // The dialog will not accept the name of a file that does not exist.
                openFileDialog.CheckFileExists = true;
                openFileDialog.Multiselect = false;
                // Puts the process's current directory back after the dialog closes, so browsing
                // here does not change relative paths used elsewhere.
                openFileDialog.RestoreDirectory = true;
            }
        }

        private InOut _bInOut;
        private VariableType _VarType;
        private string _Name;
        private Int32 _Min;
        private Int32 _Max;
        private string _Text;
        private string _PictureFile;
        private Int32 _CompID;
        private Int32 _Pin;
        private Boolean _bHideFromGUI;
        /// <summary>
        /// Name, Text and PictureFile stay null here, and ToString treats a null Name as "no name".
        /// </summary>
        public ParameterDesp()
        {
            this._bInOut = InOut.In;
            this._VarType = VariableType.Void;
            this._Min = 0;
            this._Max = 0;
           
            this._CompID = 0;
            this._Pin = 0;

            _bHideFromGUI = false;
        }

        /// <summary>
        /// ReadOnly(true) only stops editing in a property grid. The setter still works from code,
        /// which XmlSerializer needs in order to restore the value.
        /// </summary>
        [Category("Display"),
        Description("Whether this component is existing."),
        ReadOnly(true)]
        public Boolean bHideFromGUI
        {
            get { return _bHideFromGUI; }
            set { _bHideFromGUI = value; }
        }


        [ReadOnly(true)]
        public Int32 Pin
        {
            get { return _Pin; }
            set { _Pin = value; }
        }

        [ReadOnly(true)]
        public Int32 CompID
        {
            get { return _CompID; }
            set { _CompID = value; }
        }


        /// <summary>
        /// Falls back to the full type name while Name is null, so lists and grids that show these
        /// objects still get a label.
        /// </summary>
        public override string ToString()
        {
            if (this._Name == null)
            {
                return base.ToString();
            }
            else
            {
                return this._Name;
            }
        }

        /// <summary>
        /// Copies all ten fields one by one into a new instance.
        /// </summary>
        public ParameterDesp Clone()
        {
            ParameterDesp pd = new ParameterDesp();
            pd._bInOut = this._bInOut;
            pd._Max = this._Max;
            pd._Min = this._Min;
            pd._Name = this._Name;
            pd._PictureFile = this._PictureFile;
            pd._Text = this._Text;
            pd._VarType = this._VarType;
            pd._CompID = this._CompID;
            pd._Pin = this._Pin;
            pd._bHideFromGUI = this._bHideFromGUI;

            return pd;
        }

        [Category("Basic"), Description("In or Out type of the parameter"), ReadOnly(true)]
        public InOut bInOut
        {
            get
            {
                return _bInOut;
            }
            set
            {
                _bInOut = value;
            }
        }
        [Category("Basic"), Description("The type of the parameteror")]
        public VariableType VarType
        {
            get
            {
                return _VarType;
            }
            set
            {
                _VarType = value;
            }
        }
        [Category("Basic"), Description("The name of the parameteror"), ReadOnly(false)]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }


        [Category("Display"), Description("The picture file related to the parameter"), ReadOnly(true), Editor(typeof(ParameterDesp.PictureFileNameEditor), typeof(UITypeEditor))]

        public string PictureFile
        {
            get
            {
                return _PictureFile;
            }
            set
            {
                _PictureFile = value;
            }
        }

        [Category("Display"), Description("The comment of the parameteror"), ReadOnly(false)]
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }


        /// <summary>
        /// Nothing here checks that Min is not above Max. SM_State.GenerateStateString compares
        /// sensor ranges with these two values exactly, so they define a sensor's full range.
        /// </summary>
        [Category("Range"), Description("The Range of the parameteror"), ReadOnly(false)]
        public Int32 Min
        {
            get
            {
                return _Min;
            }
            set
            {
                _Min = value;
            }
        }
        [Category("Range"), Description("The Range of the parameteror"), ReadOnly(false)]
        public Int32 Max
        {
            get
            {
                return _Max;
            }
            set
            {
                _Max = value;
            }
        }
    }


    /// <summary>
    /// Describes one local variable: its type, name, array length, initial value kept as text, and
    /// a read-only flag.
    /// </summary>
    [Serializable]
    public class VariableDesp
    {
        private VariableType _VarType;
        private string _Name;
        /// <summary>
        /// Has no access modifier, so it is private like the other fields.
        /// </summary>
        Int32 _ArraryLength;
        private string _InitialValue;
        private Boolean _ReadOnly;

        public VariableDesp()
        {
            _VarType = VariableType.Void;
            this._ArraryLength = 0;
            this._ReadOnly = false;
        }
        /// <summary>
        /// Browsable(false) hides this property from the property grid entirely.
        /// </summary>
        [Category("Basic"), Description("The read-only property of the variable"), Browsable(false), ReadOnly(true)]
        public Boolean ReadOnly
        {
            get { return _ReadOnly; }
            set { _ReadOnly = value; }
        }

        [Category("Basic"), Description("The initial value"), ReadOnly(false)]
        public string InitialValue
        {
            get { return _InitialValue; }
            set
            {
                _InitialValue = value;
            }
        }

        [Category("Basic"), Description("The length of a array"), Browsable(false), ReadOnly(false)]
        public Int32 ArraryLength
        {
            get { return _ArraryLength; }
            set { _ArraryLength = value; }
        }

        public override string ToString()
        {
            if (this._Name == null)
            {
                return base.ToString();
            }
            else
            {
                return this._Name;
            }
        }

        /// <summary>
        /// Copies all five fields; InitialValue goes through its property, whose setter only stores
        /// the value.
        /// </summary>
        public VariableDesp Clone()
        {
            VariableDesp Vd = new VariableDesp();
            Vd._VarType = this._VarType;
            Vd._Name = this._Name;
            Vd._ReadOnly = this._ReadOnly;
            Vd.InitialValue = this._InitialValue;
            Vd._ArraryLength = this._ArraryLength;

            return Vd;
        }
        [Category("Basic"), Description("The type of the variable"), Browsable(false), ReadOnly(true)]
        public VariableType VarType
        {
            get
            {
                return _VarType;
            }
            set
            {
                _VarType = value;
            }
        }
        [Category("Basic"), Description("The name of the variable"), ReadOnly(false)]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
    }



    /// <summary>
    /// Describes one expression inside a statement: its text, a name, a tip and the pin number it
    /// links to.
    /// </summary>
    [Serializable]
    public class ExpressionDesp
    {
        private string _Name;
        private string _Expression;
        /// <summary>
        /// output pin
        /// </summary>
        private Int32 _Out_Pin;
        private string _Tip;
        public ExpressionDesp()
        {
            this._Out_Pin = 0;
        }
        [Description("The Tip for the Expression")]
        public string Tip
        {
            get
            {
                return _Tip;
            }
            set
            {
                _Tip = value;
            }
        }
        /// <summary>
        /// Stored as a plain pin number; nothing here checks that such a pin exists.
        /// </summary>
        [Description("The input pin to which this output pin connects")]
        public Int32 Out_Pin
        {
            get
            {
                return _Out_Pin;
            }
            set
            {
                _Out_Pin = value;
            }
        }
        [Description("The Expression")]
        public string Expression
        {
            get
            {
                return _Expression;
            }
            set
            {
                _Expression = value;
            }
        }
        [Description("The Name of the Expression")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// Copies all four fields into a new instance.
        /// </summary>
        public ExpressionDesp Clone()
        {
            ExpressionDesp ed = new ExpressionDesp();
            ed._Name = this._Name;
            ed._Expression = this._Expression;
            ed._Out_Pin = this._Out_Pin;
            ed._Tip = this._Tip;

            return ed;
        }
    }
    /// <summary>
    /// Describes one statement of a drawn function: its keyword, its expressions, input and output
    /// pin numbers, drawing position and width, and syntax-error state.
    /// </summary>
    [Serializable]
    public class StatementDesp
    {
        private Boolean _bSyntaxError;

        /// <summary>
        /// A new statement is an If with an empty expression list, zero pins and width, and the
        /// default Location of (0, 0).
        /// </summary>
        public StatementDesp()
        {
            this._bSyntaxError = false;
            this._Keyword = KeyWord.If;
            this._Expressions = new List<ExpressionDesp>();

            this._Width = 0;
            this._In_Pin = 0;
            this._Out_Pin = 0;
        }

        /// <summary>
        /// Paired with ErrorText; Clone copies both, so a copied statement keeps its error mark.
        /// </summary>
        [Description("Whether the statement has syntax error"),
        Category("Syntax")]
        public Boolean bSyntaxError
        {
            get
            {
                return _bSyntaxError;
            }
            set
            {
                _bSyntaxError = value;
            }
        }

        private string _ErrorText;
        [Category("Syntax"), Description("Syntax error")]
        public string ErrorText
        {
            get
            {
                return _ErrorText;
            }
            set
            {
                _ErrorText = value;
            }
        }

        private string _Tip;
        [Category("Head"), Description("The tip of the Statemment")]
        public string Tip
        {
            get
            {
                return _Tip;
            }
            set
            {
                _Tip = value;
            }
        }


        /// <summary>
        /// Point is a value type, so the getter returns a copy; to move the statement, assign a
        /// whole new Point.
        /// </summary>
        private Point _Location;
        [Category("Graph"), Description("The Location of the draing area")]
        public Point Location
        {
            get
            {
                return _Location;
            }
            set
            {
                _Location = value;
            }
        }
        private int _Width;
        [Category("Graph"), Description("The width of the draing area")]
        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }

        private string _Name;
        [Category("Head"), Description("The Name of the Statemment")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        private Int32 _In_Pin;
        [Category("Head"), Description("The ID of one input pin")]
        public Int32 In_Pin
        {
            get
            {
                return _In_Pin;
            }
            set
            {
                _In_Pin = value;
            }
        }

        private Int32 _Out_Pin;
        [Category("Head"), Description("The ID of one Output pin")]
        public Int32 Out_Pin
        {
            get
            {
                return _Out_Pin;
            }
            set
            {
                _Out_Pin = value;
            }
        }

        private KeyWord _Keyword;
        [Category("Head"), Description("The key word of the statement.")]
        public KeyWord Keyword
        {
            get
            {
                return _Keyword;
            }
            set
            {
                _Keyword = value;
            }
        }

        /// <summary>
        /// XmlArray and XmlArrayItem make XmlSerializer write the list as an Expressions element
        /// that holds one Expression element per item.
        /// </summary>
        List<ExpressionDesp> _Expressions;
        [Category("Expressions"), Description("All Expressions in the statement")]
        [XmlArrayItem("Expression", typeof(ExpressionDesp))]
        [XmlArray("Expressions")]
        public List<ExpressionDesp> Expressions
        {
            get
            {
                return _Expressions;
            }
            // The setter accepts null, after which Clone would throw while iterating the list.
            set
            {
                _Expressions = value;
            }
        }

        /// <summary>
        /// Deep-copies the expression list, so editing the clone's expressions leaves the source
        /// unchanged.
        /// </summary>
        public StatementDesp Clone()
        {
            StatementDesp sd = new StatementDesp();


            foreach (ExpressionDesp pd in this._Expressions)
            {
                sd._Expressions.Add(pd.Clone());
            }

            // Location is a value type, so the copy's position is independent of this statement's.
            sd._In_Pin = this._In_Pin;
            sd._Keyword = this._Keyword;
            sd._Location = this._Location;
            sd._Name = this._Name;
            sd._Out_Pin = this._Out_Pin;
            sd._Width = this._Width;
            sd._Tip = this._Tip;
            sd._bSyntaxError = this._bSyntaxError;
            sd._ErrorText = this._ErrorText;

            return sd;
        }
    }
    /// <summary>
    /// Describes one function: its display, C# and C++ names, return type and kind, parameters,
    /// local variables and statements, and the scroll position of the drawing panel.
    /// </summary>
    [Serializable]
    public class FunctionDesp
    {
        /// <summary>
        /// Starts with three empty lists, FuncType Fixed and ReturnType Void; the name fields stay
        /// null.
        /// </summary>
        public FunctionDesp()
        {
            _Parameters = new List<ParameterDesp>();
            _Statements = new List<StatementDesp>();
            _Variables = new List<VariableDesp>();
            _FuncType = FunctionType.Fixed;
            _ReturnType = VariableType.Void;
           
        }


        private string _Name;
        /// <summary>
        /// Stored with the function and carried over by Copy along with the names.
        /// </summary>
        private Point _AutoScrollPostion;
        [Description("The AutoScrollPostion of the drawing panel.")]
        public Point AutoScrollPostion
        {
            get
            {
                return _AutoScrollPostion;
            }
            set
            {
                _AutoScrollPostion = value;
            }
        }


        private  FunctionType _FuncType;
        [Description("The function type of this function.")]
        public FunctionType FuncType
		{
			 get{ return _FuncType; }
			 set{ _FuncType=value; }
		}


        private string _CSharpName;
        [Description("The Name used in Microsoft Visual CSharp.")]
        public string CSharpName
		{
			 get{ return _CSharpName; }
			 set{ _CSharpName=value; }
		}

        private string _CPlusPlusName;
        [Description("The Name used in real robot C++ Language.")]
        public string CPlusPlusName
		{
			 get{ return _CPlusPlusName; }
			 set{ _CPlusPlusName=value; }
		}

        private VariableType _ReturnType;
        [Description("The return type of the function.")]
        public VariableType ReturnType
        {
            get
            {
                return _ReturnType;
            }
            set
            {
                _ReturnType = value;
            }
        }
        [Description("The key word of the statement.")]
        public string  Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// With XmlArray("ParameterDesps"), XmlSerializer writes this list as a ParameterDesps
        /// element that holds Parameter elements.
        /// </summary>
        List<ParameterDesp> _Parameters;
        [Description("All parameters in the function")]
        [XmlArrayItem("Parameter", typeof(ParameterDesp))]
        [XmlArray("ParameterDesps")]
       
        public List<ParameterDesp> Parameters
        {
            get
            {
                return _Parameters;
            }
            set
            {
                _Parameters = value;
            }
        }

        List<StatementDesp> _Statements;
        [Description("All statements in the function")]
        [XmlArrayItem("Statement", typeof(StatementDesp))]
        [XmlArray("Statements")]

        public List<StatementDesp> Statements
        {
            get
            {
                return _Statements;
            }
            set
            {
                _Statements = value;
            }
        }

        List<VariableDesp> _Variables;
        [Description("All local variables in the function")]
        [XmlArrayItem("Var", typeof(VariableDesp))]
        [XmlArray("Variables")]
        public List<VariableDesp> Variables
        {
            get
            {
                return _Variables;
            }
            set
            {
                _Variables = value;
            }
        }

        /// <summary>
        /// Clears the three lists but keeps the names, types and scroll position.
        /// </summary>
        public void EmptyAll()
        {
            _Parameters.Clear();
            _Statements.Clear();
            _Variables.Clear();
        }

        /// <summary>
        /// Clears only the statements, leaving parameters and variables in place.
        /// </summary>
        public void EmptyStatement()
        {
            _Statements.Clear();
        }

        /// <summary>
        /// Makes this function match fd but shares the items. The lists stay this instance's own
        /// objects, yet each ParameterDesp, StatementDesp and VariableDesp is the same object as in
        /// fd, so editing one through either function changes both. FuncType is not among the
        /// copied fields.
        /// </summary>
        public void Copy(FunctionDesp fd)
        {
            // A null fd leaves this function unchanged.
            if (fd != null)
            {
                _Name = fd._Name;
                _AutoScrollPostion = fd._AutoScrollPostion;
                _CPlusPlusName = fd._CPlusPlusName;
                _CSharpName = fd._CSharpName;
                // Clearing and refilling keeps the list objects themselves, so code that holds
                // this instance's list references sees the new contents.
                _Parameters.Clear();
                foreach (ParameterDesp pd in fd._Parameters)
                {
                    _Parameters.Add(pd);
                }
                _ReturnType = fd._ReturnType;
                _Statements.Clear();
                foreach (StatementDesp pd in fd._Statements)
                {
                    _Statements.Add(pd);
                }
                _Variables.Clear();
                foreach (VariableDesp pd in fd._Variables)
                {
                    _Variables.Add(pd);
                } 
            }
        }
    }

    /// <summary>
    /// Allowed range for one sensor in a state condition; index points into AI_Manager.Sensors.
    /// </summary>
    [Serializable]
    public class SM_Sensor
    {
        public Int32 ValMin;
        public Int32 ValMax;
        public Int32 index;

        public SM_Sensor Clone()
        {
            SM_Sensor ss = new SM_Sensor();
            ss.ValMin = this.ValMin;
            ss.ValMax = this.ValMax;
            ss.index = this.index;
            return ss;
        }

        public SM_Sensor()
        {
            ValMin = 0;
            ValMax = 0;
            index = 0;
        }
    }

    /// <summary>
    /// Value to set on one actuator in an action; index points into AI_Manager.Actions.
    /// </summary>
    [Serializable]

    public class SM_Acuator
    {
        public Int32 val;
        public Int32 index;

        public SM_Acuator Clone()
        {
            SM_Acuator ac = new SM_Acuator();
            ac.val = this.val;
            ac.index = this.index;
            return ac;
        }

        public SM_Acuator()
        {
            val = 0;
            index = 0;
        }
    }
    /// <summary>
    /// One state-machine condition: a range per sensor, plus an optional free-text condition in
    /// Adv_State that is joined by the operator in AndOr.
    /// </summary>
    [Serializable]
    public class SM_State
    {
        [XmlArray("Sensores Ranage")]
        [XmlArrayItem("Sennsor", typeof(SM_Sensor))]
        public List<SM_Sensor> sensors;
        public string Name;
        public string Adv_State;
        /// <summary>
        /// Inserted as is, with no spaces around it, between the sensor terms and the bracketed
        /// Adv_State.
        /// </summary>
        public string AndOr;

        public SM_State()
        {
            this.sensors = new List<SM_Sensor>();
            this.Adv_State = "";
            this.AndOr = "&&";
        }

        /// <summary>
        /// Appends one entry per sensor in AI_Manager.Sensors, each with that sensor's full range,
        /// so the new condition does not restrict anything. Any existing entries are kept.
        /// </summary>
        public void Init()
        {
            for (Int32 i = 0; i < CSR.AI_Manager.Sensors.Count; i++)
            {
                SM_Sensor ss = new SM_Sensor();
                ss.index = i;
                ss.ValMin = CSR.AI_Manager.Sensors[i].Min;
                ss.ValMax = CSR.AI_Manager.Sensors[i].Max;
                this.sensors.Add(ss);
            }
        }

        /// <summary>
        /// Builds one bracketed condition from the sensor entries whose range differs from the full
        /// range of the matching AI_Manager.Sensors entry, joined by " &amp;&amp; ", and then adds
        /// Adv_State. For sensors A and B, each with a full range of 0 to 255, entries A 0..100 and
        /// B 20..255 give (A&lt;=100 &amp;&amp; B&gt;=20); an entry of 20..100 would give A&gt;=20
        /// &amp;&amp; A&lt;=100.
        /// </summary>
        public string GenerateStateString(Boolean isReal)
        {
            string ret;
            string temp;
            ParameterDesp pd;

            try
            {

                ret = "(";
                Boolean needAnd = false;
                foreach (SM_Sensor ss in sensors)
                {
                    pd = CSR.AI_Manager.Sensors[ss.index];
                    // An entry that keeps the full range adds nothing, so an untouched sensor
                    // never appears in the condition.
                    if (ss.ValMin != pd.Min || ss.ValMax != pd.Max)
                    {

                        // needAnd turns true after the first restricted entry, so " && " goes only
                        // between terms; later it also decides how Adv_State is joined.
                        if (needAnd)
                        {
                            ret += " && ";
                        }
                        else
                        {
                            needAnd = true;
                        }

                        if (ss.ValMin == pd.Min)
                        {
                            if (ss.ValMax != pd.Max)
                            {
                                ret += (pd.Name + "<=" + ss.ValMax);
                            }
                        }
                        else if(ss.ValMax == pd.Max)
                        {
                            ret += (pd.Name + ">=" + ss.ValMin);
                        }
                        else
                        {
                            ret += (pd.Name + ">=" + ss.ValMin + " && " + pd.Name + "<=" + ss.ValMax);
                        }
                    }                  
                }

              
              
                // Every space and semicolon is removed from Adv_State, and the result is used only
                // if more than one character is left. A lone character, or text made only of
                // spaces and semicolons, is dropped.
                temp = this.Adv_State;
                if (needAnd)
                { 
                    if (temp != null)
                    {
                        temp = temp.Replace(" ", "");
                        temp = temp.Replace(";", "");
                        if (temp.Length > 1)
                        {
                            // With sensor terms present, Adv_State is bracketed and joined by
                            // AndOr: the term A<=100 with Adv_State "x > 5;" gives
                            // (A<=100&&(x>5)).
                            ret += (AndOr + "(" + temp + ")");
                        }
                    }
                }
                else  // needAnd == false
                {
                    // Without sensor terms, the cleaned Adv_State stands alone. If it is null or
                    // too short, an always-true literal takes its place: (1) when isReal is true,
                    // (true) otherwise.
                    if (temp == null)
                    {
                        if (isReal)
                        {
                            ret += "1";
                        }
                        else
                        {
                            ret += "true";
                        }
                    }
                    else
                    {
                        temp = temp.Replace(" ", "");
                        temp = temp.Replace(";", "");
                        if (temp.Length > 1)
                        {
                            ret += temp;
                        }
                        else
                        {
                            if (isReal)
                            {
                                ret += "1";
                            }
                            else
                            {
                                ret += "true";
                            }
                        }
                    }
                }

                ret += ")";
              
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception thrown while building, such as one from indexing
                // AI_Manager.Sensors, is logged through CLR.Archive.Log, and an empty string is
                // returned instead of a partial condition.
                CLR.Archive.Log(ex.Message);
            }
            return "";
        }


        public override string ToString()
        {
            if (Name == null)
            {
                return base.ToString();
            }
            else
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Copies the name, Adv_State and AndOr, and clones each sensor entry, so the copy's ranges
        /// can change without touching this state.
        /// </summary>
        public SM_State Clone()
        {
            SM_State state = new SM_State();

            state.Name = this.Name;
            state.Adv_State = this.Adv_State;
            state.AndOr = this.AndOr;

            for (Int32 i = 0; i < sensors.Count; i++)
            {
                state.sensors.Add(sensors[i].Clone());
            }

            return state;
        }
    }

    /// <summary>
    /// One state-machine action: a value per actuator, a type, free-text code in Adv_Action and
    /// State_Action, a duration, a key action and an ExitState name.
    /// </summary>
    [Serializable]
    public class SM_Action
    {
        [XmlArray("Actions")]
        [XmlArrayItem("Action", typeof(SM_Acuator))]
        public List<SM_Acuator> actuators;
        public string Name;
        public string ExitState;
        public ACTION_TYPE type;
        public string Adv_Action;
        public string State_Action;
        public Int32 Duration;
        public TribotKeyAction KeyAction;
        /// <summary>
        /// Starts with no actuators, type Default, empty text fields, zero duration and no key
        /// action; Name and ExitState stay null.
        /// </summary>
        public SM_Action()
        {
            this.actuators = new List<SM_Acuator>();
            this.type = ACTION_TYPE.Default;

            this.Adv_Action = "";
            this.State_Action = "";
            this.Duration = 0;
            this.KeyAction = TribotKeyAction.None;
        }
        public override string ToString()
        {
            if (Name == null)
            {
                return base.ToString();
            }
            else
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Copies all eight fields and clones each actuator entry, so the copy's values are
        /// independent of this action.
        /// </summary>
        public SM_Action Clone()
        {
            SM_Action aa = new SM_Action();

            aa.Adv_Action = this.Adv_Action;
            aa.State_Action = this.State_Action;
            aa.Duration = this.Duration;
            aa.ExitState = this.ExitState;
            aa.KeyAction = this.KeyAction;
            aa.Name = this.Name;
            aa.type = this.type;

            for (Int32 i = 0; i < this.actuators.Count; i++)
            {
                aa.actuators.Add(this.actuators[i].Clone());
            }

            return aa;
        }



    }



    /// <summary>
    /// One state-machine node: a condition in State paired with an Action, plus its name, level,
    /// index and leaf flag.
    /// </summary>
    [Serializable]
    public class SM_Node
    {
        public string Name;
        public Int32 Level;
        public Int32 Index;
        public Boolean IsLeaf;
        public SM_State State;
        public SM_Action Action;
        /// <summary>
        /// Both parts exist from the start but hold no sensor or actuator entries until Init runs.
        /// </summary>
        public SM_Node()
        {
            this.Level = 0;
            this.Index = 0;
            this.IsLeaf = false;
            this.State = new SM_State();
            this.Action = new SM_Action();
        }
        /// <summary>
        /// Adds one actuator entry per AI_Manager.Actions item, set to that item's Min, and then
        /// one sensor entry per AI_Manager.Sensors item through State.Init. A second call appends
        /// another full set to both lists, since neither list is cleared first.
        /// </summary>
        public void Init()
        {
            for (Int32 i = 0; i < CSR.AI_Manager.Actions.Count; i++)
            {
                SM_Acuator sa = new SM_Acuator();
                sa.index = i;
                sa.val = CSR.AI_Manager.Actions[i].Min;
                this.Action.actuators.Add(sa);
            }

            this.State.Init();
        }

        /// <summary>
        /// Clones both parts, so the new node shares no lists with this one.
        /// </summary>
        public SM_Node Clone()
        {
            SM_Node node = new SM_Node();

            node.Name = this.Name;
            node.Index = this.Index;
            node.IsLeaf = this.IsLeaf;
            node.Level = this.Level;

            node.State = this.State.Clone();
            node.Action = this.Action.Clone();
            return node;
        }
    }

    /// <summary>
    /// Holds the board's input, output and in-out pins, each described by a ParameterDesp.
    /// </summary>
    [Serializable]
    public class MotherBoard_Interface
    {
        /// <summary>
        /// Here XmlArray and XmlArrayItem share one name, so each pin element is named like the
        /// list that holds it, for example InputPins inside InputPins.
        /// </summary>
        [XmlArrayItem("InputPins", typeof(ParameterDesp))]
        [XmlArray("InputPins")]
        public List<ParameterDesp> InputPins;
        [XmlArrayItem("OutputPins", typeof(ParameterDesp))]
        [XmlArray("OutputPins")]
        public List<ParameterDesp> OutputPins;
        [XmlArrayItem("InOutPins", typeof(ParameterDesp))]
        [XmlArray("InOutPins")]
        public List<ParameterDesp> InOutPins;

        public MotherBoard_Interface()
        {
            InputPins = new List<ParameterDesp>();
            OutputPins = new List<ParameterDesp>();
            InOutPins = new List<ParameterDesp>();
        }
    }

    /// <summary>
    /// One robot's AI: its team name, its pins, extra C code, the nodes and functions of games 0
    /// to 8 and the OnTimer function. A new one has empty lists and objects.
    /// </summary>
    [Serializable]
    public class SM_AI
    {
        public string TeamName;
        public MotherBoard_Interface MB_Interface;
        public string AdvFunction;
        public List<SM_Node> Nodes0, Nodes1, Nodes2, Nodes3, Nodes4, Nodes5, Nodes6, Nodes7, Nodes8;
        public FunctionDesp Game0, Game1, Game2, Game3, Game4, Game5, Game6, Game7, Game8;
        public FunctionDesp OnTimerFunc;

        public SM_AI()
        {
            TeamName = "";
            MB_Interface = new MotherBoard_Interface();
            AdvFunction = "";
            Nodes0 = new List<SM_Node>(); Nodes1 = new List<SM_Node>(); Nodes2 = new List<SM_Node>();
            Nodes3 = new List<SM_Node>(); Nodes4 = new List<SM_Node>(); Nodes5 = new List<SM_Node>();
            Nodes6 = new List<SM_Node>(); Nodes7 = new List<SM_Node>(); Nodes8 = new List<SM_Node>();
            Game0 = new FunctionDesp(); Game1 = new FunctionDesp(); Game2 = new FunctionDesp();
            Game3 = new FunctionDesp(); Game4 = new FunctionDesp(); Game5 = new FunctionDesp();
            Game6 = new FunctionDesp(); Game7 = new FunctionDesp(); Game8 = new FunctionDesp();
            OnTimerFunc = new FunctionDesp();
        }
    }


}
