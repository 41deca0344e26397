using System;

namespace DalvaRix.Common
{
    /// <summary>
    /// 字符串格式化
    /// </summary>
    public class StrFormat
    {
        /// <summary>
        /// 生成唯一主键，可用作文件名
        /// </summary>
        /// <returns>32位十六进制字符串</returns>
        public static string GeneratePK()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
