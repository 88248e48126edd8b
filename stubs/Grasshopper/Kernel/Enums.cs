// Stand-in for Grasshopper: the kernel's enumerations.
namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, obscure = 256 }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }
    public enum GH_ParameterSide { Input, Output }
    public enum GH_LoadingInstruction { Proceed, Abort }
    public enum GH_DataMapping { None, Flatten, Graft }
    public enum GH_ParamKind { unknown, floating, input, output }
    public enum GH_SolutionPhase { Blank, Collecting, Collected, Computing, Computed, Failed }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_ParamWireDisplay { @default, faint, hidden }
    public enum GH_IconDisplayMode { application, icon, name }
}
