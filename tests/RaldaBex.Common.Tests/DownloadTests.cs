/*
 * Runs real downloads of client.air from the service replacement through the proxy, and checks
 * both the row control and the files on disk. Each test gets a fresh folder as
 * AllGlobalData.AppPath, so download records and temp files land there, and Dispose restores the
 * old path. Each wait pumps the message loop until the item or the files reach the expected state
 * or 30 seconds pass.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using RaldaBex.Common.CustomData;
using RaldaBex.Common.Files;
using RaldaBex.Source.MyControl;
using Xunit;

namespace RaldaBex.Common.Tests
{
    public class DownloadTests : IDisposable
    {
        const string Url = "http://www.gamebox.example/download/client.air";
        readonly GameBoxServer.Server server = GameBoxService.Start();
        /// <summary>
        /// Field initializers run before the constructor body, so this keeps the path from before
        /// the test redirects it.
        /// </summary>
        readonly string appPath = AllGlobalData.AppPath;
        readonly string folder = SettingAndXmlTests.NewFolder();
        readonly Form form = new Form();

        public DownloadTests()
        {
            // the download records go to the program's folder: here one of the test's
            AllGlobalData.AppPath = folder;
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            AllGlobalData.AppPath = appPath;
        }

        DownBoxItemNow NewItem()
        {
            DownBoxItemNow item = new DownBoxItemNow();
            form.Controls.Add(item);
            return item;
        }

        // runs the message loop until the condition holds
        static void Pump(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The final assert turns a 30-second timeout into a failed test instead of a hang.
            while (!done() && watch.Elapsed.TotalSeconds < 30)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        void AssertFinished(DownBoxItemNow item)
        {
            Pump(() => item.DownBtnText == "完成");
            // The served file is 4 << 20 = 4194304 bytes, which the item shows as 4.00M.
            Assert.Equal("4.00M/4.00M", item.DownSize);
            Assert.Equal(100, item.DownProgressBar);
            Assert.Equal(File.ReadAllBytes(server.FilesFolder + "download/client.air"), File.ReadAllBytes(folder + "client.air"));
            Assert.False(File.Exists(folder + "client.air.temp"));
        }

        [Fact]
        public void WholeDownloadShowsItsProgressAndEndsAsTheServedFile()
        {
            DownBoxItemNow item = NewItem();
            FileDown down = new FileDown(Url, folder, "client.air", "客户端", item);
            Assert.Equal("0.00M/4.00M", item.DownSize);
            down.DownStart();
            AssertFinished(item);
        }

        [Fact]
        public void PausedDownloadResumesInALaterRunFromTheSavedCount()
        {
            DownBoxItemNow item = NewItem();
            FileDown first = new FileDown(Url, folder, "client.air", "客户端", item);
            first.DownStart();
            // The download is stopped once over 1 MB of the 4 MB has been written. With the server
            // sending about 3 MB a second, the stop comes well before the end.
            Pump(() => File.Exists(folder + "client.air.temp") && new FileInfo(folder + "client.air.temp").Length > (1 << 20));
            first.DownStop();
            Assert.Equal("暂停", item.DownBtnText);
            Thread.Sleep(500);
            // Half a second later the temp file is still short of 4 MB, so the stop held.
            Assert.True(new FileInfo(folder + "client.air.temp").Length < (4 << 20));

            DownBoxItemNow later = NewItem();
            FileDown second = new FileDown(Url, folder, "client.air", "客户端", later);
            Assert.NotEqual("0.00M/4.00M", later.DownSize);
            // A new FileDown for the same file shows the saved progress: more than 1 MB of 4 MB
            // puts the bar at 25 or more, but short of 100.
            Assert.InRange(later.DownProgressBar, 25, 99);
            second.DownStart();
            AssertFinished(later);
        }

        [Fact]
        public void DownloadThatFailedStartsAgainOnItsTempFile()
        {
            string served = server.FilesFolder + "download/client.air";
            DownBoxItemNow item = NewItem();
            FileDown down = new FileDown(Url, folder, "client.air", "客户端", item);
            // the file is gone from the service when the download starts, and back for the next start
            long logged = File.Exists(server.LogFile) ? new FileInfo(server.LogFile).Length : 0;
            File.Move(served, served + ".away");
            try
            {
                down.DownStart();
                Pump(() => File.Exists(server.LogFile) && new FileInfo(server.LogFile).Length > logged);
            }
            finally
            {
                // The file is put back in finally so that a failed wait doesn't leave the service
                // without it for later tests.
                File.Move(served + ".away", served);
            }
            down.DownStop();
            down.DownStart();
            AssertFinished(item);
        }

        [Fact]
        public void DownloadOfAFileOver2GBStarts()
        {
            string big = server.FilesFolder + "download/big.air";
            using (FileStream file = File.Create(big))
                file.SetLength(3L << 30);
            try
            {
                DownBoxItemNow item = NewItem();
                FileDown down = new FileDown("http://www.gamebox.example/download/big.air", folder, "big.air", "大文件", item);
                Assert.Equal("0.00M/3072.00M", item.DownSize);
                down.DownStart();
                Pump(() => File.Exists(folder + "big.air.temp") && new FileInfo(folder + "big.air.temp").Length > (1 << 20));
                down.DownStop();
            }
            finally
            {
                File.Delete(big);
            }
        }
    }
}
