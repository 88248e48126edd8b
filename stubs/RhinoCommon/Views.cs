// Stand-in for Rhino's ViewTable, RhinoView and RhinoViewport. A document has the four standard
// views Top, Front, Right and Perspective (active), each with a camera kept in a Rhino3dm
// ViewportInfo on a fixed 1000 x 750 pixel viewport, so the camera and frustum values are real.
// RhinoView.Redraw (and ViewTable.Redraw, for the active view) does not render: it raises
// DisplayPipeline.CalculateBoundingBox and then DisplayPipeline.PostDrawObjects on the view's
// DisplayPipeline, which records what the handlers draw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public sealed class ViewTable : IEnumerable<RhinoView>
    {
        readonly RhinoDoc _doc;
        readonly List<RhinoView> _views = new List<RhinoView>();
        RhinoView _active;

        internal ViewTable(RhinoDoc doc)
        {
            _doc = doc;
            var target = Point3d.Origin;
            _views.Add(new RhinoView(doc, RhinoViewport.Parallel("Top", target, -Vector3d.ZAxis, Vector3d.YAxis, Plane.WorldXY)));
            _views.Add(new RhinoView(doc, RhinoViewport.Parallel("Front", target, Vector3d.YAxis, Vector3d.ZAxis, new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis))));
            _views.Add(new RhinoView(doc, RhinoViewport.Parallel("Right", target, -Vector3d.XAxis, Vector3d.ZAxis, new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis))));
            _views.Add(new RhinoView(doc, RhinoViewport.Perspective("Perspective", target, new Point3d(60, -100, 50), Plane.WorldXY)));
            _active = _views[3];
        }

        public RhinoDoc Document => _doc;

        /// <summary>The view that Redraw draws; the host makes a view active by setting it.</summary>
        public RhinoView ActiveView
        {
            get => _active;
            set { if (value != null && _views.Contains(value)) _active = value; }
        }

        /// <summary>The view whose main viewport has this name, or null.</summary>
        public RhinoView Find(string mainViewportName, bool compareCaseSensitive) =>
            _views.FirstOrDefault(v => string.Equals(v.MainViewport.Name, mainViewportName,
                compareCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));

        /// <summary>The view whose main viewport has this id, or null.</summary>
        public RhinoView Find(Guid mainViewportId) => _views.FirstOrDefault(v => v.MainViewport.Id == mainViewportId);

        /// <summary>
        /// This stub has no page views, so includePageViews is ignored and the result is either all
        /// four standard views or an empty array; in Rhino, passing true also adds the layout
        /// (page) views.
        /// </summary>
        public RhinoView[] GetViewList(bool includeStandardViews, bool includePageViews) =>
            includeStandardViews ? _views.ToArray() : new RhinoView[0];
        public RhinoView[] GetStandardRhinoViews() => _views.ToArray();

        /// <summary>Redraws the active view (see RhinoView.Redraw).</summary>
        public void Redraw() => _active?.Redraw();

        public IEnumerator<RhinoView> GetEnumerator() => _views.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Display
{
    public class RhinoView
    {
        bool _drawing;

        internal RhinoView(RhinoDoc doc, RhinoViewport viewport)
        {
            Document = doc;
            MainViewport = viewport;
            viewport.ParentView = this;
            DisplayPipeline = new DisplayPipeline(viewport);
        }

        public RhinoDoc Document { get; }
        public RhinoViewport MainViewport { get; }
        /// <summary>
        /// In this stub the active viewport is always the main one; in Rhino, a layout view's
        /// active viewport can be one of its details instead.
        /// </summary>
        public RhinoViewport ActiveViewport => MainViewport;
        public Guid ActiveViewportID => MainViewport.Id;
        /// <summary>The pipeline that records the draw calls of this view's last redraw.</summary>
        public DisplayPipeline DisplayPipeline { get; }
        public Size Size => MainViewport.Size;
        public Rectangle ClientRectangle => new Rectangle(System.Drawing.Point.Empty, Size);
        /// <summary>How many frames this view has drawn.</summary>
        public int RedrawCount { get; private set; }

        /// <summary>
        /// Draws one frame: clears the pipeline's record, raises CalculateBoundingBox (the visible
        /// objects' box plus what handlers include sets the camera's near and far planes), then
        /// PostDrawObjects. A redraw asked for while a frame is drawn is not started again.
        /// </summary>
        public void Redraw()
        {
            if (_drawing) return;
            _drawing = true;
            try
            {
                var vp = MainViewport;
                DisplayPipeline.BeginFrame();
                var box = BoundingBox.Empty;
                foreach (var o in Document.Objects)
                    if (!o.IsHidden && Document.Layers[o.R.Attributes.LayerIndex]?.IsVisible != false)
                        box.Union(o.R.Geometry.GetBoundingBox(false));
                var bbox = new CalculateBoundingBoxEventArgs(DisplayPipeline, vp, Document, box);
                DisplayPipeline.RaiseCalculateBoundingBox(bbox);
                if (bbox.BoundingBox.IsValid) vp.Info.SetFrustumNearFar(bbox.BoundingBox);
                DisplayPipeline.RaisePostDrawObjects(new DrawEventArgs(DisplayPipeline, vp, Document));
                RedrawCount++;
            }
            finally { _drawing = false; }
        }

        public override string ToString() => MainViewport.Name;
    }

    public class RhinoViewport
    {
        public const int Width = 1000, Height = 750;
        internal readonly Rhino.DocObjects.ViewportInfo Info = new Rhino.DocObjects.ViewportInfo();
        Plane _cplane;

        RhinoViewport(string name, Plane cplane)
        {
            Name = name;
            _cplane = cplane;
            Info.ScreenPort = new Rectangle(0, 0, Width, Height);
        }

        internal static RhinoViewport Parallel(string name, Point3d target, Vector3d direction, Vector3d up, Plane cplane)
        {
            var vp = new RhinoViewport(name, cplane);
            var vi = vp.Info;
            vi.ChangeToParallelProjection(true);
            vi.SetCameraLocation(target - 100 * direction);
            vi.SetCameraDirection(direction);
            vi.SetCameraUp(up);
            double halfHeight = 30, halfWidth = halfHeight * Width / Height;
            vi.SetFrustum(-halfWidth, halfWidth, -halfHeight, halfHeight, 0.1, 1000);
            vi.TargetPoint = target;
            return vp;
        }

        internal static RhinoViewport Perspective(string name, Point3d target, Point3d camera, Plane cplane)
        {
            var vp = new RhinoViewport(name, cplane);
            var vi = vp.Info;
            double distance = camera.DistanceTo(target);
            vi.ChangeToPerspectiveProjection(distance, true, 50);
            vi.SetCameraLocation(camera);
            vi.SetCameraDirection(target - camera);
            vi.SetCameraUp(Vector3d.ZAxis);
            vi.FrustumAspect = (double)Width / Height;
            vi.Camera35mmLensLength = 50;
            vi.SetFrustumNearFar(0.1, 10 * distance);
            vi.TargetPoint = target;
            return vp;
        }

        public string Name { get; set; }
        public Guid Id => Info.Id;
        public RhinoView ParentView { get; internal set; }
        public Size Size => new Size(Width, Height);
        public Rectangle Bounds => new Rectangle(0, 0, Width, Height);

        public bool IsParallelProjection => Info.IsParallelProjection;
        public bool IsPerspectiveProjection => Info.IsPerspectiveProjection;
        public Point3d CameraLocation => Info.CameraLocation;
        public Vector3d CameraDirection => Info.CameraDirection;
        public Vector3d CameraUp => Info.CameraUp;
        public Point3d CameraTarget => Info.TargetPoint;
        public Vector3d CameraX => Info.CameraX;
        public Vector3d CameraY => Info.CameraY;
        public Vector3d CameraZ => Info.CameraZ;
        public double Camera35mmLensLength => Info.Camera35mmLensLength;

        public void SetCameraLocation(Point3d cameraLocation, bool updateTargetLocation)
        {
            var target = Info.TargetPoint;
            Info.SetCameraLocation(cameraLocation);
            if (updateTargetLocation) Info.TargetPoint = cameraLocation + Info.CameraDirection * target.DistanceTo(cameraLocation);
            else if (target.IsValid && target != cameraLocation) Info.SetCameraDirection(target - cameraLocation);
        }
        public void SetCameraDirection(Vector3d cameraDirection, bool updateTargetLocation)
        {
            double distance = Info.TargetPoint.DistanceTo(Info.CameraLocation);
            Info.SetCameraDirection(cameraDirection);
            if (updateTargetLocation)
            {
                var dir = cameraDirection;
                dir.Unitize();
                Info.TargetPoint = Info.CameraLocation + dir * distance;
            }
        }
        public void SetCameraTarget(Point3d targetLocation, bool updateCameraLocation)
        {
            if (updateCameraLocation)
            {
                var offset = Info.CameraLocation - Info.TargetPoint;
                Info.SetCameraLocation(targetLocation + offset);
            }
            else Info.SetCameraDirection(targetLocation - Info.CameraLocation);
            Info.TargetPoint = targetLocation;
        }
        public void SetCameraLocations(Point3d targetLocation, Point3d cameraLocation)
        {
            Info.SetCameraLocation(cameraLocation);
            Info.SetCameraDirection(targetLocation - cameraLocation);
            Info.TargetPoint = targetLocation;
        }

        /// <summary>Plane at the camera with the camera's X, Y and Z axes.</summary>
        public bool GetCameraFrame(out Plane frame)
        {
            frame = Plane.Unset;
            if (!Info.GetCameraFrame(out var location, out var x, out var y, out var z)) return false;
            frame = new Plane(location, x, y);
            return true;
        }

        public bool GetFrustum(out double left, out double right, out double bottom, out double top, out double nearDistance, out double farDistance) =>
            Info.GetFrustum(out left, out right, out bottom, out top, out nearDistance, out farDistance);

        public bool GetFrustumNearPlane(out Plane plane)
        {
            plane = Info.FrustumNearPlane;
            return Info.IsValidFrustum;
        }
        public bool GetFrustumFarPlane(out Plane plane)
        {
            plane = Info.FrustumFarPlane;
            return Info.IsValidFrustum;
        }
        public bool GetFrustumCenter(out Point3d center)
        {
            center = Info.FrustumCenter;
            return Info.IsValidFrustum;
        }
        public Point3d[] GetNearRect() => Info.GetNearPlaneCorners();
        public Point3d[] GetFarRect() => Info.GetFarPlaneCorners();

        /// <summary>Pixels per world unit at the point.</summary>
        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            pixelsPerUnit = Info.GetWorldToScreenScale(pointInFrustum);
            return pixelsPerUnit > 0;
        }

        public Transform GetTransform(Rhino.DocObjects.CoordinateSystem sourceSystem, Rhino.DocObjects.CoordinateSystem destinationSystem) =>
            Info.GetXform(sourceSystem, destinationSystem);

        public Point2d WorldToClient(Point3d worldPoint)
        {
            var p = worldPoint;
            p.Transform(GetTransform(Rhino.DocObjects.CoordinateSystem.World, Rhino.DocObjects.CoordinateSystem.Screen));
            return new Point2d(p.X, p.Y);
        }

        public Plane ConstructionPlane() => _cplane;
        public void SetConstructionPlane(Plane plane) => _cplane = plane;

        public bool ZoomBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return false;
            Info.GetCameraAngles(out _, out double halfVertical, out double halfHorizontal);
            return Info.Extents(Math.Min(halfVertical, halfHorizontal), box);
        }

        internal void CopyCamera(Rhino.DocObjects.ViewportInfo from) => Copy(from, Info);
        internal void CopyCameraTo(Rhino.DocObjects.ViewportInfo to) => Copy(Info, to);

        static void Copy(Rhino.DocObjects.ViewportInfo from, Rhino.DocObjects.ViewportInfo to)
        {
            if (from == null || !from.IsValidCamera) return;
            var port = to.ScreenPort.Width > 0 ? to.ScreenPort : from.ScreenPort;
            if (from.IsParallelProjection) to.ChangeToParallelProjection(true);
            else to.ChangeToPerspectiveProjection(from.TargetDistance(true), true, from.Camera35mmLensLength);
            to.SetCameraLocation(from.CameraLocation);
            to.SetCameraDirection(from.CameraDirection);
            to.SetCameraUp(from.CameraUp);
            if (from.GetFrustum(out var l, out var r, out var b, out var t, out var n, out var f))
                to.SetFrustum(l, r, b, t, n, f);
            if (from.TargetPoint.IsValid) to.TargetPoint = from.TargetPoint;
            to.ScreenPort = port;
            if (port.Height > 0) to.FrustumAspect = (double)port.Width / port.Height;
        }

        public override string ToString() => Name;
    }
}
