// Stand-in for Grasshopper: data trees. GH_Path addresses a branch; GH_Structure<T> and DataTree<T> keep
// their branches sorted by path, as Grasshopper's trees do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private int[] m_indices;

        public GH_Path() { m_indices = new int[0]; }
        public GH_Path(params int[] indices) { m_indices = (int[])(indices ?? new int[0]).Clone(); }
        public GH_Path(GH_Path other) { m_indices = (int[])other.m_indices.Clone(); }
        public GH_Path(GH_Path other, int index) { m_indices = other.m_indices.Concat(new[] { index }).ToArray(); }

        public int[] Indices { get => (int[])m_indices.Clone(); set => m_indices = (int[])value.Clone(); }
        public int Length => m_indices.Length;
        /// <summary>
        /// This stub always returns true. In Grasshopper, a path that holds any negative index is
        /// not valid.
        /// </summary>
        public bool Valid => true;
        public int this[int index] { get => m_indices[index]; set => m_indices[index] = value; }

        public GH_Path AppendElement(int element) => new GH_Path(this, element);
        public GH_Path PrependElement(int element) => new GH_Path(new[] { element }.Concat(m_indices).ToArray());
        public GH_Path CullElement() => new GH_Path(m_indices.Take(Math.Max(0, m_indices.Length - 1)).ToArray());
        public GH_Path Increment(int index) => Increment(index, 1);
        public GH_Path Increment(int index, int offset)
        {
            var copy = new GH_Path(this);
            copy.m_indices[index] += offset;
            return copy;
        }
        public GH_Path Duplicate() => new GH_Path(this);

        public int CompareTo(GH_Path other)
        {
            int n = Math.Min(m_indices.Length, other.m_indices.Length);
            for (int i = 0; i < n; i++)
            {
                int c = m_indices[i].CompareTo(other.m_indices[i]);
                if (c != 0) return c;
            }
            return m_indices.Length.CompareTo(other.m_indices.Length);
        }
        public bool Equals(GH_Path other) => !(other is null) && CompareTo(other) == 0;
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => m_indices.Aggregate(17, (h, i) => h * 31 + i);
        public static bool operator ==(GH_Path a, GH_Path b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);
        public override string ToString() => "{" + string.Join(";", m_indices) + "}";

        /// <summary>Parses "{0;1}" or "0;1".</summary>
        public static bool TryParse(string text, out GH_Path path)
        {
            path = null;
            if (text == null) return false;
            var parts = text.Trim().Trim('{', '}').Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var idx = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), out idx[i])) return false;
            path = new GH_Path(idx);
            return true;
        }
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    public enum GH_GraftMode { GraftAll, GraftNonEmpty }

    /// <summary>A tree of goo items, branches sorted by path.</summary>
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly SortedList<GH_Path, List<T>> m_data = new SortedList<GH_Path, List<T>>();

        public GH_Structure() { }
        public GH_Structure(GH_Structure<T> other, bool shallowCopy)
        {
            foreach (var kv in other.m_data)
                m_data[new GH_Path(kv.Key)] = kv.Value.Select(x => shallowCopy || x == null ? x : (T)x.Duplicate()).ToList();
        }

        public IList<GH_Path> Paths => m_data.Keys.ToList();
        public IList<List<T>> Branches => m_data.Values.ToList();
        public int PathCount => m_data.Count;
        public int DataCount => m_data.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public List<T> this[GH_Path path] => get_Branch(path) as List<T>;

        public List<T> EnsurePath(GH_Path path)
        {
            if (!m_data.TryGetValue(path, out var list)) m_data[new GH_Path(path)] = list = new List<T>();
            return list;
        }
        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public bool PathExists(GH_Path path) => m_data.ContainsKey(path);
        public IList get_Branch(GH_Path path) => m_data.TryGetValue(path, out var list) ? list : null;
        public List<T> get_Branch(int index) => m_data.Values[index];
        public GH_Path get_Path(int index) => m_data.Keys[index];
        public T get_DataItem(GH_Path path, int index) => m_data[path][index];

        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data) => AppendRange(data, new GH_Path(0));
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data.ToList());
        public void Insert(T data, GH_Path path, int index)
        {
            var list = EnsurePath(path);
            while (list.Count < index) list.Add(default(T));
            list.Insert(index, data);
        }
        public void RemovePath(GH_Path path) => m_data.Remove(path);
        public void Clear() => m_data.Clear();
        public void MergeStructure(GH_Structure<T> other)
        {
            foreach (var kv in other.m_data) EnsurePath(kv.Key).AddRange(kv.Value);
        }
        public void Flatten() => Flatten(new GH_Path(0));
        public void Flatten(GH_Path path)
        {
            var all = m_data.Values.SelectMany(b => b).ToList();
            m_data.Clear();
            if (all.Count > 0 || path != null) m_data[path ?? new GH_Path(0)] = all;
        }
        public void Graft(GH_GraftMode mode)
        {
            var old = m_data.ToList();
            m_data.Clear();
            foreach (var kv in old)
                for (int i = 0; i < kv.Value.Count; i++)
                    EnsurePath(kv.Key.AppendElement(i)).Add(kv.Value[i]);
        }
        public void Graft(bool ignoreEmpty) => Graft(GH_GraftMode.GraftAll);
        /// <summary>Removes the leading indices that all paths share.</summary>
        public void Simplify(GH_SimplificationMode mode)
        {
            // The mode argument is never read, so every call collapses only the leading indices
            // that all paths share. In Grasshopper, CollapseAllOverlaps also removes shared
            // indices further along the path.
            if (m_data.Count < 2) return;
            var paths = m_data.Keys.ToList();
            int common = 0;
            int min = paths.Min(p => p.Length);
            while (common < min - 1 && paths.All(p => p[common] == paths[0][common])) common++;
            if (common == 0) return;
            var old = m_data.ToList();
            m_data.Clear();
            foreach (var kv in old) m_data[new GH_Path(kv.Key.Indices.Skip(common).ToArray())] = kv.Value;
        }
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => m_data.Values.SelectMany(b => b).Where(x => !skipNulls || x != null).Cast<IGH_Goo>();
        public List<T> FlattenData() => m_data.Values.SelectMany(b => b).ToList();
        public IEnumerable<T> NonNulls => m_data.Values.SelectMany(b => b).Where(x => x != null);
        public GH_Structure<T> Duplicate() => new GH_Structure<T>(this, false);
        public GH_Structure<T> ShallowDuplicate() => new GH_Structure<T>(this, true);

        public IEnumerator<T> GetEnumerator() => FlattenData().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Each branch as a chunk with its path and one chunk per item (the stand-in's own format).</summary>
        public bool Write(GH_IWriter writer)
        {
            writer.SetInt32("PathCount", PathCount);
            for (int i = 0; i < PathCount; i++)
            {
                var branch = writer.CreateChunk("Path", i);
                branch.SetString("Path", m_data.Keys[i].ToString());
                branch.SetInt32("Count", m_data.Values[i].Count);
                for (int j = 0; j < m_data.Values[i].Count; j++)
                {
                    var item = branch.CreateChunk("Item", j);
                    if (m_data.Values[i][j] is GH_ISerializable s) s.Write(item);
                    else item.SetBoolean("Null", true);
                }
            }
            return true;
        }

        public bool Read(GH_IReader reader)
        {
            Clear();
            for (int i = 0; i < reader.GetInt32("PathCount"); i++)
            {
                var branch = reader.FindChunk("Path", i);
                GH_Path.TryParse(branch.GetString("Path"), out var path);
                var list = EnsurePath(path);
                for (int j = 0; j < branch.GetInt32("Count"); j++)
                {
                    var item = branch.FindChunk("Item", j);
                    if (item.ItemExists("Null")) { list.Add(default(T)); continue; }
                    var goo = Activator.CreateInstance<T>();
                    ((GH_ISerializable)goo).Read(item);
                    list.Add(goo);
                }
            }
            return true;
        }

        public override string ToString() => $"Tree ({PathCount} branches, {DataCount} items)";
    }

    public enum GH_SimplificationMode { None, CollapseLeadingOverlaps, CollapseAllOverlaps }
}

