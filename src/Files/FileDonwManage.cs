/*
 * Keeps one record per downloaded file in DownList.xml under appPath, so that a download can
 * resume from its saved byte count. A single call registers a file and also reads or updates its
 * count. Which of these it does depends on whether a record exists and whether downSize is zero.
 * The static lock makes the whole check-and-write one step for every caller in the process.
 */
using System.IO;

namespace RaldaBex.Common.Files
{
    /// <summary>
    /// 下载记录：appPath 下的 DownList.xml 中每个下载文件一条记录，保存已下载的字节数以便续传
    /// </summary>
    public class FileDonwManage
    {
        private static readonly object lockHelper = new object();

        /// <summary>
        /// 新文件添加记录并返回 0；已有记录时，downSize 为 0 返回保存的字节数，否则保存 downSize
        /// </summary>
        public static long AddUpDownItem(string appPath, string url, string filename, string title, long downSize, long fileSize)
        {
            lock (lockHelper)
            {
                XmlReadWrite xrw = new XmlReadWrite();
                if (!File.Exists(appPath + "DownList.xml"))
                {
                    xrw.CreateXmlFile("DownList", appPath, "DownList.xml");
                }
                if (!xrw.findNode("Down", filename, appPath, "DownList.xml"))
                {
                    string[] tags = { "Url|" + url, "Title|" + title, "DownSize|" + downSize, "FileSize|" + fileSize };
                    xrw.AddNodeXmlFile("Down", filename, tags, "DownList", appPath, "DownList.xml");
                    return downSize;
                }
                // Zero asks for the saved count. With 1048576 stored, a call with 0 returns
                // 1048576, while a call with 2097152 stores 2097152 and returns it.
                if (downSize == 0)
                {
                    return long.Parse(xrw.ReadXmlFile("Down", filename, "DownSize", appPath, "DownList.xml"));
                }
                xrw.ModXmlFile("Down", filename, "DownSize", downSize.ToString(), appPath, "DownList.xml");
                return downSize;
            }
        }
    }
}
