/*
 * Holds the application's settings in one shared AppSetting object and keeps them in an XML file
 * named RaldaBex.config through XmlReadWrite. initSetting creates the folder, and the file with
 * one Key node per field, only when the file is missing. readSetting copies the stored strings
 * into the public fields, and writeSetting stores the fields back. On a new folder, initSetting
 * has to run first, because the other two only read or change nodes it created. Every method joins
 * path and file name by plain concatenation, so path must end with a directory separator.
 */
using RaldaBex.Common.Files;
using System;

namespace RaldaBex.Common.CustomData
{
    class AppSetting
    {
        #region 单例模式

        /// <summary>
        /// volatile, so a thread that skips the lock in getInstance sees a fully built instance
        /// once another thread has published it.
        /// </summary>
        private static volatile AppSetting _instance = null;
        private static readonly object lockHelper = new object();
        private AppSetting() { }
        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock after the first call,
        /// and the inner test stops two threads that both saw null from creating two instances.
        /// </summary>
        public static AppSetting getInstance()
        {
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new AppSetting();
                }
            }
            return _instance;
        }

        #endregion

        public string downloadPath = "";
        /// <summary>
        /// readSetting takes only 1 and 2 from the file; any other stored value leaves this field
        /// as it was, which is 0 for a fresh instance.
        /// </summary>
        public int downloadMode;

        public string installPath = "";

        public bool autoDelete;
        public bool enableBoss;
        public bool autoStart;
        public int closeToTask;

        public string bossKey = "";

        public void initSetting(string path)
        {
            XmlReadWrite xrw = new XmlReadWrite();
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // An existing file is left untouched, so a key missing from an older config file is
            // not added here.
            if (!System.IO.File.Exists(path + "RaldaBex.config"))
            {
                xrw.CreateXmlFile("AppSetting", path, "RaldaBex.config");

                // Every key starts with Value 0; readSetting treats that 0 as not true for the
                // boolean keys and keeps the current value for downloadMode and bossKey's
                // neighbours that use a switch.
                string[] tags = { "Value|0" };
                xrw.AddNodeXmlFile("Key", "downloadPath", tags, "AppSetting", path, "RaldaBex.config");
                xrw.AddNodeXmlFile("Key", "downloadMode", tags, "AppSetting", path, "RaldaBex.config");

                xrw.AddNodeXmlFile("Key", "installPath", tags, "AppSetting", path, "RaldaBex.config");

                xrw.AddNodeXmlFile("Key", "autoDelete", tags, "AppSetting", path, "RaldaBex.config");
                xrw.AddNodeXmlFile("Key", "enableBoss", tags, "AppSetting", path, "RaldaBex.config");
                xrw.AddNodeXmlFile("Key", "autoStart", tags, "AppSetting", path, "RaldaBex.config");
                xrw.AddNodeXmlFile("Key", "closeToTask", tags, "AppSetting", path, "RaldaBex.config");
                xrw.AddNodeXmlFile("Key", "bossKey", tags, "AppSetting", path, "RaldaBex.config");
            }
        }

        public void readSetting(string path)
        {
            XmlReadWrite xrw = new XmlReadWrite();

            downloadPath = xrw.ReadXmlFile("Key", "downloadPath", "Value", path, "RaldaBex.config");
            string downloadMode_str = xrw.ReadXmlFile("Key", "downloadMode", "Value", path, "RaldaBex.config");
            switch (downloadMode_str)
            {
                case "1":
                    downloadMode = 1;
                    break;
                case "2":
                    downloadMode = 2;
                    break;
                default: break;
            }

            installPath = xrw.ReadXmlFile("Key", "installPath", "Value", path, "RaldaBex.config");

            string autoDelete_str = xrw.ReadXmlFile("Key", "autoDelete", "Value", path, "RaldaBex.config");
            // The comparison ignores case so that "True", as written by bool.ToString in
            // writeSetting, reads back as true; any other text leaves the field unchanged rather
            // than setting it false.
            if (autoDelete_str.Equals("true", StringComparison.OrdinalIgnoreCase))
                this.autoDelete = true;
            string enableBoss_str = xrw.ReadXmlFile("Key", "enableBoss", "Value", path, "RaldaBex.config");
            if (enableBoss_str.Equals("true", StringComparison.OrdinalIgnoreCase))
                this.enableBoss = true;
            string autoStart_str = xrw.ReadXmlFile("Key", "autoStart", "Value", path, "RaldaBex.config");
            if (autoStart_str.Equals("true", StringComparison.OrdinalIgnoreCase))
                this.autoStart = true;
            string closeToTask_str = xrw.ReadXmlFile("Key", "closeToTask", "Value", path, "RaldaBex.config");
            switch (closeToTask_str)
            {
                case "0":
                    this.closeToTask = 0;
                    break;
                case "1":
                    this.closeToTask = 1;
                    break;
                case "2":
                    this.closeToTask = 2;
                    break;
                default: break;
            }

            bossKey = xrw.ReadXmlFile("Key", "bossKey", "Value", path, "RaldaBex.config");
        }

        public void writeSetting(string path)
        {
            XmlReadWrite xrw = new XmlReadWrite();

            xrw.ModXmlFile("Key", "downloadPath", "Value", this.downloadPath, path, "RaldaBex.config");
            // Numbers and booleans are stored as their ToString text; for example closeToTask 2
            // becomes "2" and autoDelete true becomes "True", both forms that readSetting accepts.
            xrw.ModXmlFile("Key", "downloadMode", "Value", this.downloadMode.ToString(), path, "RaldaBex.config");
            xrw.ModXmlFile("Key", "installPath", "Value", this.installPath, path, "RaldaBex.config");
            xrw.ModXmlFile("Key", "autoDelete", "Value", this.autoDelete.ToString(), path, "RaldaBex.config");
            xrw.ModXmlFile("Key", "enableBoss", "Value", this.enableBoss.ToString(), path, "RaldaBex.config");
            xrw.ModXmlFile("Key", "autoStart", "Value", this.autoStart.ToString(), path, "RaldaBex.config");
            xrw.ModXmlFile("Key", "closeToTask", "Value", this.closeToTask.ToString(), path, "RaldaBex.config");
            xrw.ModXmlFile("Key", "bossKey", "Value", this.bossKey, path, "RaldaBex.config");
            
        }

    }

    public class HasTabInfo
    {
        public string tabtag{get;set;}
        public string uname { get; set; }
        public string gamehost { get; set; }
    }
}
