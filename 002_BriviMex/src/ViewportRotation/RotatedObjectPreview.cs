/*
 * Turns the listed document objects so that each one's facing normal lines up with the viewport
 * camera's horizontal view direction. The constructor captures the active document and the id
 * list. DrawRotatedObjects reads the camera direction from Grasshopper preview arguments, then
 * looks up each id and takes a normal from the object's plane by geometry kind. It builds a
 * rotation from that normal to the flattened view about the base center of the object's bounding
 * box, writes it into the document, and redraws all views once at the end. The small static
 * helpers cast untyped arguments to the RhinoCommon or Grasshopper type they wrap.
 */
namespace ViewportRotation {
  using Rhino.Geometry;

    internal class RotatedObjectPreview
    {
      /// <summary>
      /// The caller's list is stored as is, not copied, so later changes the caller makes to it
      /// show up on the next draw.
      /// </summary>
      private System.Collections.Generic.List<System.Guid> objectIds;

      /// <summary>
      /// Reused across loop iterations; every branch of the type switch assigns it before it is
      /// read, so no value carries over from one object to the next.
      /// </summary>
      private Rhino.Geometry.Vector3d normal;

      private double tolerance;

      private object document;


      /// <summary>
      /// Reads RhinoDoc.ActiveDoc, so a document must be open when the instance is built; later
      /// draws keep using that same document.
      /// </summary>
      public RotatedObjectPreview(System.Collections.Generic.List<System.Guid> objectIds)
      {
        this.tolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        document = Rhino.RhinoDoc.ActiveDoc;
        this.objectIds = objectIds;
    }


      public void DrawRotatedObjects(Grasshopper.Kernel.IGH_PreviewArgs args)
      {
        Rhino.Geometry.Vector3d cameraDirection;

        // Read once per call and shared by every object in the list.
        cameraDirection = GetCameraDirection(GetViewport(args));

        Rhino.DocObjects.Tables.ObjectTable objectTable = (Rhino.DocObjects.Tables.ObjectTable)GetObjectTable(document);

        System.Collections.Generic.List<System.Guid>.Enumerator enumerator = this.objectIds.GetEnumerator();

        try
        {
          while (enumerator.MoveNext())
          {
            System.Guid id = enumerator.Current;

            Rhino.DocObjects.RhinoObject rhinoObject = objectTable.FindId(id);

            // An object deleted since the solution that made this list is no longer found, and is
            // skipped. A turned object keeps its id, so it is found again in the next frame.
            if (rhinoObject == null)
            {
              continue;
            }

            Rhino.Geometry.GeometryBase geometry = (Rhino.Geometry.GeometryBase)GetGeometry(rhinoObject);

            // True asks for a tight box; an invalid box gives no pivot, so that object is skipped.
            Rhino.Geometry.BoundingBox boundingBox = GetBoundingBox(geometry, true);

            if (!boundingBox.IsValid)
            {
              continue;
            }

            // Normalized box parameters: 0.5, 0.5 is the middle in X and Y, and 0 is the lowest Z,
            // so the pivot is the base center. A box from (0,0,0) to (4,2,6) gives (2,1,0).
            Rhino.Geometry.Point3d center = boundingBox.PointAt(0.5, 0.5, 0);

            // Keeps only the horizontal part of the view, so (1,2,-3) becomes (1,2,0). Repeating
            // this for each object leaves the same value.
            cameraDirection.Z = 0;

            // A camera looking straight down or up flattens to about (0,0,0), which gives no
            // direction to turn toward, so every object is skipped for that view.
            if (cameraDirection.IsTiny(0.000001))
            {
              continue;
            }

            // The kind comes from the geometry, but the instance branch uses the document object
            // itself, since exploding needs it.
            Rhino.DocObjects.ObjectType objectType = GetObjectType(geometry);

            if (objectType == Rhino.DocObjects.ObjectType.Mesh)
            {
              Rhino.Geometry.Mesh mesh = geometry as Rhino.Geometry.Mesh;

              normal = GetMeshNormal(mesh);
            }

            else if (objectType == Rhino.DocObjects.ObjectType.Brep)
            {

              Rhino.Geometry.Brep brep = geometry as Rhino.Geometry.Brep;

              normal = GetBrepNormal(brep);
            }

            else if (objectType == Rhino.DocObjects.ObjectType.Curve)
            {

              Rhino.Geometry.Curve curve = geometry as Rhino.Geometry.Curve;

              normal = GetCurveNormal(curve);
            }

            else if (objectType == Rhino.DocObjects.ObjectType.InstanceReference)
            {
              Rhino.DocObjects.InstanceObject instanceObject = rhinoObject as Rhino.DocObjects.InstanceObject;

              normal = GetInstanceNormal(instanceObject);
            }

            else if (objectType == Rhino.DocObjects.ObjectType.Hatch)
            {

              Rhino.Geometry.Hatch hatch = geometry as Rhino.Geometry.Hatch;

              normal = GetHatchNormal(hatch);
            }

            else if (objectType == Rhino.DocObjects.ObjectType.Annotation)
            {

              Rhino.Geometry.AnnotationBase annotation = geometry as Rhino.Geometry.AnnotationBase;

              normal = GetTextNormal(annotation);
            }

            else
            {
              normal = GetZeroVector();
            }

            // A zero vector means the object gave no usable plane, such as a non-planar surface,
            // open curve or closed mesh, or is of a kind not handled above. Rotating from a zero
            // vector has no defined result, so the object stays as it is.
            if (AreVectorsEqual(normal, GetZeroVector()))
            {
              continue;
            }

            // Swings the normal onto the flattened view about the pivot. A normal of (0,0,1) with
            // a view of (0,1,0) gives a quarter turn about an axis parallel to X through the
            // pivot.
            Rhino.Geometry.Transform rotation = CreateRotation(normal, cameraDirection, center);

            // True replaces the original. The document object is changed for good, not only drawn
            // turned, and keeps its id.
            TransformObject(GetObjectTable(document), id, rotation, true);

            // Push and pop are paired at once, so the pipeline's transform stack is left as it was
            // before this object.
            PushModelTransform(GetDisplayPipeline(args), rotation);

            PopModelTransform(GetDisplayPipeline(args));
          }
        }
        finally
        {
          enumerator.Dispose();
        }

        // A single redraw after all objects are changed, rather than one per object.
        RedrawViews(GetViewTable(document));

      }


