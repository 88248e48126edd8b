namespace ViewportRotation {
  using System.Runtime.CompilerServices;
  using Rhino.Geometry; // brings the stand-in's Mesh.GetNakedEdges extension member into scope

    /// <summary>
    /// Turns a fixed list of document objects so that each one's plane normal points along the
    /// horizontal view direction of the previewing viewport.
    /// </summary>
    internal class RotatedObjectPreview
    {
      private System.Collections.Generic.List<System.Guid> objectIds;

      private Rhino.Geometry.Vector3d normal;

      private double tolerance;

      private object document;


      public RotatedObjectPreview(System.Collections.Generic.List<System.Guid> b)
      {
        // Tolerance and document are taken from whichever document is active when the object is
        // built. A later document switch does not change them.
        this.tolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        document = Rhino.RhinoDoc.ActiveDoc;
        this.objectIds = b;
    }


      public void DrawRotatedObjects(Grasshopper.Kernel.IGH_PreviewArgs b)
      {
        Rhino.Geometry.Vector3d cameraDirection;

        // The camera direction is read once per call. Every object in the list is aimed along the
        // same viewport direction.
        cameraDirection = GetCameraDirection(GetViewport(b));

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

            // True asks for an accurate box. An invalid box, as from empty geometry, skips the
            // object before any rotation is built.
            Rhino.Geometry.BoundingBox boundingBox = GetBoundingBox4(geometry, true);

            if (!boundingBox.IsValid)
            {
              continue;
            }

            // Parameter 0.5, 0.5, 0 is the middle of the box's lowest face in world Z. Objects
            // turn about a point on their base, so the base height is kept.
            Rhino.Geometry.Point3d center = boundingBox.PointAt(0.5, 0.5, 0);

            // Dropping Z keeps the rotation horizontal, so the normal is aimed along the view
            // direction as seen from above, not tilted toward the camera.
            cameraDirection.Z = 0;

            // When the camera looks nearly straight down or up, almost nothing is left after
            // dropping Z. No horizontal direction can be made from that, so every object is
            // skipped.
            if (cameraDirection.IsTiny(0.000001))
            {
              continue;
            }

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

            // This rotates the object's own normal onto the flattened view direction about its
            // base centre. A normal pointing straight opposite the view is a 180 degree case with
            // no single rotation axis.
            Rhino.Geometry.Transform rotation = CreateRotation(normal, cameraDirection, center);

            // True replaces the original. The document object is changed for good, not only drawn
            // turned, and keeps its id.
            TransformObject(GetObjectTable(document), id, rotation, true);

            PushModelTransform2(GetDisplayPipeline(b), rotation);

            PopModelTransform2(GetDisplayPipeline(b));
          }
        }
        finally
        {
          enumerator.Dispose();
        }

        // All views are redrawn once after the loop, so the changed objects show up without one
        // redraw for each object.
        RedrawViews(GetViewTable(document));

      }


      private Rhino.Geometry.Vector3d GetHatchNormal(Rhino.Geometry.Hatch hatch)
      {

        // A hatch always lies in its plane, so the plane's Z axis is its normal with no planarity
        // test.
        Rhino.Geometry.Plane plane = GetHatchPlane(hatch);

        Rhino.Geometry.Vector3d zAxis = plane.ZAxis;

        return zAxis;
    }


      private Rhino.Geometry.Vector3d GetBrepNormal(Rhino.Geometry.Brep b)
      {
        // Only the first face decides the normal. A brep with a planar first face counts as planar
        // even if its other faces are not.
        Rhino.Geometry.BrepFace face = (Rhino.Geometry.BrepFace)GetFaceAt(GetBrepFaces(b), 0);

        Rhino.Geometry.Plane plane = GetWorldXYPlane();

        bool isPlanar = IsSurfacePlanar(face);

        if (isPlanar)
        {
          ((Rhino.Geometry.Surface)face).TryGetPlane(out plane);

          return plane.ZAxis;
        }

        // A non-planar first face gives zero, which tells the caller to skip the object.
        return GetZeroVector();
    }


      private Rhino.Geometry.Vector3d GetCurveNormal(Rhino.Geometry.Curve b)
      {
        Rhino.Geometry.Plane plane = GetUnsetPlane();

        bool isPlanar = IsCurvePlanar(b);

        if (isPlanar)
        {
          // This runs only after the planarity test passes, so the plane found here is the curve's
          // own plane and not the unset start value.
          b.TryGetPlane(out plane);

          return plane.ZAxis;
        }

        return GetZeroVector();
    }


      private Rhino.Geometry.Vector3d GetMeshNormal(Rhino.Geometry.Mesh b)
      {

        // A mesh is given the plane of its first open boundary loop. A closed mesh has no naked
        // edges and returns zero.
        Rhino.Geometry.Polyline[] nakedEdges = (Rhino.Geometry.Polyline[])GetMeshNakedEdges(b);

        if (nakedEdges != null && nakedEdges.Length != 0)
        {
          // The polyline becomes a curve so the same planarity test as for curves can be used. A
          // non-planar boundary gives zero.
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


      private Rhino.Geometry.Vector3d GetInstanceNormal(Rhino.DocObjects.InstanceObject instanceObject)
      {
        Rhino.Geometry.Vector3d result;

        Rhino.DocObjects.RhinoObject[] pieces;

        Rhino.Geometry.Transform[] transforms;

        Rhino.DocObjects.ObjectAttributes[] attributes;

        // Exploding gives the block's parts with their instance transforms. Only the first part
        // decides the normal.
        instanceObject.Explode(true, out pieces, out attributes, out transforms);

        Rhino.Geometry.GeometryBase geometry = (Rhino.Geometry.GeometryBase)GetGeometry(pieces[0]);

        // The first part is moved into world space before its normal is taken. Without this the
        // normal would be in block definition space and the rotation would be wrong for a rotated
        // instance.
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

        return result;

    }

      ///Grasshopper


      internal static object GetViewport(object b) => ((Grasshopper.Kernel.IGH_PreviewArgs)b).Viewport;


      internal static Rhino.Geometry.Point3d GetCameraLocation(object b) => ((Rhino.Display.RhinoViewport)b).CameraLocation;


      internal static Rhino.Geometry.Vector3d GetCameraDirection(object b) => ((Rhino.Display.RhinoViewport)b).CameraDirection;

      ///RhinoCommon


      internal static object GetObjectTable(object b) => ((Rhino.RhinoDoc)b).Objects;


      internal static object GetGeometry(object b) => ((Rhino.DocObjects.RhinoObject)b).Geometry;


      internal static Rhino.Geometry.BoundingBox GetBoundingBox4(object b, bool c) => ((Rhino.Geometry.GeometryBase)b).GetBoundingBox(c);


      internal static Rhino.DocObjects.ObjectType GetObjectType(object b) => ((Rhino.Geometry.GeometryBase)b).ObjectType;


      internal static Rhino.Geometry.Vector3d GetZeroVector() => Rhino.Geometry.Vector3d.Zero;

      /// <summary>
      /// This is exact equality, so only an exact zero counts as no normal. A tiny non-zero vector
      /// still goes on to the rotation.
      /// </summary>

      internal static bool AreVectorsEqual(Rhino.Geometry.Vector3d b, Rhino.Geometry.Vector3d c) => b == c;


      internal static Rhino.Geometry.Transform CreateRotation(Rhino.Geometry.Vector3d b, Rhino.Geometry.Vector3d c, Rhino.Geometry.Point3d e) => Rhino.Geometry.Transform.Rotation(b,c,e);


      internal static System.Guid TransformObject(object b, System.Guid c, Rhino.Geometry.Transform e, bool f) => ((Rhino.DocObjects.Tables.ObjectTable)b).Transform(c, e, f);


      internal static object GetDisplayPipeline(object b) => ((Grasshopper.Kernel.IGH_PreviewArgs)b).Display;


      internal static void PushModelTransform2(object b, Rhino.Geometry.Transform c) => ((Rhino.Display.DisplayPipeline)b).PushModelTransform(c);


      internal static void PopModelTransform2(object b) => ((Rhino.Display.DisplayPipeline)b).PopModelTransform();


      internal static object GetViewTable(object b) => ((Rhino.RhinoDoc)b).Views;


      internal static void RedrawViews(object b) => ((Rhino.DocObjects.Tables.ViewTable)b).Redraw();

    #region More Utilities


      internal static Rhino.Geometry.Plane GetHatchPlane(object b) => ((Rhino.Geometry.Hatch)b).Plane;


      internal static object GetBrepFaces(object b) => ((Rhino.Geometry.Brep)b).Faces;


      internal static object GetFaceAt(object b, int c) => ((Rhino.Geometry.Collections.BrepFaceList)b)[c];


      internal static Rhino.Geometry.Plane GetWorldXYPlane() => Rhino.Geometry.Plane.WorldXY;


      internal static bool IsSurfacePlanar(object b) => ((Rhino.Geometry.Surface)b).IsPlanar();


      internal static Rhino.Geometry.Plane GetUnsetPlane() => Rhino.Geometry.Plane.Unset;


      internal static bool IsCurvePlanar(object b) => ((Rhino.Geometry.Curve)b).IsPlanar();


      internal static object GetMeshNakedEdges(object b) => ((Rhino.Geometry.Mesh)b).GetNakedEdges();


      internal static object ConvertToNurbsCurve(object b) => ((Rhino.Geometry.Polyline)b).ToNurbsCurve();


      internal static Rhino.Geometry.Plane GetAnnotationPlane(object b) => ((Rhino.Geometry.AnnotationBase)b).Plane;


      internal static bool TransformGeometry(object b, Rhino.Geometry.Transform c) => ((Rhino.Geometry.GeometryBase)b).Transform(c);

      #endregion
  }
}
