// Stand-in for Grasshopper: components. Parameters register when the component is constructed; a solution
// collects each input's data, matches the inputs (longest list; item, list and tree access), calls
// SolveInstance once per iteration and fills each output as a tree of GH_Path branches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public interface IGH_BakeAwareObject
    {
        bool IsBakeCapable { get; }
        void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids);
        void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids);
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        private readonly GH_Component m_owner;
        internal GH_ComponentParamServer(GH_Component owner) { m_owner = owner; }

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);
        public bool RegisterInputParam(IGH_Param param, int index) { param.Owner = m_owner; Input.Insert(index, param); return true; }
        public bool RegisterOutputParam(IGH_Param param) => RegisterOutputParam(param, Output.Count);
        public bool RegisterOutputParam(IGH_Param param, int index) { param.Owner = m_owner; Output.Insert(index, param); return true; }
        public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);
        public bool UnregisterInputParameter(IGH_Param param, bool isolate)
        {
            if (isolate) param.RemoveAllSources();
            return Input.Remove(param);
        }
        public bool UnregisterOutputParameter(IGH_Param param) => UnregisterOutputParameter(param, true);
        public bool UnregisterOutputParameter(IGH_Param param, bool isolate)
        {
            if (isolate) foreach (var r in param.Recipients.ToList()) r.RemoveSource(param);
            return Output.Remove(param);
        }
        public void OnParametersChanged() { m_owner.Attributes?.ExpireLayout(); ParameterChanged?.Invoke(this, EventArgs.Empty); }
        public event EventHandler ParameterChanged;
        public int IndexOfInputParam(string name) => Input.FindIndex(p => p.Name == name);
        public int IndexOfOutputParam(string name) => Output.FindIndex(p => p.Name == name);
        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component, IGH_PreviewObject, IGH_BakeAwareObject
    {
        private string m_message;

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
            PostConstructor();
        }

        protected virtual void PostConstructor() { }

        public GH_ComponentParamServer Params { get; }
        public string Message { get => m_message; set { m_message = value; Attributes?.ExpireLayout(); } }
        public bool Hidden { get; set; }
        // As Grasshopper documents it: if a single parameter (input or output) is preview capable, so is the component.
        public virtual bool IsPreviewCapable => Params.Input.Concat(Params.Output).Any(p => typeof(IGH_GeometricGoo).IsAssignableFrom(p.Type));
        public virtual bool IsBakeCapable => IsPreviewCapable;
        public virtual bool UseTasks { get; set; }
        /// <summary>How many times SolveInstance has run in the current solution (1 in the first iteration).</summary>
        public int RunCount { get; private set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }

        public override void CreateAttributes() => Attributes = new GH_ComponentAttributes(this);

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params) p.ClearData();
        }

        public override void ExpireDownStreamObjects()
        {
            foreach (var p in Params.Output) p.ExpireDownStreamObjects();
        }

        #region solution
        public override void ComputeData()
        {
            if (Phase == GH_SolutionPhase.Computed || Phase == GH_SolutionPhase.Failed) return;
            Phase = GH_SolutionPhase.Collecting;
            foreach (var p in Params.Input) p.ComputeData();
            foreach (var p in Params.Output) { p.ClearData(); }
            Phase = GH_SolutionPhase.Computing;
            RunCount = 0;

            var missing = Params.Input.Where(p => !p.Optional && p.VolatileDataCount == 0).ToList();
            if (missing.Count > 0)
            {
                foreach (var p in missing)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                Phase = GH_SolutionPhase.Computed;
                return;
            }

            try
            {
                BeforeSolveInstance();
                var access = new GH_DataAccess(this);
                var iterations = access.Iterations().ToList();
                var tasks = this as IGH_TaskCapableComponent;
                tasks?.ResetResults(true);
                if (tasks != null && UseTasks)
                {
                    tasks.InPreSolve = true;
                    foreach (var it in iterations) { access.Begin(it); RunCount++; SolveInstance(access); }
                    tasks.InPreSolve = false;
                    tasks.ResetResults(false);
                }
                foreach (var it in iterations) { access.Begin(it); RunCount++; SolveInstance(access); }
                AfterSolveInstance();
                foreach (var p in Params.Output) ((IGH_ParamData)p).PostProcess();
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
                Phase = GH_SolutionPhase.Failed;
                return;
            }
            Phase = GH_SolutionPhase.Computed;
        }
        #endregion

        #region preview and bake
        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var p in Params.Output.Where(p => !p.Hidden))
                    foreach (var g in p.VolatileData.AllData(true).OfType<IGH_GeometricGoo>()) box.Union(g.Boundingbox);
                return box;
            }
        }
        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var p in Params.Output.Where(p => !p.Hidden))
                foreach (var g in p.VolatileData.AllData(true).OfType<IGH_GeometricGoo>())
                    GH_PreviewUtil.DrawWires(args.Display, g, args.WireColour);
        }
        /// <summary>
        /// The body is empty in this stub, so outputs get no shaded preview. Grasshopper's
        /// components draw their outputs' meshes here, just as they draw their wires.
        /// </summary>
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);
        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var p in Params.Output)
                foreach (var g in p.VolatileData.AllData(true))
                {
                    var geo = GH_Convert.ToGeometryBase(g);
                    if (geo != null) obj_ids.Add(doc.Objects.Add(geo, att ?? new ObjectAttributes()));
                }
        }
        #endregion

        #region menus
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Preview", (s, e) => { Hidden = !Hidden; }, IsPreviewCapable, !Hidden);
            Menu_AppendItem(menu, "Enabled", (s, e) => { Locked = !Locked; ExpireSolution(true); }, true, !Locked);
            Menu_AppendItem(menu, "Bake", (s, e) =>
            {
                // What the user bakes is the solved result on the canvas: solve first if this has not run yet.
                if (Phase == GH_SolutionPhase.Blank) OnPingDocument()?.NewSolution(false);
                var ids = new List<Guid>();
                BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), ids);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }, IsBakeCapable);
            if (this is IGH_TaskCapableComponent)
                Menu_AppendItem(menu, "Parallel Computing", (s, e) => { UseTasks = !UseTasks; ExpireSolution(true); }, true, UseTasks);
            Menu_AppendSeparator(menu);
            AppendAdditionalMenuItems(menu);
            return true;
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }
        #endregion

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetString("Message", Message ?? "");
            writer.SetBoolean("UseTasks", UseTasks);
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (reader.ItemExists("UseTasks")) UseTasks = reader.GetBoolean("UseTasks");
            return true;
        }

        #region parameter managers
        public abstract class GH_ParamManager
        {
            protected readonly GH_Component m_owner;
            protected GH_ParamManager(GH_Component owner) { m_owner = owner; }
            protected abstract List<IGH_Param> List { get; }
            public int ParamCount => List.Count;
            public IGH_Param this[int index] => List[index];

            public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
            {
                param.Name = name; param.NickName = nickname; param.Description = description; param.Access = access;
                param.Owner = m_owner;
                List.Add(param);
                return List.Count - 1;
            }
            public void AddParameter(IGH_Param param) { param.Owner = m_owner; List.Add(param); }
            public void HideParameter(int index) => List[index].Hidden = true;

            protected int Add<P>(P param, string name, string nickname, string description, GH_ParamAccess access, params object[] defaults) where P : IGH_Param
            {
                int i = AddParameter(param, name, nickname, description, access);
                if (defaults != null && defaults.Length > 0)
                    ((IGH_ParamData)param).SetDefaults(defaults);
                return i;
            }
            protected static object[] Many<T>(IEnumerable<T> values) => values?.Cast<object>().ToArray();

            public int AddNumberParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Number(), n, nn, d, a);
            public int AddNumberParameter(string n, string nn, string d, GH_ParamAccess a, double @default) => Add(new Param_Number(), n, nn, d, a, @default);
            public int AddNumberParameter(string n, string nn, string d, GH_ParamAccess a, IEnumerable<double> @default) => Add(new Param_Number(), n, nn, d, a, Many(@default));
            public int AddIntegerParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Integer(), n, nn, d, a);
            public int AddIntegerParameter(string n, string nn, string d, GH_ParamAccess a, int @default) => Add(new Param_Integer(), n, nn, d, a, @default);
            public int AddIntegerParameter(string n, string nn, string d, GH_ParamAccess a, IEnumerable<int> @default) => Add(new Param_Integer(), n, nn, d, a, Many(@default));
            public int AddBooleanParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Boolean(), n, nn, d, a);
            public int AddBooleanParameter(string n, string nn, string d, GH_ParamAccess a, bool @default) => Add(new Param_Boolean(), n, nn, d, a, @default);
            public int AddTextParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_String(), n, nn, d, a);
            public int AddTextParameter(string n, string nn, string d, GH_ParamAccess a, string @default) => Add(new Param_String(), n, nn, d, a, @default);
            public int AddIntervalParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Interval(), n, nn, d, a);
            public int AddIntervalParameter(string n, string nn, string d, GH_ParamAccess a, Interval @default) => Add(new Param_Interval(), n, nn, d, a, @default);
            public int AddColourParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Colour(), n, nn, d, a);
            public int AddColourParameter(string n, string nn, string d, GH_ParamAccess a, Color @default) => Add(new Param_Colour(), n, nn, d, a, @default);
            public int AddGenericParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_GenericObject(), n, nn, d, a);
            public int AddGeometryParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Geometry(), n, nn, d, a);
            public int AddPointParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Point(), n, nn, d, a);
            public int AddPointParameter(string n, string nn, string d, GH_ParamAccess a, Point3d @default) => Add(new Param_Point(), n, nn, d, a, @default);
            public int AddVectorParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Vector(), n, nn, d, a);
            public int AddVectorParameter(string n, string nn, string d, GH_ParamAccess a, Vector3d @default) => Add(new Param_Vector(), n, nn, d, a, @default);
            public int AddPlaneParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Plane(), n, nn, d, a);
            public int AddPlaneParameter(string n, string nn, string d, GH_ParamAccess a, Plane @default) => Add(new Param_Plane(), n, nn, d, a, @default);
            public int AddLineParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Line(), n, nn, d, a);
            public int AddLineParameter(string n, string nn, string d, GH_ParamAccess a, Line @default) => Add(new Param_Line(), n, nn, d, a, @default);
            public int AddRectangleParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Rectangle(), n, nn, d, a);
            public int AddBoxParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Box(), n, nn, d, a);
            public int AddCurveParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Curve(), n, nn, d, a);
            public int AddSurfaceParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Surface(), n, nn, d, a);
            public int AddBrepParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Brep(), n, nn, d, a);
            public int AddTransformParameter(string n, string nn, string d, GH_ParamAccess a) => Add(new Param_Transform(), n, nn, d, a);
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Input;
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Output;
        }
        #endregion
    }

    internal interface IGH_TaskCapableComponent
    {
        bool InPreSolve { get; set; }
        void ResetResults(bool clearTasks);
    }

    /// <summary>A component that can compute its iterations as tasks: SolveInstance runs once per iteration
    /// to start the tasks (InPreSolve), then once more per iteration to collect their results in order.</summary>
    public abstract class GH_TaskCapableComponent<T> : GH_Component, IGH_TaskCapableComponent
    {
        private int m_next;

        protected GH_TaskCapableComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { UseTasks = true; }

        public List<Task<T>> TaskList { get; } = new List<Task<T>>();
        private CancellationTokenSource m_cancel = new CancellationTokenSource();
        /// <summary>Cancelled when the component's data is cleared (its solution expired).</summary>
        public CancellationToken CancelToken => m_cancel.Token;
        public bool InPreSolve { get; set; }
        void IGH_TaskCapableComponent.ResetResults(bool clearTasks) { m_next = 0; if (clearTasks) TaskList.Clear(); }

        public bool GetSolveResults(IGH_DataAccess DA, out T result)
        {
            result = default(T);
            if (!UseTasks || InPreSolve || m_next >= TaskList.Count) return false;
            result = TaskList[m_next++].Result;
            return true;
        }

        public override void ClearData() { base.ClearData(); TaskList.Clear(); m_next = 0; m_cancel.Cancel(); m_cancel = new CancellationTokenSource(); }
    }
}
