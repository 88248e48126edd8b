namespace Lanlalor
{
    /// <summary>
    /// 库内用到的文字
    /// </summary>
    public static class ResourceStrings
    {
        /// <summary>LanlalorBlock 创建图块时写入的描述</summary>
        public static string CreateBlockDescription => "Block created by Lanlalor";
    }
}
