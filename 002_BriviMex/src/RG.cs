using System.Collections.Generic;

namespace BriviMex
{
    /// <summary>
    /// The plug-in's own texts for GetLayerName, by key: Btn00 the component, Btn00_00 the refresh
    /// toggle, Btn00_01 the file input, Btn00_03 the layer output, Ctrl00_00 the file-mode menu item.
    /// </summary>
    public static class RG
    {
        public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "Btn00_Description", "Lists the full paths of the layers of the Rhino document, or of a .3dm file" },
            { "Btn00_00Name", "Refresh" },
            { "Btn00_00NickName", "R" },
            { "Btn00_00Description", "True keeps the list up to date with the document" },
            { "Btn00_01Name", "FilePath" },
            { "Btn00_01NickName", "F" },
            { "Btn00_01Description", "The .3dm file whose layers are listed" },
            { "Btn00_03Name", "LayerName" },
            { "Btn00_03NickName", "L" },
            { "Btn00_03Description", "Full paths of the layers that are not deleted" },
            { "Ctrl00_00Name", "Read from 3dm file" },
            { "Ctrl00_00Description", "Lists the layers of a .3dm file given at the FilePath input instead of the document's" },
            { "Ctrl00_00RevertBack", "Read layers from the document" },
            { "Ctrl00_00Apply", "Read layers from a 3dm file" },
        };
    }
}
