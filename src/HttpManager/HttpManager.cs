/*
 * Talks to a remote web service over HTTP and turns its replies into user, game and collection
 * objects. HttpTool holds the transport: doPost passes its form text through DataSafety.RSAEncrypt
 * and sends it as one appData field, and doGet performs plain GET requests. SubmitLog reports
 * errors by sending them as a query string through doGet. UserDoAction and GameDoAction build the
 * request text, call HttpTool, and either compare the reply with fixed strings or deserialize it
 * with Json.NET into UserBean, GameBean or Collection. Errors are caught and logged through
 * SubmitLog, then returned as null, false, an empty string or an empty list rather than thrown.
 */
using System.IO;
using System.Net;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using RaldaBex.Common.CustomData;
using System.Text.RegularExpressions;

namespace RaldaBex.Common.HttpManager
{
    class HttpTool
    {
        /// <summary>
        /// Used both to encode request bodies and to decode every response, so replies are read as
        /// UTF-8.
        /// </summary>
        static Encoding defaultEncoding = Encoding.UTF8;

        public static string doPost(string url, string param)
        {
            string result = string.Empty;
            try
            {
                // The whole parameter string becomes the value of a single appData field; the
                // caller's own fields, such as datatype and sign, travel inside it.
                string paramData = "appData=" + DataSafety.RSAEncrypt(param);
                byte[] data = defaultEncoding.GetBytes(paramData);
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                // A new cookie container per request means no cookies carry over between calls.
                req.CookieContainer = new CookieContainer();
                req.AllowAutoRedirect = true;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = data.Length;
                Stream stream = req.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();
                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream(), defaultEncoding);
                result = reader.ReadToEnd();
                response.Close();
            }
            catch (Exception oe)
            {
                SubmitLog(GetMethodInfo() + oe.ToString());
            }
            // An empty string means the request failed; callers test for "" or compare the reply
            // with expected words.
            return result;
        }

