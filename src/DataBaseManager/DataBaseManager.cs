/*
 * Wraps a SQLite file in a small helper class and builds two data-access classes on it: one for
 * the user and smalluser tables, one for the game table. Each access method checks that
 * Data\User_data.db exists under the given path, opens a fresh SQLiteDB connection and runs one
 * parameterised statement. It then reads any rows into UserBean or GameBean objects and closes the
 * connection. SQLiteDB does not throw on failure: it sends the error to HttpTool.SubmitLog, and
 * its reads return null, so every caller tests the reader for null. The insert methods first call
 * the matching select, which opens a second connection to the same file while the first is still
 * open.
 */
using RaldaBex.Common.HttpManager;
using System.Collections.Generic;
using System.Data.SQLite;
using System;

namespace RaldaBex.Common.DataBaseManager
{
    /// <summary>
    /// 数据库操作核心部分
    /// </summary>
    class SQLiteDB
    {
        /// <summary>
        /// Set by connectToDatabase and used by every command and by closeToDatabase, so one
        /// instance serves one connection at a time.
        /// </summary>
        private SQLiteConnection m_dbConnection;

        /// <summary>
        /// 创建指定名称数据库
        /// </summary>
        /// <param name="dataName">数据库名称</param>
        public void createNewDatabase(string path, string dataName)
        {
            // path and dataName are joined by plain concatenation, so path must end with a
            // separator, as in the callers' "Data\\User_data.db" under path.
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            if (!System.IO.File.Exists(path + dataName))
            {
                // CreateFile writes an empty database file; no tables are created here, and an
                // existing file is left as it is.
                SQLiteConnection.CreateFile(path + dataName);
            }
        }

        /// <summary>
        /// 删除指定名称数据库
        /// </summary>
        /// <param name="dataName">数据库名称</param>
        public void deleteDatabase(string dataName)
        {
            // Unlike the other methods, dataName here is the whole file path, not a name joined to
            // a folder.
            if (System.IO.File.Exists(dataName))
            {
                System.IO.File.Delete(dataName);
            }
        }

        /// <summary>
        /// 连接数据
        /// </summary>
        /// <param name="dataName">数据库名字</param>
        public void connectToDatabase(string path, string dataName)
        {
            try
            {
                // Version=3 selects the SQLite 3 file format. If creating or opening fails, the
                // error is logged and no open connection is kept, so each later command fails
                // inside its own try and is logged too.
                m_dbConnection = new SQLiteConnection("Data Source=" + path + dataName + ";Version=3;");
                m_dbConnection.Open();
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void closeToDatabase()
        {
            // Must follow connectToDatabase; if the connection object was never created the field
            // is still null here.
            m_dbConnection.Close();
        }

        /// <summary>
        /// 执行sql语句，insert，update，delete操作
        /// </summary>
        /// <param name="sql">sql语句</param>
        public void ExecutSQL(string sql)
        {
            // Any error, such as a syntax error or a missing table, is logged and swallowed, so
            // callers cannot tell whether the statement ran.
            try
            {
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                command.ExecuteNonQuery();
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
        }

        /// <summary>
        /// 执行带参数的sql语句，insert，update，delete操作
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">参数</param>
        public void ExecutSQL(string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                // Values are bound to the @names in the SQL text, so they never become part of the
                // statement text itself.
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
        }

        /// <summary>
        /// 执行sql语句，select操作
        /// </summary>
        /// <param name="sql">sql语句</param> 
        public SQLiteDataReader ExecuteRead(string sql)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                // The open reader goes back to the caller, which must close it before closing the
                // connection; on failure null is returned instead.
                return command.ExecuteReader();
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return null;
        }

        /// <summary>
        /// 执行带参数的sql语句，select操作
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">参数</param>
        public SQLiteDataReader ExecuteRead(string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                command.Parameters.AddRange(parameters);
                return command.ExecuteReader();
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return null;
        }

        /// <summary>
        /// 创建sql参数，空值按空字符串处理
        /// </summary>
        public static SQLiteParameter Param(string name, object value)
        {
            // A null value is bound as an empty string; for example Param("@user_email", null)
            // stores '' and GetString later reads back "".
            return new SQLiteParameter(name, value ?? string.Empty);
        }
    }

    class UserDaoAction
    {
        public static void insertUser(string path, UserBean user, int list_rank)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = string.Empty;
                // Existence is checked by user_name, but the update below matches rows by user_id
                // and leaves user_name and user_email unchanged.
                if (selectUser(path, user.user_name) == null)
                {
                    a = "insert into user (user_id, user_name, user_pass, user_nick, user_email, list_rank) values("
                        + "@user_id, @user_name, @user_pass, @user_nick, @user_email, @list_rank)";
                }
                else
                {
                    a = "update user set user_pass=@user_pass, user_nick=@user_nick, list_rank=@list_rank where user_id=@user_id";
                }
                // Both statements take list_rank from the argument, not from user.list_rank.
                sql.ExecutSQL(a,
                    SQLiteDB.Param("@user_id", user.user_id),
                    SQLiteDB.Param("@user_name", user.user_name),
                    SQLiteDB.Param("@user_pass", user.user_pass),
                    SQLiteDB.Param("@user_nick", user.user_nick),
                    SQLiteDB.Param("@user_email", user.user_email),
                    SQLiteDB.Param("@list_rank", list_rank));
                sql.closeToDatabase();
            }
        }

