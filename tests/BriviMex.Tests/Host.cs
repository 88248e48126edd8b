using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriviMex.Tests
{
    /// <summary>Loads the plug-in once, as the example does, and solves components the way it does.</summary>
    public static class Host
    {
        static readonly object Gate = new object();
        static GH_AssemblyInfo info;

        /// <summary>Tests use the plug-in's types directly: load it before any of them is needed.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void LoadFirst() => _ = PlugIn;

        public static GH_AssemblyInfo PlugIn
        {
            get
            {
                lock (Gate)
                {
                    if (info == null)
                    {
                        var folder = Path.GetDirectoryName(new System.Uri(typeof(Host).Assembly.CodeBase).LocalPath);
                        info = Example.Program.LoadPlugIn(folder);
                    }
                    return info;
                }
            }
        }

        public static GH_Document Document => Instances.DocumentEditor.Canvas.Document;

        /// <summary>A fresh Rhino document and Grasshopper document.</summary>
        public static RhinoDoc NewDocuments()
        {
            _ = PlugIn;
            Instances.DocumentEditor.Canvas.Document = Instances.DocumentServer.AddNewDocument();
            return RhinoDoc.Create(null);
        }

        /// <summary>Adds the component to the canvas's document, connects a panel per given value, solves.</summary>
        public static GH_Component Solve(string className, params string[] values)
        {
            _ = PlugIn;
            var c = Example.Program.CreateComponent(PlugIn, className);
            Document.AddObject(c, false);
            Example.Program.SetInputs(c, values);
            Document.NewSolution(false);
            return c;
        }

        public static GH_Component Resolve(GH_Component c)
        {
            c.ExpireSolution(false);
            Document.NewSolution(false);
            return c;
        }

        /// <summary>All items of an output, flattened, as text.</summary>
        public static List<string> Out(GH_Component c, int output) =>
            c.Params.Output[output].VolatileData.AllData(false).Select(g => g?.ToString()).ToList();

        public static List<T> OutValues<T>(GH_Component c, int output) =>
            c.Params.Output[output].VolatileData.AllData(false).Select(g => (T)GH_Format.Unwrap(g)).ToList();
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
