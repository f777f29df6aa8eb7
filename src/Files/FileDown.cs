/*
 * Downloads one URL to a file on disk with resume support, showing progress in a DownBoxItemNow
 * row. The constructor asks the server for the file size and gets the resume offset from
 * FileDonwManage. DownStart runs DownloadFile on a worker thread and starts a one-second UI timer
 * that calls UpProgressBar. DownStop sets the shared End flag so the worker records its offset and
 * exits. Bytes go to a ".temp" file, which UpProgressBar renames once everything has arrived and
 * the worker thread has finished.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using RaldaBex.Common.CustomData;
using RaldaBex.Common.HttpManager;
using RaldaBex.Source.MyControl;

namespace RaldaBex.Common.Files
{
    public class FileDown
    {
        private string url, filename, titiles;
        private long filesize;
        private string path;
        private bool End;
        private Thread ths;
        private DownBoxItemNow DnItem;
        private long totalDownloadedByte;
        private string DownInffilename = "";
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// The constructor sends a blocking request, so it runs on the caller's thread. If the
        /// filename has no ".a", IndexOf returns -1 and Substring throws.
        /// </summary>
        public FileDown(string url, string path, string filename, string titile, DownBoxItemNow DnItem)
        {
            this.url = url;
            this.path = path;
            this.filename = filename;
            this.DownInffilename = filename.Substring(0, filename.IndexOf(".a"));
            titiles = titile;
            this.DnItem = DnItem;
            HttpWebRequest requests = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse responses = (HttpWebResponse)requests.GetResponse();
            // ContentLength is the full size that the progress display and the range request use
            // as the end.
            filesize = responses.ContentLength;
            responses.Close();
            // totalDownloadedByte is still 0 when passed here, and the returned value becomes the
            // offset that DownloadFile resumes from.
            totalDownloadedByte = FileDonwManage.AddUpDownItem(AllGlobalData.AppPath, url, filename, titile, totalDownloadedByte, filesize);
            UpProgressBar(new object(), new EventArgs());
        }
        //挂起一个计时器，动态更新显示的数据
        private void UpProgressBar(object Sender, EventArgs e)
        {
            // For example, 5242880 of 10485760 bytes gives "5.00M/10.00M" and a progress value of
            // 50.
            double unit = 1024 * 1024;
            double downsize = totalDownloadedByte / unit;
            double maxsize = filesize / unit;
            DnItem.DownSize = downsize.ToString("f2") + "M/" + maxsize.ToString("f2") + "M";
            DnItem.DownProgressBar = Convert.ToInt32((downsize / maxsize) * 100);
            // The file is renamed once the worker thread has closed it.
            if (totalDownloadedByte >= filesize && (ths == null || !ths.IsAlive))
            {
                // Stops further ticks once the file is complete.
                if (timer != null)
                    timer.Dispose();
                if (File.Exists(path + filename + ".temp"))
                {
                    // Gives the finished file its final name by dropping the ".temp" suffix.
                    File.Move(path + filename + ".temp", path + filename);
                }
                DnItem.DownBtnText = "完成";
            }
        }
        //下载暂停
        public void DownStop()
        {
            // The worker reads End only after each chunk, so it stops at the next loop pass and
            // not at once.
            End = true;
            DnItem.DownBtnText = "暂停";
            timer.Dispose();
        }
        //下载开始
        public void DownStart()
        {
            // A Windows Forms timer raises Tick on the UI thread, so UpProgressBar can update the
            // row control directly.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            timer.Tick += new EventHandler(UpProgressBar);
            timer.Enabled = true;
            End = false;
            ths = new Thread(DownloadFile);
            ths.Start();
          
        }
        //启动多线程下载文件
        private void DownloadFile()
        {
            Stream stream = null, ns = null;
            try
            {
                // The recorded offset marks where already-written bytes end.
                long startPosition = totalDownloadedByte;
                // When both the final file and a ".temp" file exist, writing goes into the final
                // file; otherwise the ".temp" file is opened or created.
                if (File.Exists(path + filename) && File.Exists(path + filename + ".temp"))
                    stream = new FileStream(path + filename, FileMode.Open, FileAccess.ReadWrite);
                else
                    stream = new FileStream(path + filename + ".temp", FileMode.OpenOrCreate, FileAccess.ReadWrite);

                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                // Asks the server only for bytes from the resume offset to the total size.
                request.AddRange(startPosition, filesize);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                ns = response.GetResponseStream();
                totalDownloadedByte = startPosition;
                byte[] read = new byte[1024 * 4];
                int size = ns.Read(read, 0, read.Length);
                // Positions the write so that new bytes follow those already on disk.
                stream.Seek(startPosition, SeekOrigin.Begin);
                while (size > 0)
                {
                    // The count and the write come before the End check. A chunk read just before
                    // a pause is dropped and not counted, so the saved offset still matches the
                    // bytes on disk.
                    totalDownloadedByte = size + totalDownloadedByte;
                    stream.Write(read, 0, size);
                    size = ns.Read(read, 0, read.Length);
                    if (End)
                    {
                        FileDonwManage.AddUpDownItem(AllGlobalData.AppPath, url, filename, titiles, totalDownloadedByte, filesize);
                        break;
                    }
                    // Exits early once the expected size is reached, closing both streams before
                    // saving the final offset.
                    if (totalDownloadedByte >= filesize)
                    {
                        ns.Close();
                        stream.Close();
                        FileDonwManage.AddUpDownItem(AllGlobalData.AppPath, url, filename, titiles, totalDownloadedByte, filesize);
                        return;
                    }
                }
                ns.Close();
                stream.Close();
                FileDonwManage.AddUpDownItem(AllGlobalData.AppPath, url, filename, titiles, totalDownloadedByte, filesize);
            }
            catch (Exception ex)
            {
                if (ns != null)
                    ns.Close();
                if (stream != null)
                    stream.Close();
                // Errors are logged, and the offset reached so far is still saved by the call
                // below.
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + ex.ToString());
            }
            // Runs after normal loop exit, a pause, or a caught error, but not after the early
            // return above.
            FileDonwManage.AddUpDownItem(AllGlobalData.AppPath, url, filename, titiles, totalDownloadedByte, filesize);
        }
    }
}
