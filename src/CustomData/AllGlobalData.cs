using System;
using RaldaBex.Common.HttpManager;

namespace RaldaBex.Common.CustomData
{
    /// <summary>
    /// 全局数据
    /// </summary>
    class AllGlobalData
    {
        //程序所在目录，以路径分隔符结尾
        public static string AppPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;

        //客户端密钥，随每个账号请求发送
        public static string keys = "raldabex-pcbox";

        //当前登录的主账号
        public static UserBean curuser;
    }
}