      /// <summary>
      /// Takes the Z axis of the hatch's own plane, with no planarity test.
      /// </summary>
      private Rhino.Geometry.Vector3d GetHatchNormal(Rhino.Geometry.Hatch hatch)
      {

        Rhino.Geometry.Plane plane = GetHatchPlane(hatch);

        return plane.ZAxis;
    }


      private Rhino.Geometry.Vector3d GetBrepNormal(Rhino.Geometry.Brep brep)
      {
        // Only the first face is examined, so a multi-face brep is judged by that face alone, even
        // if other faces point elsewhere.
        Rhino.Geometry.BrepFace face = (Rhino.Geometry.BrepFace)GetFaceAt(GetBrepFaces(brep), 0);

        // This World XY start value is overwritten by TryGetPlane on the planar path and is never
        // returned otherwise.
        Rhino.Geometry.Plane plane = GetWorldXYPlane();

        bool isPlanar = IsSurfacePlanar(face);

        if (isPlanar)
        {
          ((Rhino.Geometry.Surface)face).TryGetPlane(out plane);

          return plane.ZAxis;
        }

        return GetZeroVector();
    }


      private Rhino.Geometry.Vector3d GetCurveNormal(Rhino.Geometry.Curve curve)
      {
        Rhino.Geometry.Plane plane = GetUnsetPlane();

        // IsPlanar is called without a tolerance argument, so its default applies.
        bool isPlanar = IsCurvePlanar(curve);

        if (isPlanar)
        {
          curve.TryGetPlane(out plane);

          return plane.ZAxis;
        }

        return GetZeroVector();
    }


