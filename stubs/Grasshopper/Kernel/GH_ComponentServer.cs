// Stand-in for Grasshopper: loading plug-ins. GH_ComponentServer loads a .gha, reads its GH_AssemblyInfo
// (Location set to the file's path), runs its GH_AssemblyPriority.PriorityLoad and makes its components.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual Bitmap AssemblyIcon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
        public virtual string AssemblyVersion => Assembly?.GetName().Version.ToString();
        public virtual string Version => AssemblyVersion;
        public string Location { get; internal set; }
        public Assembly Assembly { get; internal set; }
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public class GH_ComponentServer
    {
        private readonly Dictionary<Guid, Type> m_proxies = new Dictionary<Guid, Type>();

        static GH_ComponentServer()
        {
            // Assemblies loaded from a .gha resolve by name for whoever references them.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var name = new AssemblyName(e.Name).Name;
                return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            };
        }

        public List<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();
        public Dictionary<string, Bitmap> CategoryIcons { get; } = new Dictionary<string, Bitmap>();
        public IEnumerable<Type> ObjectTypes => m_proxies.Values;

        public void AddCategoryIcon(string category, Bitmap icon) => CategoryIcons[category] = icon;

        public GH_AssemblyInfo FindAssembly(Guid id) => Libraries.FirstOrDefault(l => l.Id == id);

        /// <summary>The files plug-ins were loaded from: the loaded .gha files (assemblies); the stand-in
        /// has no user-object folders, so userObjects adds none.</summary>
        public static List<GH_ExternalFile> ExternalFiles(bool assemblies, bool userObjects) =>
            assemblies ? Instances.ComponentServer.Libraries.Select(l => new GH_ExternalFile(l.Location)).ToList() : new List<GH_ExternalFile>();

        /// <summary>Loads a plug-in file: its assembly info, its priority load and its component types.</summary>
        public GH_AssemblyInfo LoadGHA(string path)
        {
            path = Path.GetFullPath(path);
            var assembly = Assembly.LoadFrom(path);
            var types = assembly.GetTypes();
            var infoType = types.FirstOrDefault(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t) && !t.IsAbstract);
            var info = infoType == null ? new GH_DefaultAssemblyInfo() : (GH_AssemblyInfo)Activator.CreateInstance(infoType);
            info.Location = path;
            info.Assembly = assembly;
            Libraries.Add(info);

            foreach (var t in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var priority = (GH_AssemblyPriority)Activator.CreateInstance(t);
                if (priority.PriorityLoad() == GH_LoadingInstruction.Abort) return info;
            }

            foreach (var t in types.Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic && t.GetConstructor(Type.EmptyTypes) != null))
            {
                try
                {
                    var obj = (IGH_DocumentObject)Activator.CreateInstance(t);
                    m_proxies[obj.ComponentGuid] = t;
                }
                catch (Exception) { }
            }
            return info;
        }

        public IGH_DocumentObject EmitObject(Guid componentGuid) =>
            m_proxies.TryGetValue(componentGuid, out var t) ? (IGH_DocumentObject)Activator.CreateInstance(t) : null;

        private class GH_DefaultAssemblyInfo : GH_AssemblyInfo { }
    }
}