        public static UserBean selectUser(string path, string user_name)
        {
            UserBean user = null;
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = "select user_id, user_name, user_pass, user_nick, user_email, list_rank from user where user_name=@user_name";
                SQLiteDataReader reader = sql.ExecuteRead(a, SQLiteDB.Param("@user_name", user_name));
                // If several rows share the user_name, each overwrites user, so the last row read
                // is returned; no row gives null. Every column must be non-NULL, since GetString
                // and GetInt32 throw on NULL and nothing here catches it.
                while (reader != null && reader.Read())
                {
                    user = new UserBean();
                    user.user_id = reader.GetString(0);
                    user.user_name = reader.GetString(1);
                    user.user_pass = reader.GetString(2);
                    user.user_nick = reader.GetString(3);
                    user.user_email = reader.GetString(4);
                    user.list_rank = reader.GetInt32(5);
                }
                // The reader is closed before the connection; the null test covers a query that
                // failed and was only logged.
                if (reader != null)
                    reader.Close();
                sql.closeToDatabase();
            }
            return user;
        }

        public static void deleteUser(string path, string user_id)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = "delete from user where user_id=@user_id";
                // Deletes by user_id; an id with no matching row simply changes nothing.
                sql.ExecutSQL(a, SQLiteDB.Param("@user_id", user_id));
                sql.closeToDatabase();
            }
        }

        public static UserBean getCurUser(string path)
        {
            UserBean user = null;
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                // Returns the last row whose list_rank is 2, or null when there is none; list_rank
                // itself is set by the callers of insertUser.
                string a = "select user_id, user_name, user_pass, user_nick, user_email, list_rank from user where list_rank=2";
                SQLiteDataReader reader = sql.ExecuteRead(a);
                while (reader != null && reader.Read())
                {
                    user = new UserBean();
                    user.user_id = reader.GetString(0);
                    user.user_name = reader.GetString(1);
                    user.user_pass = reader.GetString(2);
                    user.user_nick = reader.GetString(3);
                    user.user_email = reader.GetString(4);
                    user.list_rank = reader.GetInt32(5);
                }
                if (reader != null)
                    reader.Close();
                sql.closeToDatabase();
            }
            return user;
        }
        public static List<UserBean> getAllUser(string path)
        {
            List<UserBean> userlist = new List<UserBean>();
            // Unlike the single-row selects, a new bean is added per row, so the list has one
            // entry per user row and is empty when the file is missing or the query fails.
            UserBean user = null;
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = "select user_id, user_name, user_pass, user_nick, user_email, list_rank from user";
                SQLiteDataReader reader = sql.ExecuteRead(a);
                while (reader != null && reader.Read())
                {
                    user = new UserBean();
                    user.user_id = reader.GetString(0);
                    user.user_name = reader.GetString(1);
                    user.user_pass = reader.GetString(2);
                    user.user_nick = reader.GetString(3);
                    user.user_email = reader.GetString(4);
                    user.list_rank = reader.GetInt32(5);
                    userlist.Add(user);
                }
                if (reader != null)
                    reader.Close();
                sql.closeToDatabase();
            }
            return userlist;
        }
        public static void insertSmallUser(string path, string main_id, UserBean user)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = string.Empty;
                // Only a user_name not yet in smalluser leads to an insert; main_id is stored with
                // the row and is the value getAllSmallUser filters on.
                if (selectSmallUser(path, user.user_name) == null)
                {
                    a = "insert into smalluser (main_id, user_id, user_name, user_pass, user_nick, user_email) values("
                        + "@main_id, @user_id, @user_name, @user_pass, @user_nick, @user_email)";
                }
                sql.ExecutSQL(a,
                    SQLiteDB.Param("@main_id", main_id),
                    SQLiteDB.Param("@user_id", user.user_id),
                    SQLiteDB.Param("@user_name", user.user_name),
                    SQLiteDB.Param("@user_pass", user.user_pass),
                    SQLiteDB.Param("@user_nick", user.user_nick),
                    SQLiteDB.Param("@user_email", user.user_email));
                sql.closeToDatabase();
            }
        }

        public static UserBean selectSmallUser(string path, string user_name)
        {
            UserBean user = null;
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                // This query reads no list_rank, so the returned bean keeps list_rank 0.
                string a = "select user_id, user_name, user_pass, user_nick, user_email from smalluser where user_name=@user_name";
                SQLiteDataReader reader = sql.ExecuteRead(a, SQLiteDB.Param("@user_name", user_name));
                while (reader != null && reader.Read())
                {
                    user = new UserBean();
                    user.user_id = reader.GetString(0);
                    user.user_name = reader.GetString(1);
                    user.user_pass = reader.GetString(2);
                    user.user_nick = reader.GetString(3);
                    user.user_email = reader.GetString(4);
                }
                if (reader != null)
                    reader.Close();
                sql.closeToDatabase();
            }
            return user;
        }

        public static List<UserBean> getAllSmallUser(string path, string main_id)
        {
            List<UserBean> userlist = new List<UserBean>();
            UserBean user = null;
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = "select user_id, user_name, user_pass, user_nick, user_email from smalluser where main_id=@main_id";
                SQLiteDataReader reader = sql.ExecuteRead(a, SQLiteDB.Param("@main_id", main_id));
                while (reader != null && reader.Read())
                {
                    user = new UserBean();
                    user.user_id = reader.GetString(0);
                    user.user_name = reader.GetString(1);
                    user.user_pass = reader.GetString(2);
                    user.user_nick = reader.GetString(3);
                    user.user_email = reader.GetString(4);
                    userlist.Add(user);
                }
                if (reader != null)
                    reader.Close();
                sql.closeToDatabase();
            }
            return userlist;
        }
        /// <summary>
        /// Removes every smalluser row with this user_id; the user table is not touched.
        /// </summary>
        public static void deleteSmallUser(string path, string user_id)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = "delete from smalluser where user_id=@user_id";
                sql.ExecutSQL(a, SQLiteDB.Param("@user_id", user_id));
                sql.closeToDatabase();
            }
        }
    }


    class GameDaoAction
    {
        public static void insertGame(string path, GameBean game)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = string.Empty;
                // A game_host already present in the table means this game is not inserted.
                if (selectGame(path,game.game_host) == null)
                {
                    a = "insert into game (game_id, game_name, game_host, game_type) values("
                        + "@game_id, @game_name, @game_host, @game_type)";
                }
                else
                {
                    a = "";
                }
                sql.ExecutSQL(a,
                    SQLiteDB.Param("@game_id", game.game_id),
                    SQLiteDB.Param("@game_name", game.game_name),
                    SQLiteDB.Param("@game_host", game.game_host),
                    SQLiteDB.Param("@game_type", game.game_type));
                sql.closeToDatabase();
            }
        }

        public static void insertGames(string path, List<GameBean> games)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = string.Empty;
                // Unlike insertGame, there is no duplicate check: each bean is inserted on the one
                // shared connection, so the same list passed twice stores every game twice.
                // clearGame empties the table beforehand.
                foreach (GameBean game in games)
                {
                    a = "insert into game (game_id, game_name, game_host, game_type) values("
                        + "@game_id, @game_name, @game_host, @game_type)";
                    sql.ExecutSQL(a,
                        SQLiteDB.Param("@game_id", game.game_id),
                        SQLiteDB.Param("@game_name", game.game_name),
                        SQLiteDB.Param("@game_host", game.game_host),
                        SQLiteDB.Param("@game_type", game.game_type));
                }

                sql.closeToDatabase();
            }
        }

        public static GameBean selectGame(string path, string game_host)
        {
            GameBean game = null;
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");
                string a = "select game_id, game_name, game_host, game_type from game where game_host=@game_host";
                SQLiteDataReader reader = sql.ExecuteRead(a, SQLiteDB.Param("@game_host", game_host));
                while (reader != null && reader.Read())
                {
                    game = new GameBean();
                    game.game_id = reader.GetString(0);
                    game.game_name = reader.GetString(1);
                    game.game_host = reader.GetString(2);
                    game.game_type = reader.GetString(3);
                }
                if (reader != null)
                    reader.Close();
                sql.closeToDatabase();
            }
            return game;
        }

        public static void clearGame(string path)
        {
            if (System.IO.File.Exists(path + "Data\\User_data.db"))
            {
                SQLiteDB sql = new SQLiteDB();
                sql.connectToDatabase(path, "Data\\User_data.db");

                // If the game table does not exist, the drop fails and is only logged; the create
                // still runs, so afterwards the table exists and is empty either way.
                string a = "drop table game";
                sql.ExecutSQL(a);

                a = "CREATE TABLE IF NOT EXISTS  [game]([game_id] VARCHAR(10),[game_name] VARCHAR(40),[game_host] VARCHAR(10),[game_type] VARCHAR(40));";
                sql.ExecutSQL(a);
                sql.closeToDatabase();
            }
        }
    }
}
