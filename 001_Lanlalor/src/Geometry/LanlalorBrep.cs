/*
 * Extension methods for Rhino Breps and geometry lists. They reorder a brep's faces, by adjacency
 * or along a curve, and rejoin them; test whether two pieces coincide within a tolerance; remove
 * or group duplicates; and split a brep's first face with curves. The duplicate helpers build on
 * each other: BrepMatchBrep checks that the vertices of the smaller piece lie on the larger, and
 * IsDuplicate converts inputs to Breps and adds a size test. The tolerance-based DeleteDup and
 * DupGroup call IsDuplicate pair by pair, while the overloads without a tolerance compare with
 * GeometryBase.GeometryEquals. Several methods read the active document's absolute tolerance, and
 * a tolerance argument of zero falls back to it.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel.Data;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace Lanlalor.Geometry
{
	public static class LanlalorBrep
	{

		/// <summary>
		/// Returns the brep's faces rejoined in breadth-first order from face 0, so faces that
		/// touch come out near one another; a null brep gives null. Order numbers are handed out
		/// consecutively as faces are first reached, which lets them serve as list positions later.
		/// </summary>
		public static Brep[] SortBrepFaces(this Brep brep)
		{
			if (brep == null)
			{
				return null;
			}
			// Slightly above twice the model tolerance, e.g. 0.01 gives 0.021.
			double joinTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 2.1;
			BrepFaceList faces = brep.Faces;
			// Each face becomes its own single-face Brep, and the list follows face indices.
			List<Brep> faceBreps = brep.Faces.Select((BrepFace srf) => srf.DuplicateFace(false)).ToList<Brep>();
			// Maps face index to order number; -1 marks a face not yet reached, and face 0 starts
			// with order 0.
			Dictionary<int, int> faceOrder = new Dictionary<int, int>();
			faceOrder.Add(0, 0);
			for (int i = 1; i < faces.Count; i++)
			{
				faceOrder.Add(i, -1);
			}
			List<int> current = new List<int>();
			current.Add(0);
			int order = 0;
			// Breadth-first walk over face adjacency; each pass takes one ring of neighbours, and
			// faces.Count passes are enough to reach every face. When a ring runs out while faces
			// are still at -1 (a brep of separate pieces), the first of them seeds the next piece.
			for (int j = 0; j < faces.Count; j++)
			{
				if (current.Count == 0 && faceOrder.ContainsValue(-1))
				{
					int seed = faceOrder.First((KeyValuePair<int, int> pair) => pair.Value == -1).Key;
					faceOrder[seed] = ++order;
					current.Add(seed);
				}
				List<int> next = new List<int>();
				foreach (int index in current)
				{
					int[] adjacentFaces = faces[index].AdjacentFaces();
					for (int k = 0; k < adjacentFaces.Count<int>(); k++)
					{
						// The neighbour scan stops once no face is left at -1; this check walks
						// the whole dictionary for every neighbour.
						if (faceOrder.Values.Where((int values) => values == -1).ToList<int>().Count == 0)
						{
							break;
						}
						if (faceOrder[adjacentFaces[k]] == -1)
						{
							// The neighbour gets the next number before the counter moves on, so
							// numbers stay consecutive. If face 0 touches faces 3 and 1 in that
							// order, face 3 gets 1 and face 1 gets 2.
							faceOrder[adjacentFaces[k]] = order + 1;
							next.Add(adjacentFaces[k]);
							order++;
						}
					}
				}
				current = next;
			}
			// Inverts face-to-order into order-to-face; every face has its own order number by now.
			Dictionary<int, int> orderToFace = new Dictionary<int, int>();
			foreach (int key in faceOrder.Keys)
			{
				orderToFace[faceOrder[key]] = key;
			}
			List<Brep> sortedFaces = new List<Brep>();
			// Keys 0..Count-1 are read as order numbers here.
			foreach (int key in faceOrder.Keys)
			{
				sortedFaces.Add(faceBreps[orderToFace[key]]);
			}
			// JoinBreps can return several breps when the faces do not all join.
			return Brep.JoinBreps(sortedFaces, joinTolerance);
		}


		/// <summary>
		/// Orders the faces by their sample points along the curve and joins them; a null brep or
		/// curve gives null.
		/// </summary>
		public static Brep[] SortBrepFaces(this Brep brep, Curve curve)
		{
			if (brep == null)
			{
				return null;
			}
			if (curve == null)
			{
				return null;
			}
			double joinTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 2.1;
			List<Brep> faceBreps = brep.Faces.Select((BrepFace srf) => srf.DuplicateFace(false)).ToList<Brep>();
			// Samples each face at the midpoint of its domain; the points are read from the faces,
			// so they line up with the face list.
			List<Point3d> samplePoints = brep.Faces.Select((BrepFace srf) => srf.PointAt(srf.Domain(0).Mid, srf.Domain(1).Mid)).ToList<Point3d>();
			List<int> indexs = new List<int>();
			// Each entry of indexs is used as a face index, in the order SortAlongCurve returns
			// them.
			LanlalorPoint.SortAlongCurve(samplePoints, curve, out indexs);
			List<Brep> sortedFaces = new List<Brep>();
			foreach (int index in indexs)
			{
				sortedFaces.Add(faceBreps[index]);
			}
			return Brep.JoinBreps(sortedFaces, joinTolerance);
		}


		/// <summary>
		/// True when every vertex of the smaller piece lies within tolerance of the larger one.
		/// Size is volume when both are solid, world-XY bounding-box volume when only one is, and
		/// area otherwise. Ties go to brep1 as target, except in the mixed case, where brep2
		/// becomes the target.
		/// </summary>
		public static bool BrepMatchBrep(this Brep brep1, Brep brep2, double tolerance)
		{
			if (brep1 == null)
			{
				return false;
			}
			if (brep2 == null)
			{
				return false;
			}
			if (tolerance == 0.0)
			{
				tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
			}
			// A duplicate within tolerance needs no vertex test.
			if (brep1.IsDuplicate(brep2, tolerance))
			{
				return true;
			}
			Brep target = null;
			List<Point3d> vertices = new List<Point3d>();
			if (brep1.IsSolid && brep2.IsSolid)
			{
				if (brep1.GetVolume() >= brep2.GetVolume())
				{
					target = brep1;
					vertices = brep2.Vertices.Select((BrepVertex x) => x.Location).ToList<Point3d>();
				}
				else
				{
					target = brep2;
					vertices = brep1.Vertices.Select((BrepVertex x) => x.Location).ToList<Point3d>();
				}
			}
			else if (brep1.IsSolid || brep2.IsSolid)
			{
				Plane plane = Plane.WorldXY;
				Box box = LanlalorBoundingBox.ToBox(brep1.GetBoundingBox(plane), plane);
				Box box2 = LanlalorBoundingBox.ToBox(brep2.GetBoundingBox(plane), plane);
				if (box.Volume > box2.Volume)
				{
					target = brep1;
					vertices = brep2.Vertices.Select((BrepVertex x) => x.Location).ToList<Point3d>();
				}
				else
				{
					target = brep2;
					vertices = brep1.Vertices.Select((BrepVertex x) => x.Location).ToList<Point3d>();
				}
			}
			else if (brep1.GetArea() >= brep2.GetArea())
			{
				target = brep1;
				vertices = brep2.Vertices.Select((BrepVertex x) => x.Location).ToList<Point3d>();
			}
			else
			{
				target = brep2;
				vertices = brep1.Vertices.Select((BrepVertex x) => x.Location).ToList<Point3d>();
			}
			List<bool> toCheck = new List<bool>();
			foreach (Point3d vertex in vertices)
			{
				Point3d closestPoint = target.ClosestPoint(vertex);
				// The test is strict: a vertex exactly one tolerance away fails.
				if (closestPoint.DistanceTo(vertex) < tolerance)
				{
					toCheck.Add(true);
				}
				else
				{
					toCheck.Add(false);
				}
			}
			// Distinct collapses the flags, so only all-true yields a single true. Mixed flags
			// give two values and a brep with no vertices gives none, and both cases return false.
			// For example, distances 0.0004 and 0.002 with tolerance 0.001 give {true, false}.
			List<bool> results = toCheck.Distinct<bool>().ToList<bool>();
			if (results.Count != 1)
			{
				return false;
			}
			return results[0];
		}


		/// <summary>
		/// Determine if they are coincidence
		/// </summary>
		public static bool IsDuplicate(this GeometryBase brep1, GeometryBase brep2, double tolerance, bool subBrep = false)
		{
			if (brep1 == null)
			{
				return false;
			}
			if (brep2 == null)
			{
				return false;
			}
			if (tolerance == 0.0)
			{
				tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
			}
			// Both inputs go through TryToBrep, so input that is no Brep must be handled there.
			Brep brep3 = LanlalorGeometryBase.TryToBrep(brep1);
			Brep brep4 = LanlalorGeometryBase.TryToBrep(brep2);
			// A conversion that does not produce a valid Brep counts as no match.
			if (!brep3.IsValid || !brep4.IsValid)
			{
				return false;
			}
			if (brep3.IsDuplicate(brep4, tolerance))
			{
				return true;
			}
			// Volumes are compared when both are solid and areas otherwise, against the same
			// tolerance value that is used for distances.
			bool sameSize = false;
			if (brep3.IsSolid && brep4.IsSolid)
			{
				if (Math.Abs(brep3.GetVolume() - brep4.GetVolume()) < tolerance)
				{
					sameSize = true;
				}
			}
			else if (Math.Abs(brep3.GetArea() - brep4.GetArea()) < tolerance)
			{
				sameSize = true;
			}
			bool verticesMatch = BrepMatchBrep(brep3, brep4, tolerance);
			// With subBrep, a piece whose vertices lie on the other counts as a duplicate even
			// when its size differs, such as a small face inside a larger one. Otherwise both
			// tests must pass.
			if (subBrep)
			{
				return verticesMatch;
			}
			return verticesMatch & sameSize;
		}
		/// <summary>
		/// Keeps the first geometry of each GeometryEquals set, in input order, comparing each item
		/// with all kept ones. indexs receives the input positions of the kept items; empty input
		/// gives empty lists.
		/// </summary>
		public static List<GeometryBase> DeleteDup(this IEnumerable<GeometryBase> geos, ref List<int> indexs)
		{
			List<GeometryBase> distinct = new List<GeometryBase>();
			List<int> distinctIndexs = new List<int>();
			int index = 0;
			foreach (GeometryBase value in geos)
			{
				if (!distinct.Any((GeometryBase o) => GeometryBase.GeometryEquals(o, value)))
				{
					distinct.Add(value);
					distinctIndexs.Add(index);
				}
				index++;
			}
			indexs = distinctIndexs;
			return distinct;
		}
		/// <summary>
		/// Group i collects every input equal to the i-th distinct item, with input positions in
		/// ascending order. The input is counted and read by ElementAt again and again, so it must
		/// enumerate the same way each time.
		/// </summary>
		public static List<List<GeometryBase>> DupGroup(this IEnumerable<GeometryBase> geos, ref List<List<int>> indexs)
		{
			if (geos == null)
			{
				return null;
			}
			List<int> indexs2 = new List<int>();
			List<GeometryBase> distinct = DeleteDup(geos, ref indexs2);
			int count = distinct.Count;
			List<List<GeometryBase>> groups = new List<List<GeometryBase>>();
			List<List<int>> groupIndexs = new List<List<int>>();
			for (int i = 0; i < count; i++)
			{
				List<int> groupIndex = new List<int>();
				List<GeometryBase> group = new List<GeometryBase>();
				for (int j = 0; j < geos.Count<GeometryBase>(); j++)
				{
					if (GeometryBase.GeometryEquals(distinct[i], geos.ElementAt(j)))
					{
						group.Add(geos.ElementAt(j));
						groupIndex.Add(j);
					}
				}
				groups.Add(group);
				groupIndexs.Add(groupIndex);
			}
			indexs = groupIndexs;
			return groups;
		}
		public static List<List<GeometryBase>> DupGroupTask(this IEnumerable<GeometryBase> geos, ref List<List<int>> indexs)
		{
			if (geos == null)
			{
				return null;
			}
			List<int> distinctIndexs = new List<int>();
			List<GeometryBase> dupGeos = DeleteDup(geos, ref distinctIndexs);
			int distinctCount = dupGeos.Count;
			ConcurrentDictionary<int, ConcurrentBag<GeometryBase>> outDictGeos = new ConcurrentDictionary<int, ConcurrentBag<GeometryBase>>();
			ConcurrentDictionary<int, ConcurrentBag<int>> outDictIndexs = new ConcurrentDictionary<int, ConcurrentBag<int>>();
			// Each representative's members are gathered in their own task under the
			// representative's position as key, so no two tasks write the same key.
			Parallel.For(0, distinctCount, (int index) =>
			{
				ConcurrentBag<GeometryBase> geoBag = new ConcurrentBag<GeometryBase>();
				ConcurrentBag<int> indexBag = new ConcurrentBag<int>();
				for (int i = 0; i < geos.Count<GeometryBase>(); i++)
				{
					if (GeometryBase.GeometryEquals(dupGeos[index], geos.ElementAt(i)))
					{
						geoBag.Add(geos.ElementAt(i));
						indexBag.Add(i);
					}
				}
				if (!outDictGeos.ContainsKey(index))
				{
					outDictGeos.TryAdd(index, geoBag);
					outDictIndexs.TryAdd(index, indexBag);
				}
			});
			Parallel.For(0, distinctCount, (int index) =>
			{
				GeometryBase[] geoArray = outDictGeos[index].ToArray();
				int[] indexArray = outDictIndexs[index].ToArray();
				// Sorting with keys and items moves each geometry together with its index, and
				// both arrays are then reversed the same way, so the pairs stay aligned.
				Array.Sort<int, GeometryBase>(indexArray, geoArray);
				IEnumerable<GeometryBase> sortedGeos = geoArray.Reverse<GeometryBase>();
				IEnumerable<int> sortedIndexs = indexArray.Reverse<int>();
				outDictGeos[index] = new ConcurrentBag<GeometryBase>(sortedGeos);
				outDictIndexs[index] = new ConcurrentBag<int>(sortedIndexs);
			});
			indexs = outDictIndexs.Values.Select((ConcurrentBag<int> o) => o.ToList<int>()).ToList<List<int>>();
			return outDictGeos.Values.Select((ConcurrentBag<GeometryBase> o) => o.ToList<GeometryBase>()).ToList<List<GeometryBase>>();
		}

		/// <summary>
		/// Each record carries the bounding-box volume, the original index and the geometry.
		/// Records are sorted, reversed and scanned in that order, and an item is kept unless
		/// IsDuplicate matches it with an already kept one. indexs gets original positions in scan
		/// order, not in input order.
		/// </summary>
		public static List<GeometryBase> DeleteDup(this List<GeometryBase> geos, double tolerance, ref List<int> indexs, bool subBrep = false)
		{
			List<GeometryBase> distinct = new List<GeometryBase>();
			List<int> distinctIndexs = new List<int>();
			List<MySortData<double, GeometryBase>> sortMemory = new List<MySortData<double, GeometryBase>>();
			for (int i = 0; i < geos.Count; i++)
			{
				// A planar piece has a flat bounding box, so its volume here is zero.
				BoundingBox boundingBox = geos[i].GetBoundingBox(true);
				sortMemory.Add(new MySortData<double, GeometryBase>(boundingBox.Volume, i, geos[i]));
			}
			sortMemory.Sort();
			sortMemory.Reverse();
			List<GeometryBase> sortedGeos = sortMemory.Select((MySortData<double, GeometryBase> geo) => geo.myData).ToList<GeometryBase>();
			List<int> sortedIndexs = sortMemory.Select((MySortData<double, GeometryBase> geo) => geo.myIndex).ToList<int>();
			if (tolerance == 0.0)
			{
				tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
			}
			int position = 0;
			foreach (GeometryBase geo in sortedGeos)
			{
				if (!distinct.Any((GeometryBase x) => IsDuplicate(x, geo, tolerance, subBrep)))
				{
					distinct.Add(geo);
					distinctIndexs.Add(sortedIndexs[position]);
				}
				position++;
			}
			indexs = distinctIndexs;
			return distinct;
		}
		/// <summary>
		/// Builds one branch per DeleteDup representative, holding every input that IsDuplicate
		/// matches with it, plus a matching tree of input positions. Matching within a tolerance is
		/// not transitive, so one input can land in several branches.
		/// </summary>
		public static Grasshopper.DataTree<GeometryBase> DupGroup(this List<GeometryBase> geos, ref Grasshopper.DataTree<int> indexs, double tolerance, bool subBrep = false)
		{
			if (geos == null)
			{
				return null;
			}
			if (tolerance == 0.0)
			{
				tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
			}
			Grasshopper.DataTree<GeometryBase> groups = new Grasshopper.DataTree<GeometryBase>();
			Grasshopper.DataTree<int> groupIndexs = new Grasshopper.DataTree<int>();
			List<int> distinctIndexs = new List<int>();
			List<GeometryBase> distinct = DeleteDup(geos, tolerance, ref distinctIndexs, subBrep);
			for (int groupIndex = 0; groupIndex < distinct.Count; groupIndex++)
			{
				List<int> memberIndexs = new List<int>();
				List<GeometryBase> members = new List<GeometryBase>();
				for (int i = 0; i < geos.Count; i++)
				{
					// An exception from one comparison is dropped, and that geometry stays out of
					// this branch.
					try
					{
						if (IsDuplicate(distinct[groupIndex], geos[i], tolerance, subBrep))
						{
							members.Add(geos[i]);
							memberIndexs.Add(i);
						}
					}
					catch (Exception)
					{
					}
				}
				// Branch paths are {0}, {1} and so on, in representative order.
				groups.AddRange(members, new GH_Path(groupIndex));
				groupIndexs.AddRange(memberIndexs, new GH_Path(groupIndex));
			}
			indexs = groupIndexs;
			return groups;
		}

		/// <summary>
		/// Splits only the first face with the curves and returns the pieces as separate
		/// single-face breps. With no curves, or none that reach the face, it returns the brep
		/// unchanged in a one-item list; a failed split returns null.
		/// </summary>
		public static List<Brep> Split(this Brep brep, List<Curve> curves)
		{
			if (curves == null || 0 == curves.Count)
			{
				List<Brep> evenLineList = new List<Brep>();
				evenLineList.Add(brep);
				return evenLineList;
			}
			// For example, a model tolerance of 0.01 gives 0.001 for splitting, 0.01 for pulling
			// and 0.1 for intersecting.
			double splitTolerance = 0.1 * RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
			List<Curve> pulledCurves = new List<Curve>();
			Plane bestIfit = Plane.WorldXY;
			bool isPlanar = brep.Faces[0].TryGetPlane(out bestIfit);
			foreach (Curve curve in curves)
			{
				Curve curve2 = curve;
				if (isPlanar)
				{
					// On a planar face, the curve is first flattened onto the face's plane before
					// pulling.
					curve2 = Curve.ProjectToPlane(curve, bestIfit);
				}
				Curve[] pulled = curve2.PullToBrepFace(brep.Faces[0], splitTolerance * 10.0);
				if (pulled == null || pulled.Length == 0)
				{
					Point3d[] points = null;
					// When pulling gives nothing, the curve is intersected with the whole brep at
					// the looser tolerance. Only the overlap curves are kept, and the intersection
					// points are dropped.
					Intersection.CurveBrep(curve2, brep, 100.0 * splitTolerance, out pulled, out points);
				}
				pulledCurves.AddRange(pulled);
			}
			if (pulledCurves.Count == 0)
			{
				List<Brep> evenLineList2 = new List<Brep>();
				evenLineList2.Add(brep);
				return evenLineList2;
			}
			Brep splitBrep = brep.Faces[0].Split(pulledCurves, splitTolerance);
			if (splitBrep == null)
			{
				return null;
			}
			List<Brep> faces = new List<Brep>();
			int count = splitBrep.Faces.Count;
			for (int i = 0; i < count; i++)
			{
				// Each face of the split result is duplicated into its own brep.
				faces.Add(splitBrep.Faces[i].DuplicateFace(false));
			}
			return faces;
		}

	}
}