      private Rhino.Geometry.Vector3d GetMeshNormal(Rhino.Geometry.Mesh mesh)
      {

        // Boundary loops of the mesh; a null result and an empty array both fall to the zero
        // branch.
        Rhino.Geometry.Polyline[] nakedEdges = (Rhino.Geometry.Polyline[])GetMeshNakedEdges(mesh);

        if (nakedEdges != null && nakedEdges.Length != 0)
        {
          // Only the first loop is used: it becomes a NURBS curve, and the curve's plane gives the
          // normal.
          return GetCurveNormal((Rhino.Geometry.Curve)ConvertToNurbsCurve(nakedEdges[0]));
        }

        else { return GetZeroVector(); }

      }


      private Rhino.Geometry.Vector3d GetTextNormal(Rhino.Geometry.AnnotationBase annotation)
      {

        // The annotation's own plane Z axis is its facing direction: a text's, a dimension's or a
        // leader's.
        Rhino.Geometry.Plane plane = GetAnnotationPlane(annotation);

        return plane.ZAxis;
      }


      /// <summary>
      /// Judges a block instance by its first exploded piece alone, placed where the instance shows
      /// it. The piece is then sent through the same kind switch as the main loop, without an
      /// instance case.
      /// </summary>
      private Rhino.Geometry.Vector3d GetInstanceNormal(Rhino.DocObjects.InstanceObject instanceObject)
      {
        Rhino.Geometry.Vector3d result;

        Rhino.DocObjects.RhinoObject[] pieces;

        Rhino.Geometry.Transform[] transforms;

        Rhino.DocObjects.ObjectAttributes[] attributes;

        // True also explodes nested blocks, so the pieces are leaf geometry rather than further
        // instances.
        instanceObject.Explode(true, out pieces, out attributes, out transforms);

        Rhino.Geometry.GeometryBase geometry = (Rhino.Geometry.GeometryBase)GetGeometry(pieces[0]);

        // Moves the piece from definition coordinates to the instance's placement, so the normal
        // reflects the instance's own rotation. The bool result is ignored.
        TransformGeometry(geometry, transforms[0]);

        result = GetZeroVector();

        Rhino.DocObjects.ObjectType objectType = GetObjectType(geometry);

        if (objectType == Rhino.DocObjects.ObjectType.Mesh)
        {

          Rhino.Geometry.Mesh mesh = geometry as Rhino.Geometry.Mesh;

          result = GetMeshNormal(mesh);
        }

        else if (objectType == Rhino.DocObjects.ObjectType.Hatch)
        {
          Rhino.Geometry.Hatch hatch = geometry as Rhino.Geometry.Hatch;

          result = GetHatchNormal(hatch);
        }

        else if (objectType == Rhino.DocObjects.ObjectType.Brep)
        {
          Rhino.Geometry.Brep brep = geometry as Rhino.Geometry.Brep;

          result = GetBrepNormal(brep);
        }

        else if (objectType == Rhino.DocObjects.ObjectType.Curve)
        {
          Rhino.Geometry.Curve curve = geometry as Rhino.Geometry.Curve;

          result = GetCurveNormal(curve);
        }

        else if (objectType == Rhino.DocObjects.ObjectType.Annotation)
        {
          Rhino.Geometry.AnnotationBase annotation = geometry as Rhino.Geometry.AnnotationBase;

          result = GetTextNormal(annotation);
        }

        // Stays zero for piece kinds not listed, which the caller treats as having no usable
        // plane.
        return result;

    }

      ///Grasshopper


      internal static object GetViewport(object args) => ((Grasshopper.Kernel.IGH_PreviewArgs)args).Viewport;


      internal static Rhino.Geometry.Point3d GetCameraLocation(object viewport) => ((Rhino.Display.RhinoViewport)viewport).CameraLocation;


      internal static Rhino.Geometry.Vector3d GetCameraDirection(object viewport) => ((Rhino.Display.RhinoViewport)viewport).CameraDirection;

      ///RhinoCommon


      internal static object GetObjectTable(object doc) => ((Rhino.RhinoDoc)doc).Objects;


