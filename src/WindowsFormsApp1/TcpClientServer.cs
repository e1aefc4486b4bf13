using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WindowsFormsApp1
{
    class TcpClientServer
    {
        /// <summary>
        /// Turns "key:value" pairs joined by '#' into a flat JSON object of string values, so
        /// "type:call#phone:10086" becomes {"type":"call","phone":"10086"}. An item with no ':'
        /// throws here, so empty data also throws.
        /// </summary>
        public void Start(String data)
        {
            String send = "";
            String[] list = data.Split('#');
            foreach (String item in list)
            {
                String[] keyValue = item.Split(':');
                send += "\"" + keyValue[0] + "\":\"" + keyValue[1] + "\",";
            }
            // Drops the comma after the last pair.
            send = send.Substring(0, send.Length - 1);
            send = "{" + send + "}";
            // Connecting and waiting for the reply happen on their own thread, so the caller does
            // not block.
            Thread threadRun = new Thread(() =>
            {
                Console.WriteLine("----TCP Start");
                TcpClient client = new TcpClient();
                //在默认端口启动客户端
                try
                {
                    //连接ip为127.0.0.1 端口为9923的Tcp服务器
                    // 如果连接Tcp服务器失败，将会抛出异常
                    client.Connect("127.0.0.1", 9923);
                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    client.Close();
                    return;
                }
                //连接Tcp服务器后，获取网络流，用于与Tcp服务器进行通信
                NetworkStream ns = client.GetStream();

                //编码要发送的字符串
                byte[] sendBytes = Encoding.UTF8.GetBytes(send);
                //发送字符串到Tcp服务器
                ns.Write(sendBytes, 0, sendBytes.Length);

                //接收Tcp服务器发送的数据
                int recvLength = ns.Read(sendBytes, 0, sendBytes.Length);
                // The reply is read into the buffer that was sent, so only up to that many bytes
                // of it are read.
                string str = Encoding.UTF8.GetString(sendBytes, 0, recvLength);
                Console.WriteLine("----" + str);
                client.Close();
            });
            threadRun.Start();
        }
    }
}
