// ORCAサーバーの代わり（スタンドイン）: 本物のORCAがない所で api01rv2 に答える小さなサーバー
using System;
using System.IO;
using System.Threading;

namespace OrcaStub
{
    /// <summary>
    /// Starts the server from optional arguments, then sleeps so it keeps answering.
    /// </summary>
    static class Program
    {
        // 引数: ポート ユーザー パスワード データファイル（既定 8000 ormaster ormaster OrcaData.xml）
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
            string user = args.Length > 1 ? args[1] : "ormaster";
            string password = args.Length > 2 ? args[2] : "ormaster";
            string data = args.Length > 3 ? args[3] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OrcaData.xml");

            OrcaServer server = new OrcaServer(port, user, password, data);
            server.Start();
            Console.WriteLine("ORCAスタンドイン: http://localhost:" + port + "/api01rv2/ (" + data + ")  Ctrl+Cで終了");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
