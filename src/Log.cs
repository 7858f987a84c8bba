namespace RevitExporter
{
    /// <summary>
    /// 导出日志
    /// </summary>
    public class Log
    {
    }
}
