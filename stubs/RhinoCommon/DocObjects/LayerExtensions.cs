// Stand-in for RhinoCommon: Layer.IsValidName, which Rhino3dm lacks. A name is valid when it is not
// empty, has no leading or trailing blanks, no control characters, no "::" (the path separator) and
// does not start with '(', '[' or '{'.
using System.Linq;

namespace Rhino.DocObjects
{
    public static class LayerExtensions
    {
        extension(Layer)
        {
            public static bool IsValidName(string name) =>
                !string.IsNullOrEmpty(name) && name.Trim() == name && !name.Any(char.IsControl)
                && !name.Contains("::") && "([{".IndexOf(name[0]) < 0;
        }
    }
}
