/*
 * Tests the account, catalogue and web helper calls against a local game box service that is
 * started for the test class. Account tests cover login, name checks, registering sub accounts,
 * daily check-in and avatars. Catalogue tests cover listing games, finding them by id or host, and
 * collections, including an empty result when the service cannot be reached. Web helper tests
 * cover title shortening and log submission, which is checked against the service's log file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using RaldaBex.Common.CustomData;
using RaldaBex.Common.HttpManager;
using Xunit;

namespace RaldaBex.Common.Tests
{
    public class WebServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test method, so each test starts this service and
        /// reads its LogFile.
        /// </summary>
        readonly GameBoxServer.Server server = GameBoxService.Start();

        [Fact]
        public void AccountsLogInRegisterSubAccountsCheckInAndShowAvatars()
        {
            // A wrong password gives null rather than an exception.
            Assert.Null(UserDoAction.UserLogin("alice", "wrong"));
            UserBean alice = UserDoAction.UserLogin("alice", "alice123");
            Assert.Equal("1001", alice.user_id);
            Assert.Equal("Alice", alice.user_nick);
            Assert.Equal("alice123", alice.user_pass);
            Assert.False(string.IsNullOrEmpty(alice.user_token));

            Assert.True(UserDoAction.UserCheck("bob"));
            Assert.False(UserDoAction.UserCheck("carol"));

            // a name and password this long make the request span several RSA blocks
            string name = "alice_" + new string('x', 34), pass = new string('p', 40);
            // Registration runs with alice as the current user, so she is set first.
            AllGlobalData.curuser = alice;
            Assert.True(UserDoAction.UserRegister(name, pass));
            // Registering a name that is already taken returns false.
            Assert.False(UserDoAction.UserRegister(name, pass));
            UserBean sub = UserDoAction.UserLogin(name, pass);
            Assert.Equal(name, sub.user_name);
            Assert.NotEqual(alice.user_id, sub.user_id);

            // Check-in state is false at first; the first sign succeeds, a second returns false,
            // and the state then reads true.
            Assert.False(UserDoAction.UserSignState(sub.user_id));
            Assert.True(UserDoAction.UserSign(sub.user_id));
            Assert.False(UserDoAction.UserSign(sub.user_id));
            Assert.True(UserDoAction.UserSignState(sub.user_id));

            // '&' and '=' in a name or password are sent as part of it
            Assert.True(UserDoAction.UserRegister("tom&jerry", "a=1&b"));
            Assert.True(UserDoAction.UserCheck("tom&jerry"));
            Assert.Equal("tom&jerry", UserDoAction.UserLogin("tom&jerry", "a=1&b").user_name);

            Image head = UserDoAction.UserHead(alice.user_id);
            // The avatar is fetched from the service as an image 200 pixels wide.
            Assert.Equal(200, head.Width);
        }

        [Fact]
        public void CatalogueListsFindsGamesAndCollectionsAndDeletesACollection()
        {
            // The seeded catalogue holds three games, listed in id order.
            Assert.Equal(new[] { "1", "2", "3" }, GameDoAction.GetAllGame().ConvertAll(g => g.game_id));
            Assert.Equal("仙侠奇缘", GameDoAction.getGameById("2").game_name);
            Assert.Equal("3", GameDoAction.getGameByHost("js.gamebox.example").game_id);
            Assert.Null(GameDoAction.getGameByHost("none.gamebox.example"));

            List<Collection> collections = GameDoAction.getColGamebyId("1001");
            Assert.Equal(new[] { "11", "12" }, collections.ConvertAll(c => c.id));
            Assert.Equal("sg.gamebox.example", collections[0].game.host);
            // A user with no collections gets null, not an empty list.
            Assert.Null(GameDoAction.getColGamebyId("1009"));

            Assert.True(GameDoAction.delColGameBuyId("11"));
            // Deleting the same collection again returns false.
            Assert.False(GameDoAction.delColGameBuyId("11"));
            Assert.Equal(new[] { "12" }, GameDoAction.getColGamebyId("1001").ConvertAll(c => c.id));

            // with the service out of reach the game list is empty
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Sending requests through a proxy on a free port, where nothing listens, makes them
            // fail. The finally block restores the proxy so that later calls still reach the
            // service.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", GameBoxService.FreePort());
            try { Assert.Empty(GameDoAction.GetAllGame()); }
            finally { WebRequest.DefaultWebProxy = proxy; }
        }

        [Fact]
        public void WebHelpersShortenTitlesAndSubmitLogs()
        {
            // With true, the argument is a URL whose page title is fetched; the expected value
            // keeps its trailing space.
            Assert.Equal("热门游戏 ", HttpTool.GetTitle("http://www.gamebox.example/index.html", true));
            Assert.Equal("热门游戏", HttpTool.GetTitle("热门游戏|游戏盒", false));
            // Text is cut at the first separator, whether '|', '丨' or '_'.
            Assert.Equal("三国征战", HttpTool.GetTitle("三国征战丨双线5服", false));
            Assert.Equal("仙侠奇缘", HttpTool.GetTitle("仙侠奇缘_官网_首页", false));
            // A 16-character title with no separator is cut to 12 characters plus "...", while a
            // 4-character one stays whole.
            Assert.Equal("abcdefghijkl...", HttpTool.GetTitle("abcdefghijklmnop", false));
            Assert.Equal("极速赛车", HttpTool.GetTitle("极速赛车", false));

            HttpTool.SubmitLog("FileDown failed: a&b");
            string[] log = File.ReadAllLines(server.LogFile);
            // The service appends each message as the last log line after " -- ", with '&' kept
            // intact.
            Assert.EndsWith(" -- FileDown failed: a&b", log[log.Length - 1]);
        }
    }
}
