using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using RaldaBex.Common.CustomData;
using RaldaBex.Common.DataBaseManager;
using RaldaBex.Common.Files;
using RaldaBex.Common.HttpManager;
using RaldaBex.Source.MyControl;

namespace RaldaBex.Example
{
    /// <summary>
    /// What a program using the library does at its start: settings, the local database, log in,
    /// cache the game list, then one download in a window.
    /// Usage: RaldaBex.Example.exe user_name user_pass download_url
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string path = AllGlobalData.AppPath;
            AppSetting.getInstance().initSetting(path);
            AppSetting.getInstance().readSetting(path);

            SQLiteDB db = new SQLiteDB();
            db.createNewDatabase(path + "Data\\", "User_data.db");
            db.connectToDatabase(path, "Data\\User_data.db");
            db.ExecutSQL(File.ReadAllText(path + "User_data.sql"));
            db.closeToDatabase();

            UserBean user = UserDoAction.UserLogin(args[0], args[1]);
            if (user == null)
            {
                Console.WriteLine("登录失败：用户名或密码错误");
                return 1;
            }
            AllGlobalData.curuser = user;
            UserDaoAction.insertUser(path, user, 2);
            List<GameBean> games = GameDoAction.GetAllGame();
            GameDaoAction.insertGames(path, games);
            Console.WriteLine(user.user_nick + " 已登录，缓存游戏 " + games.Count + " 个");

            string url = args[2];
            string filename = Path.GetFileName(new Uri(url).AbsolutePath);
            Form form = new Form();
            form.Text = filename;
            form.ClientSize = new System.Drawing.Size(380, 50);
            DownBoxItemNow item = new DownBoxItemNow();
            item.Location = new System.Drawing.Point(10, 10);
            form.Controls.Add(item);
            FileDown down = new FileDown(url, path, filename, filename, item);
            // a download that an earlier run finished already shows "完成"
            if (item.DownBtnText != "完成")
                down.DownStart();
            Application.Run(form);
            return 0;
        }
    }
}
