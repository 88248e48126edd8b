namespace Lanlalor.Geometry
{
    /// <summary>
    /// Plane 翻转方式 (LanlalorPlane.Flip): X/Y 反转单轴, XY 交换 X 与 Y, Z 为 default 分支
    /// </summary>
    public enum PlaneFlipType
    {
        X,
        Y,
        XY,
        Z
    }
}
