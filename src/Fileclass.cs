/*
 * Holds a file path fixed at construction so callers can append script text to that one file
 * through repeated WriteFile calls.
 */
using System;
using System.IO;
namespace sqlserver0529
{
    /// <summary>
    /// 脚本文件类
    /// </summary>
    public class Fileclass
    {
        private string filename;

        public Fileclass(string filename0)
        {
            filename = filename0;
        }
        /// <summary>
        /// 把文本追加到文件末尾，文件不存在时新建
        /// </summary>
        public void WriteFile(string text)
        {
            File.AppendAllText(filename, text);
        }
    }
}
