/*
 * Runs a small TCP exchange with the IGS system. The constructor binds a listener on IGSLocalPort
 * and starts a thread that accepts one connection at a time, reads a single message and reacts to
 * it. Replies never go back over the accepted socket; SendMessage opens a fresh outgoing
 * connection to IGSIP:IGSPORT for each one. The two delegates passed in supply the patient reply
 * text and signal that offset data arrived, and StopListening ends the thread and the listener.
 */
using TORVORO.Common;
using TORVORO.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace TORVORO.OIS
{
    /// <summary>
    /// IGS链接及信息获取
    /// </summary>
    public class SocketManager
    {
        #region 事件声明
        // 声明一个委托类型
        public delegate string CmdContentDelegate();

        public delegate void IgsFinishedDelegate();

        // 声明一个该委托类型的事件       
        public event CmdContentDelegate CmdContent; //事件句柄的方法列表
        public event IgsFinishedDelegate IgsFinished; //事件句柄的方法列表
        #endregion

        #region 构造方法
        /// <summary>
        /// LoadConfig runs outside the try, so a missing config key or bad port throws out of the
        /// constructor. If a delegate argument is null, that event stays empty, and the listener
        /// later fails the matching message with NullReferenceException, which it prints and
        /// survives.
        /// </summary>
        public SocketManager(CmdContentDelegate cmdContentDelegate, IgsFinishedDelegate igsFinishedDelegate)
        {

            LoadConfig();
            this.CmdContent = cmdContentDelegate;
            this.IgsFinished = igsFinishedDelegate;
            //本地IP和IGS监听端口
            IPEndPoint localPoint = new IPEndPoint(IPAddress.Any, Config.IGSLocalPort);
            if (Listener != null)
            {
                Listener = null;
            }
            //监听数据
            Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                Listener.Bind(localPoint);
                // Backlog 10 caps pending connections queued while the thread handles one. If bind
                // or listen fails, Thread stays null, so StopListening later does nothing.
                Listener.Listen(10);
                Thread = new Thread(ListenClient);
                Thread.Start();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Listener.Close();
            }
        } 
        
        #endregion

        #region 字段声明
        private Thread Thread;
        private Socket Listener;
        //声明配置文件
        private ScuConfig Config = null;
        public string type = "IGS";
        //把收到的数据包转为字符串格式的数据包
        private string RecieveBuffer = string.Empty;

        #endregion

        /// <summary>
        /// 关闭监听（目前主要用于动态显示子模块的退出，及时的清除掉监听）
        /// </summary>
        public void StopListening()
        {
            // Guarded by Thread, so a second call, or a call after a failed bind, does nothing.
            if (Thread != null)
            {
                Thread.Abort();
                Thread = null;
                Listener.Close();
            }
        }

        /// <summary>
        /// 在IGSIP和IGPort通过SOCKE，发送命令
        /// </summary>
        public bool SendMessage(string cmd)
        {
            bool flag=false;
            try
            {
                // Each call opens, uses and closes its own connection. True means only that
                // connect and send raised no exception; for example, "REPLY|1" goes out as its 7
                // UTF-8 bytes.
                IPEndPoint point = new IPEndPoint(IPAddress.Parse(Config.IGSIP), Config.IGSPORT);
                using (Socket Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    Client.Connect(point);
                    byte[] bytcmd = Encoding.UTF8.GetBytes(cmd);
                    int ret = Client.Send(bytcmd);
                    Client.Shutdown(SocketShutdown.Both);
                    Client.Close();
                }
                flag = true;
            }
            catch (Exception ex)
            {
                return flag;
            }
            return flag;
        }

        /// <summary>
        /// IGS服务端响应（）
        /// </summary>
        private void ListenClient()
        {
            while (true)
            {
                //收到前端程序发送的指令
                Socket socket = Listener.Accept();
                try
                {
                    // Makes one Receive of at most 1024 bytes per connection. A longer message, or
                    // one split across TCP segments, is compared using only that first chunk, so
                    // the exact matches below would not see the whole text.
                    byte[] buffer = new byte[1024];
                    int length = socket.Receive(buffer);
                    RecieveBuffer = Encoding.UTF8.GetString(buffer, 0, length);
                    // type is public and defaults to "IGS". Any other value makes the listener
                    // accept and close connections without replying.
                    if (type == "IGS")
                    {
                        //收到IGS端系统发送的数据包
                        if (RecieveBuffer == "REPLY|PATIENT|1")
                        {
                            //通过事件接口方式进行数据回复。
                            string str = this.CmdContent();
                            // The reply goes through SendMessage to IGSIP:IGSPORT, not back on the
                            // accepted socket.
                            SendMessage(str);
                        }
                        else
                        { 
                            if (RecieveBuffer == "REPLY|METHOD|1")
                            {
                                // continue still runs the finally block, so this socket is closed
                                // before the next Accept.
                                continue;
                            }
                            //解析pngt端发过来的值
                            if (RecieveBuffer.Contains("Offset_X"))
                            {
                                //告诉pngt收到了
                                SendMessage("REPLY|1");
                                //发送一个委托返回值
                                this.IgsFinished();
                            }
                        }


                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
                finally
                {
                    // Closes every accepted socket whatever the outcome, including after a caught
                    // exception.
                    socket.Close();
                }
            }
        }

        #region IGS系统的接口
        public void LoadConfig()
        {
            if (Config == null)
            {
                Dictionary<string, string> pairs = new Dictionary<string, string>();
                foreach (XmlNode item in XmlHelper.GetXmlNodeList(CommonHelper.GetStartDirectory() + "/Config/TORVORO_config.xml", "Root"))
                {
                    pairs.Add(item.Attributes["key"].Value, item.Attributes["value"].Value);
                }

                // Uses the same keys and parsing rules as OISServer.LoadConfig. Each SocketManager
                // keeps its own copy, read once per instance.
                Config = new ScuConfig()
                {
                    LocalAE = pairs["OISLocalAE"].ToString(),
                    RemoteAE = pairs["OISRemoteAE"].ToString(),
                    RemoteHost = pairs["OISRemoteHost"].ToString(),
                    RemotePort = int.Parse(pairs["OISRemotePort"]),
                    LocalHost = pairs["OISLocalHost"].ToString(),
                    LocalPort = int.Parse(pairs["OISLocalPort"]),
                    IGSLocalPort = int.Parse(pairs["IGSLocalPort"]),
                    IGSIP = pairs["IGSIP"].ToString(),//IGS客户端口IP
                    IGSPORT = int.Parse(pairs["IGSPORT"])//IGS客户端口端口
                };
            }        
        } 
        #endregion
    }
}
