namespace Lanlalor.Geometry
{
    /// <summary>
    /// 曲面类型: LanlalorSurface 用 Planar/Single/Double, 电池 SurfaceType 用 Planar/Ruled/DoubleCurved
    /// </summary>
    public enum SurfaceType
    {
        Planar,
        Single,
        Double,
        Ruled,
        DoubleCurved
    }
}