        public static string doGet(string url)
        {
            string result = string.Empty;
            // Errors are ignored here rather than logged: SubmitLog sends its report through
            // doGet, so logging a doGet failure would call doGet again and recurse while the
            // server is unreachable. The timeout below is 6000 ms.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Accept = "text/json,*/*;q=0.5";
                request.Headers.Add("Accept-Charset", "utf-8;q=0.7,*;q=0.7");
                request.Headers.Add("Accept-Encoding", "gzip, deflate, x-gzip, identity; q=0.9");
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Timeout = 6000;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream(), defaultEncoding);
                result = reader.ReadToEnd();
                response.Close();
            }
            catch { }
            return result;
        }

        public static Image getImage(string url)
        {
            Image result = null;
            try
            {
                WebClient client = new WebClient();
                byte[] datas = client.DownloadData(url);
                MemoryStream stream = new MemoryStream(datas);
                // Image.FromStream needs its stream to stay open for the image's lifetime, so the
                // MemoryStream is not disposed here.
                result = Image.FromStream(stream);
            }
            catch (Exception oe)
            {
                SubmitLog(GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        public static string GetHtml(string url)
        {
            string result = string.Empty;
            try
            {
                WebClient client = new WebClient();
                byte[] datas = client.DownloadData(url);
                result = defaultEncoding.GetString(datas);
            }
            catch (Exception oe)
            {
                SubmitLog(GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        // isUrl:true is Url, false is title;
        public static string GetTitle(string url, bool isUrl)
        {
            string html = string.Empty;
            string title = string.Empty;
            if (isUrl)
            {
                html = _getTitle(GetHtml(url));
            }
            else
            {
                html = url;
            }
            // The separators are tried in a fixed order, "|", then the full-width "丨", then "_",
            // and the text before the first occurrence is kept untrimmed, so "Star Run | Home"
            // gives "Star Run ". With no separator, text longer than 12 characters is cut:
            // "abcdefghijklmnop" gives "abcdefghijkl...".
            if (html.Contains("|"))
            {
                string[] titles = html.Split('|');
                title =  titles[0];
            }
            else if (html.Contains("丨"))
            {
                string[] titles = html.Split('丨');
                title = titles[0];
            }
            else if (html.Contains("_"))
            {
                string[] titles = html.Split('_');
                title = titles[0];
            }
            else if (html.Length > 12)
            {
                title = html.Substring(0, 12) + "...";
            }
            else
            {
                title = html;
            }
            return title;
        }

        static string _getTitle(string html)
        {
            // The options make the match ignore case and span lines, so a title written as <TITLE>
            // or broken over lines is still found; attributes in the opening tag are skipped. With
            // no match the group value is an empty string.
            string regex = @"(?si)<title(?:\s+(?:""[^""]*""|'[^']*'|[^""'>])*)?>(?<title>.*?)</title>";
            return Regex.Match(html, regex).Groups["title"].Value.Trim();
        }

        ///<summary>    
        /// 提交日志    
        ///</summary>    
        ///<param name="logString">日志内容</param>    
        public static void SubmitLog(string logString)
        {
            DateTime dt = DateTime.Now;
            string url = "http://gamebox.example/pcbox/index.php?type=open&action=log&log=";
            // Timestamp and message are URL-encoded together as "yyyy-MM-dd HH:mm:ss -- message"
            // and appended to the log parameter.
            string finalUrl = url + WebUtility.UrlEncode(dt.ToString("yyyy-MM-dd HH:mm:ss") + " -- " + logString);
            doGet(finalUrl);
        }

        ///<summary>
        ///(1)获取方法名
        ///(2)获取类名    
        ///(3)方法全名或(类全名+方法名)    
        ///</summary>
        public static string GetMethodInfo()
        {
            StackTrace st = new StackTrace(true);
            // Frame 0 is GetMethodInfo itself, so frame 1 is its caller; called from doPost the
            // result is "RaldaBex.Common.HttpManager.HttpTool.doPostcatch-->", with no space
            // before the marker.
            MethodBase mb = st.GetFrame(1).GetMethod();
            return mb.DeclaringType.FullName + "." + mb.Name + "catch-->";//类全名+方法名
        }
    }

    class UserDoAction
    {
        public static UserBean UserLogin(string user_name, string user_pass)
        {
            string data = "datatype=user&sign=user_login&user_name=" + WebUtility.UrlEncode(user_name) + "&user_pass=" + WebUtility.UrlEncode(user_pass) + "&key=" + AllGlobalData.keys;
            UserBean result = null;
            try
            {
                string responseData = HttpTool.doPost("http://www.gamebox.example/pcbox/boxInit.php", data);
                // An empty reply means the POST failed and "error" is treated as a failed login;
                // any other text is parsed as one UserBean, and text that does not parse leaves
                // result null.
                if (responseData != "" && responseData != "error")
                {
                    try
                    {
                        result = JsonConvert.DeserializeObject<UserBean>(responseData);
                        // user_pass on the returned bean is taken from the argument, replacing
                        // whatever the reply set.
                        result.user_pass = user_pass;
                    }
                    catch { }
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        public static bool UserCheck(string user_name)
        {
            string data = "datatype=user&sign=user_check&user_name=" + WebUtility.UrlEncode(user_name) + "&key=" + AllGlobalData.keys;
            try
            {
                string responseData = HttpTool.doPost("http://www.gamebox.example/pcbox/boxInit.php", data);
                if (responseData.Equals("true"))
                {
                    return true;
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return false;
        }

        public static bool UserRegister(string user_name, string user_pass)
        {
            // AllGlobalData.curuser is read before the try block, so it must be set before
            // calling; a null curuser throws out of this method instead of being logged.
            string data = "datatype=user&sign=user_register&user_name=" + WebUtility.UrlEncode(user_name) + "&user_pass=" + WebUtility.UrlEncode(user_pass) + "&user_large_id=" + AllGlobalData.curuser.user_id + "&key=" + AllGlobalData.keys;
            try
            {
                string responseData = HttpTool.doPost("http://www.gamebox.example/pcbox/boxInit.php", data);
                if (responseData.Equals("success"))
                {
                    return true;
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return false;
        }

        public static bool UserSign(string user_id)
        {
            // user_id is put into the form text unencoded.
            string data = "datatype=user&sign=user_checkin&user_id=" + user_id + "&key=" + AllGlobalData.keys;
            try
            {
                string responseData = HttpTool.doPost("http://www.gamebox.example/pcbox/boxInit.php", data);
                if (responseData.Equals("success"))
                {
                    return true;
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return false;
        }

        public static Image UserHead(string user_id)
        {
            Image result = null;
            try
            {
                result = HttpTool.getImage("http://uc.gamebox.example/avatar.php?size=big&uid=" + user_id);
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        public static bool UserSignState(string user_id)
        {
            string data = "datatype=user&sign=user_checkin_status&user_id=" + user_id + "&key=" + AllGlobalData.keys;
            try
            {
                string responseData = HttpTool.doPost("http://www.gamebox.example/pcbox/boxInit.php", data);
                // The status check succeeds only on the reply "1", while UserSign expects
                // "success".
                if (responseData.Equals("1"))
                {
                    return true;
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return false;
        }
    }

    public class UserBean
    {
        public string user_id { get; set; }
        public string user_name { get; set; }
        public string user_pass { get; set; }
        public string user_nick { get; set; }
        public string user_email { get; set; }
        public int list_rank { get; set; }
        public string user_token { get; set; }
        public string isOnline { get; set; }
    }

    class GameDoAction
    {
        public static List<GameBean> GetAllGame()
        {
            List<GameBean> result = new List<GameBean>();
            string url = "http://www.gamebox.example/pcbox/index.php?type=open&action=game_list";
            string data = string.Empty;

            try
            {
                data = HttpTool.doGet(url);
                // These strings are the server's plain-text replies when there is no data;
                // anything else is parsed as a JSON array of games.
                if (data != "" && data != "query is empty" && data != "action file is not exists")
                {
                    result = JsonConvert.DeserializeObject<List<GameBean>>(data);
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        public static GameBean getGameById(string game_id)
        {
            string url = "http://www.gamebox.example/pcbox/index.php?type=open&action=game_list&game_id=" + game_id;
            GameBean result = null;
            try
            {
                string data = HttpTool.doGet(url);
                if (data != "query is empty" && data != "action file is not exists")
                {
                    // Takes the first element. An empty array, an empty reply or bad JSON throws
                    // inside the try, is logged and leaves null.
                    result = JsonConvert.DeserializeObject<List<GameBean>>(data)[0];
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return result;
        }
        public static GameBean getGameByHost(string game_host)
        {
            string url = "http://www.gamebox.example/pcbox/index.php?type=open&action=game_list&game_host=" + game_host;
            GameBean result = null;
            try
            {
                string data = HttpTool.doGet(url);
                if (data != "query is empty" && data != "action file is not exists")
                {
                    result = JsonConvert.DeserializeObject<List<GameBean>>(data)[0];
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        public static List<Collection> getColGamebyId(string userid)
        {
            string url = "http://www.gamebox.example/pcbox/index.php?type=open&action=user_collection&user_id=" + userid + "&show_all=1";
            List<Collection> result = null;
            try
            {
                string data = HttpTool.doGet(url);
                // An empty JSON array gives null rather than an empty list, so callers must test
                // for null.
                if (data != "[]")
                {
                    result = JsonConvert.DeserializeObject<List<Collection>>(data);
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return result;
        }

        public static bool delColGameBuyId(string collection_id)
        {
            string url = "http://www.gamebox.example/pcbox/index.php?type=open&action=user_collection_delete&collection_id=" + collection_id;
            try
            {
                string data = HttpTool.doGet(url);
                // Only the exact reply "success" counts; any other text, including "" from a
                // failed request, returns false.
                if (data == "success")
                {
                    return true;
                }
            }
            catch (Exception oe)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + oe.ToString());
            }
            return false;
        }

    }

    public class GameBean
    {
        public string game_id { get; set; }
        public string game_name { get; set; }
        public string game_type { get; set; }
        public string game_host { get; set; }
    }

    public class Collection
    {
        public string id { get;set; }
        public string uid { get;set; }
        public string gid { get;set; }
        public string sid { get;set; }
        public string sname { get;set; }
        public string col_time { get;set; }
        public Game game { get; set; }
    }

    public class Game
    {
        public string id{get;set;}
        public string name { get;set; }
        public string type { get;set; }
        public string host { get;set; }
        public string flag { get;set; }
    }
}
