namespace Lanlalor
{
    /// <summary>
    /// 错误信息
    /// </summary>
    public static class GoatMessageString
    {
        /// <summary>LanlalorPoint: 求最近点的几何类型不支持</summary>
        public static string ErrorWrongClosestGeository => "Closest point: unsupported geometry type (curve, brep, mesh, surface or extrusion expected).";
    }
}