namespace Grasshopper
{
    using Grasshopper.Kernel.Data;

    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        int BranchCount { get; }
        IList get_Branch(GH_Path path);
    }

    /// <summary>A tree of plain values, branches sorted by path.</summary>
    public class DataTree<T> : IGH_DataTree
    {
        private readonly SortedList<GH_Path, List<T>> m_data = new SortedList<GH_Path, List<T>>();

        public DataTree() { }
        public DataTree(IEnumerable<T> data, GH_Path path) { AddRange(data, path); }
        public DataTree(DataTree<T> other) { foreach (var kv in other.m_data) m_data[new GH_Path(kv.Key)] = new List<T>(kv.Value); }

        public IList<GH_Path> Paths => m_data.Keys.ToList();
        public List<List<T>> Branches => m_data.Values.ToList();
        public int BranchCount => m_data.Count;
        public int DataCount => m_data.Values.Sum(b => b.Count);
        public List<T> AllData() => m_data.Values.SelectMany(b => b).ToList();
        public T this[GH_Path path, int index] { get => m_data[path][index]; set => m_data[path][index] = value; }

        public List<T> EnsurePath(GH_Path path)
        {
            if (!m_data.TryGetValue(path, out var list)) m_data[new GH_Path(path)] = list = new List<T>();
            return list;
        }
        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public bool PathExists(GH_Path path) => m_data.ContainsKey(path);
        public bool PathExists(params int[] path) => m_data.ContainsKey(new GH_Path(path));
        public List<T> Branch(GH_Path path) => m_data.TryGetValue(path, out var list) ? list : null;
        public List<T> Branch(params int[] path) => Branch(new GH_Path(path));
        public List<T> Branch(int index) => m_data.Values[index];
        IList IGH_DataTree.get_Branch(GH_Path path) => Branch(path);
        public GH_Path Path(int index) => m_data.Keys[index];

        public void Add(T data) => Add(data, new GH_Path(0));
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data) => AddRange(data, new GH_Path(0));
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data.ToList());
        public void Insert(T data, GH_Path path, int index) => EnsurePath(path).Insert(index, data);
        public bool RemovePath(GH_Path path) => m_data.Remove(path);
        public void Clear() => m_data.Clear();
        public void ClearData() { foreach (var b in m_data.Values) b.Clear(); }
        public void MergeTree(DataTree<T> other) { foreach (var kv in other.m_data) EnsurePath(kv.Key).AddRange(kv.Value); }
        public void Flatten() => Flatten(new GH_Path(0));
        public void Flatten(GH_Path path)
        {
            var all = AllData();
            m_data.Clear();
            m_data[path ?? new GH_Path(0)] = all;
        }
        public void Graft(bool ignoreEmptyBranches)
        {
            var old = m_data.ToList();
            m_data.Clear();
            foreach (var kv in old)
                for (int i = 0; i < kv.Value.Count; i++) EnsurePath(kv.Key.AppendElement(i)).Add(kv.Value[i]);
        }
        public override string ToString() => $"Tree ({BranchCount} branches, {DataCount} items)";
    }
}