      internal static object GetGeometry(object rhinoObject) => ((Rhino.DocObjects.RhinoObject)rhinoObject).Geometry;


      internal static Rhino.Geometry.BoundingBox GetBoundingBox(object geometry, bool accurate) => ((Rhino.Geometry.GeometryBase)geometry).GetBoundingBox(accurate);


      internal static Rhino.DocObjects.ObjectType GetObjectType(object geometry) => ((Rhino.Geometry.GeometryBase)geometry).ObjectType;


      internal static Rhino.Geometry.Vector3d GetZeroVector() => Rhino.Geometry.Vector3d.Zero;


      /// <summary>
      /// Exact componentwise equality: only a normal of exactly (0,0,0) counts as zero, so a tiny
      /// nonzero normal still gets a rotation.
      /// </summary>
      internal static bool AreVectorsEqual(Rhino.Geometry.Vector3d first, Rhino.Geometry.Vector3d second) => first == second;


      internal static Rhino.Geometry.Transform CreateRotation(Rhino.Geometry.Vector3d startDirection, Rhino.Geometry.Vector3d endDirection, Rhino.Geometry.Point3d rotationCenter) => Rhino.Geometry.Transform.Rotation(startDirection,endDirection,rotationCenter);


      /// <summary>
      /// Returns the id of the transformed object; the caller ignores it.
      /// </summary>
      internal static System.Guid TransformObject(object objectTable, System.Guid objectId, Rhino.Geometry.Transform xform, bool deleteOriginal) => ((Rhino.DocObjects.Tables.ObjectTable)objectTable).Transform(objectId, xform, deleteOriginal);


      internal static object GetDisplayPipeline(object args) => ((Grasshopper.Kernel.IGH_PreviewArgs)args).Display;


      internal static void PushModelTransform(object pipeline, Rhino.Geometry.Transform xform) => ((Rhino.Display.DisplayPipeline)pipeline).PushModelTransform(xform);


      internal static void PopModelTransform(object pipeline) => ((Rhino.Display.DisplayPipeline)pipeline).PopModelTransform();


      internal static object GetViewTable(object doc) => ((Rhino.RhinoDoc)doc).Views;


      internal static void RedrawViews(object viewTable) => ((Rhino.DocObjects.Tables.ViewTable)viewTable).Redraw();

    #region More Utilities


      internal static Rhino.Geometry.Plane GetHatchPlane(object hatch) => ((Rhino.Geometry.Hatch)hatch).Plane;


      internal static object GetBrepFaces(object brep) => ((Rhino.Geometry.Brep)brep).Faces;


      internal static object GetFaceAt(object faces, int index) => ((Rhino.Geometry.Collections.BrepFaceList)faces)[index];


      internal static Rhino.Geometry.Plane GetWorldXYPlane() => Rhino.Geometry.Plane.WorldXY;


      /// <summary>
      /// Called with a BrepFace, which derives from Surface, so the cast holds.
      /// </summary>
      internal static bool IsSurfacePlanar(object surface) => ((Rhino.Geometry.Surface)surface).IsPlanar();


      internal static Rhino.Geometry.Plane GetUnsetPlane() => Rhino.Geometry.Plane.Unset;


      internal static bool IsCurvePlanar(object curve) => ((Rhino.Geometry.Curve)curve).IsPlanar();


      internal static object GetMeshNakedEdges(object mesh) => ((Rhino.Geometry.Mesh)mesh).GetNakedEdges();


      internal static object ConvertToNurbsCurve(object polyline) => ((Rhino.Geometry.Polyline)polyline).ToNurbsCurve();


      internal static Rhino.Geometry.Plane GetAnnotationPlane(object annotation) => ((Rhino.Geometry.AnnotationBase)annotation).Plane;


      /// <summary>
      /// Changes the geometry in place and reports whether the transform succeeded.
      /// </summary>
      internal static bool TransformGeometry(object geometry, Rhino.Geometry.Transform xform) => ((Rhino.Geometry.GeometryBase)geometry).Transform(xform);

      #endregion
  }
}
