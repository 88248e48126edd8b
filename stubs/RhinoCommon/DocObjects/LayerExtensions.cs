// Stand-in for RhinoCommon: Layer.IsValidName, which Rhino3dm lacks. A name is valid when
// Rhino3dm's component-name rule accepts it; a full path ("Parent::Child") is valid when each of
// its parts is.
using System;
using System.Linq;

namespace Rhino.DocObjects
{
    public static class LayerExtensions
    {
        extension(Layer)
        {
            public static bool IsValidName(string name) =>
                !string.IsNullOrEmpty(name) && name.Split(new[] { "::" }, StringSplitOptions.None).All(ModelComponent.IsValidComponentName);
        }
    }
}
