using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace WindowsFormsApp1
{
    public class WebSocketServe
    {
        Transcribe tran;
        public WebSocketServe() {
            tran = new Transcribe();
            Console.WriteLine("TCP------1");
        }
        public void Start()
        {
            IPAddress localAddress = IPAddress.Loopback;
            TcpListener listener = new TcpListener(localAddress, 9922);
            listener.Start(12);
            Thread th = new Thread(() => {
                while (true) {
                    try
                    {
                        Socket socket = listener.AcceptSocket();
                        byte[] bytes = new byte[40960000];
                        int len = socket.Receive(bytes, bytes.Length, SocketFlags.None);
                        //转换为字符串
                        string str = Encoding.UTF8.GetString(bytes, 0, len);
                        Console.WriteLine("----str" + str);
                        String[] list = str.Split('#');
                        Hashtable dic = new Hashtable();
                        foreach (String item in list)
                        {
                            String[] keyValue = item.Split(':');
                            dic.Add(keyValue[0], keyValue[1]);
                        }
                        String type = dic["type"].ToString();
                        switch (type)
                        {
                            case "call":
                                SmartPhoneBoxSDK.Dial(dic["phone"].ToString());
                                break;
                            case "hangup":
                                SmartPhoneBoxSDK.HangUp();
                                break;
                            case "answer":
                                SmartPhoneBoxSDK.Answer();
                                break;
                            case "record":
                                String state = dic["state"].ToString();
                                if (state == "start")
                                {
                                    Transcribe.state = false;
                                }
                                else {
                                    Transcribe.state = true;
                                }
                                tran.Start("test");
                                break;
                            case "recordEnd":
                                Transcribe.state = true;
                                tran.Start("none");
                                break;
                            case "changeRecordFileName":
                                String fileName = dic["fileName"].ToString();
                                fileName = fileName.Replace("-", ":");
                                Transcribe.FILENAME = fileName;
                                Console.WriteLine(fileName);
                                break;
                            default:
                                break;
                        }
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception e) {
                        Console.WriteLine(e+"-------ex!");
                    }
                }
                
            });
            th.Start();
        }
    }
}
