namespace BriviMex
{
    /// <summary>
    /// Value keys and texts shared by the extrusion components (Curve_Extrusion).
    /// </summary>
    internal static class GlobalVariables
    {
        /// <summary>Value key of the "bake as extrusion" option.</summary>
        internal const string bakedBool = "Bake as extrusion";

        /// <summary>Value key of the double-sided option; also the text of its menu item.</summary>
        internal const string roundingAmountBool = "Double-sided extrusion";

        /// <summary>Message shown when the bake falls back to the default Brep output.</summary>
        internal const string noOutputMessage = "Brep";
    }
}
