/*
 * Checks the local SQLite store of accounts, sub-accounts and cached games through UserDaoAction
 * and GameDaoAction. Each test builds its database in its own new folder from the shipped
 * User_data.sql, using the same steps the program takes at its start, then reads back what the
 * calls wrote. The last test covers a folder with no database and one whose file has no tables,
 * where calls must come back null or empty instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RaldaBex.Common.CustomData;
using RaldaBex.Common.DataBaseManager;
using RaldaBex.Common.HttpManager;
using Xunit;

namespace RaldaBex.Common.Tests
{
    public class LocalStoreTests
    {
        // The database the program makes at its start, from the shipped schema, in a folder of the test's.
        static string NewDatabase()
        {
            string path = SettingAndXmlTests.NewFolder();
            SQLiteDB db = new SQLiteDB();
            // createNewDatabase takes a folder and a file name, while connectToDatabase takes a
            // base path and a relative path; both name path + Data\User_data.db.
            db.createNewDatabase(path + "Data\\", "User_data.db");
            db.connectToDatabase(path, "Data\\User_data.db");
            db.ExecutSQL(File.ReadAllText(AllGlobalData.AppPath + "User_data.sql"));
            db.closeToDatabase();
            // Exactly one file is in the folder afterwards, so building the schema leaves nothing
            // else behind.
            Assert.Equal(new[] { path + "Data" + Path.DirectorySeparatorChar + "User_data.db" }, Directory.GetFiles(path, "*", SearchOption.AllDirectories));
            return path;
        }

        static UserBean User(string id, string name, string pass)
        {
            return new UserBean { user_id = id, user_name = name, user_pass = pass, user_nick = "nick" + id, user_email = name + "@mail.example" };
        }

        static GameBean Game(string id, string host)
        {
            return new GameBean { game_id = id, game_name = "game" + id, game_host = host, game_type = "rpg" };
        }

        [Fact]
        public void MainAccountsAreSavedUpdatedFoundListedAndDeleted()
        {
            string path = NewDatabase();
            UserDaoAction.insertUser(path, User("1001", "alice", "pw1"), 1);
            UserDaoAction.insertUser(path, User("1002", "bob", "pw2"), 1);
            // Rank 1 saves an account without making it current, so with only rank 1 rows there is
            // no current user.
            Assert.Null(UserDaoAction.getCurUser(path));

            UserBean changed = User("1001", "alice", "pw9");
            changed.user_nick = "Alice";
            // Saving an id that is already stored replaces its fields and rank instead of adding a
            // row. Here alice becomes pw9, Alice and rank 2, and so the current user, while the
            // list still holds two accounts.
            UserDaoAction.insertUser(path, changed, 2);
            UserBean alice = UserDaoAction.selectUser(path, "alice");
            Assert.Equal("pw9", alice.user_pass);
            Assert.Equal("Alice", alice.user_nick);
            Assert.Equal("alice@mail.example", alice.user_email);
            Assert.Equal(2, alice.list_rank);
            Assert.Equal("1001", UserDaoAction.getCurUser(path).user_id);
            Assert.Null(UserDaoAction.selectUser(path, "carol"));

            List<UserBean> all = UserDaoAction.getAllUser(path);
            // The list is expected as alice then bob, which is both their save order and their
            // name order.
            Assert.Equal(new[] { "alice", "bob" }, all.ConvertAll(u => u.user_name));

            UserDaoAction.deleteUser(path, "1001");
            Assert.Null(UserDaoAction.selectUser(path, "alice"));
            Assert.Single(UserDaoAction.getAllUser(path));
        }

        [Fact]
        public void SubAccountsAreSavedFoundListedByMainAccountAndDeleted()
        {
            string path = NewDatabase();
            UserDaoAction.insertSmallUser(path, "1001", User("2001", "alice_1", "p1"));
            UserDaoAction.insertSmallUser(path, "1001", User("2002", "alice_2", "p2"));
            UserDaoAction.insertSmallUser(path, "1002", User("2003", "bob_1", "p3"));
            // Saving sub-account 2001 a second time adds no row, as the two-entry list for 1001
            // shows.
            UserDaoAction.insertSmallUser(path, "1001", User("2001", "alice_1", "p1"));

            Assert.Equal("2002", UserDaoAction.selectSmallUser(path, "alice_2").user_id);
            Assert.Equal(new[] { "alice_1", "alice_2" }, UserDaoAction.getAllSmallUser(path, "1001").ConvertAll(u => u.user_name));
            Assert.Equal(new[] { "bob_1" }, UserDaoAction.getAllSmallUser(path, "1002").ConvertAll(u => u.user_name));

            UserDaoAction.deleteSmallUser(path, "2001");
            Assert.Null(UserDaoAction.selectSmallUser(path, "alice_1"));
            Assert.Equal(new[] { "alice_2" }, UserDaoAction.getAllSmallUser(path, "1001").ConvertAll(u => u.user_name));
        }

        [Fact]
        public void GamesAreCachedOncePerHostFoundAndCleared()
        {
            string path = NewDatabase();
            GameDaoAction.insertGame(path, Game("1", "s1.host"));
            // Only the first game of a host is kept: game 9 on s1.host is dropped, and a lookup by
            // host still gives game 1.
            GameDaoAction.insertGame(path, Game("9", "s1.host"));
            Assert.Equal("1", GameDaoAction.selectGame(path, "s1.host").game_id);

            GameDaoAction.insertGames(path, new List<GameBean> { Game("2", "s2.host"), Game("3", "s3.host") });
            GameBean game = GameDaoAction.selectGame(path, "s3.host");
            Assert.Equal("game3", game.game_name);
            Assert.Equal("rpg", game.game_type);

            GameDaoAction.clearGame(path);
            Assert.Null(GameDaoAction.selectGame(path, "s1.host"));
            Assert.Null(GameDaoAction.selectGame(path, "s3.host"));
            GameDaoAction.insertGame(path, Game("4", "s4.host"));
            // Clearing empties the cache without stopping later inserts from working.
            Assert.Equal("4", GameDaoAction.selectGame(path, "s4.host").game_id);
        }

        [Fact]
        public void WithoutTheDatabaseFileOrItsTablesNothingIsFound()
        {
            string path = SettingAndXmlTests.NewFolder();
            // With no Data folder every call below fails quietly, and the final check shows that
            // none of them created the database.
            UserDaoAction.insertUser(path, User("1001", "alice", "pw1"), 2);
            UserDaoAction.insertSmallUser(path, "1001", User("2001", "alice_1", "p1"));
            GameDaoAction.insertGame(path, Game("1", "s1.host"));
            GameDaoAction.insertGames(path, new List<GameBean> { Game("2", "s2.host") });
            GameDaoAction.clearGame(path);
            Assert.Null(UserDaoAction.selectUser(path, "alice"));
            Assert.Null(UserDaoAction.getCurUser(path));
            Assert.Empty(UserDaoAction.getAllUser(path));
            Assert.Null(UserDaoAction.selectSmallUser(path, "alice_1"));
            Assert.Empty(UserDaoAction.getAllSmallUser(path, "1001"));
            Assert.Null(GameDaoAction.selectGame(path, "s1.host"));
            Assert.Empty(Directory.GetFileSystemEntries(path));

            // a database file that has no tables yet: the failed queries are logged to the service
            GameBoxService.Start();
            // Only the empty file is made and no schema is run, so every table lookup fails.
            new SQLiteDB().createNewDatabase(path + "Data\\", "User_data.db");
            Assert.Null(UserDaoAction.selectUser(path, "alice"));
            Assert.Empty(UserDaoAction.getAllUser(path));
            Assert.Null(GameDaoAction.selectGame(path, "s1.host"));
        }
    }
}
