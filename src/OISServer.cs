/*
 * Wraps the native DICOM library behind a process-wide object. Construction reads network settings
 * from the XML config file, starts the native SCP listener on a BackgroundWorker thread, and
 * creates the receive and send folders under the start directory. The download, upload and
 * conversion methods pass their arguments straight to the Dcmtk* imports and reduce the
 * MoveResultStatus to a bool. Config is loaded once and shared with the background worker, so
 * LoadConfig must run before the worker reads it.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;
using TORVORO.Common;
using TORVORO.Helper;
using System.Xml;
using System.Collections.Generic;
using TORVORO.OIS.Data;

namespace TORVORO.OIS
{
    /// <summary>
    /// OIS服务端(设置OIS接口调用的标准方式)
    /// </summary>
    public class OISServer
    {
        //单例模式
        static readonly object syncRoot = new object();
        /// <summary>
        /// volatile together with the lock makes the double-checked test publish a fully built
        /// object. The first test skips the lock once the instance is set, and the second stops two
        /// racing threads from both constructing one.
        /// </summary>
        private static volatile OISServer instance;
        public static OISServer Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new OISServer();
                    }
                }
                return instance;
            }
        }

        //构造方法
        public OISServer()
        {
            try
            {
                LoadConfig();
                // Set before the listener starts, and BackWorker_DoWork may clear it later, so
                // true here only means the config loaded. If LoadConfig throws, the catch below
                // leaves it false and skips both the listener and the folders.
                IsInstance = true;//OISServer实例化成功
                //这个SCP的封装，将SCP的监听和SCP的动态图像响应一起起来了。
                InitSCPThread();//初始化SCP监听
                //创建Receiver目录
                if (!Directory.Exists(CommonHelper.GetStartDirectory() + "\\receive"))
                {
                    Directory.CreateDirectory(CommonHelper.GetStartDirectory() + "\\receive");
                }
                //创建Send目录
                if (!Directory.Exists(CommonHelper.GetStartDirectory() + "\\send"))
                {
                    Directory.CreateDirectory(CommonHelper.GetStartDirectory() + "\\send");
                }
            }
            catch (Exception ex)
            {

            }
        }

        private ScuConfig Config = null;

        public bool IsInstance = false;

        #region SCP监听动态图像数据
        private void InitSCPThread()//提供线程池
        {
            BackgroundWorker backWorker = new BackgroundWorker();
            //后台执行线程人口（SCP设置）
            backWorker.DoWork += new DoWorkEventHandler(BackWorker_DoWork);
            //调用后台线程执行
            backWorker.RunWorkerAsync();
        }

        //后台执行线程人口函数
        private void BackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Reads Config, which is non-null here because the constructor starts this worker
                // only after LoadConfig returned.
                OCIDLL.InitSCPThread(Config.LocalHost, Config.LocalPort, Config.LocalAE);
            }
            catch (Exception ex)
            {
                IsInstance = false;
            }
        }

        //销毁
        public void Destroy()
        {
            try
            {
                // Blocks the calling thread for one second before DestroyOCIDLL. Any exception
                // from either step is swallowed, so the caller gets no sign of failure.
                System.Threading.Thread.Sleep(1000);
                OCIDLL.DestroyOCIDLL();
            }
            catch (Exception ex)
            {

            }
        }

        //提取动态图像，目前需要通过SCU方式发起DICOM图像提取命令（Move方式）：根据SOPInstaceUID和FileType获取动态图像
        public bool DownloadDcmFile(string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title, string sOPInstanceUID, string type)
        {
            MoveResultStatus status = OCIDLL.DcmtkDownload(AE_Title, Peer_Host, Peer_Port, Peer_AE_Title, sOPInstanceUID, type);
            // Only Success maps to true. Pending and PartialSuccess (values 1 and 2) also return
            // false, as does any native code outside the enum.
            if (status == MoveResultStatus.Success)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 方法描述： 根据参考SOPInstanceUID和当前分次号下载RT剂量记录
        /// </summary>
        ///<returns></returns>
        public bool DownloadRtRecord(string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title, string sOPInstanceUID, int CurFractionNumber)
        {
            MoveResultStatus status = OCIDLL.DcmtkDownloadRtRecord(AE_Title, Peer_Host, Peer_Port, Peer_AE_Title, sOPInstanceUID, CurFractionNumber);
            if (status == MoveResultStatus.Success)
                return true;
            else
                return false;
        }

        //上传
        public bool DcmUpload(string filePathList, string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title)
        {
            MoveResultStatus status = OCIDLL.DcmtkUpload(filePathList, AE_Title, Peer_Host, Peer_Port, Peer_AE_Title);
            if (status == MoveResultStatus.Success)
                return true;
            else
                return false;
        }

        //转换格式
        public bool Dcm2Bmp(string strSrcPath, string strSavePath)
        {
            return OCIDLL.Dcm2Bmp(strSrcPath, strSavePath);
        }

        //加载OIS配置
        public void LoadConfig()
        {
            // Loads only once, so later calls keep the first Config even if the file has changed
            // since.
            if (Config == null)
            {
                Dictionary<string, string> pairs = new Dictionary<string, string>();
                foreach (XmlNode item in XmlHelper.GetXmlNodeList(CommonHelper.GetStartDirectory() + "/Config/TORVORO_config.xml", "Root"))
                {
                    // Every node under Root needs key and value attributes. A missing attribute
                    // throws NullReferenceException, and a repeated key makes Dictionary.Add throw
                    // ArgumentException.
                    pairs.Add(item.Attributes["key"].Value, item.Attributes["value"].Value);
                }

                // All nine keys must exist, or the indexer throws KeyNotFoundException. Port
                // entries must be integer text: "11112" parses to 11112, while "11112a" throws
                // FormatException. The IGRT exposure-position fields are not read here and keep
                // their ScuConfig initializer values.
                Config = new ScuConfig()
                {
                    LocalAE = pairs["OISLocalAE"].ToString(),//Pinnacle客户端名字
                    RemoteAE = pairs["OISRemoteAE"].ToString(),//PROWESS服务端名字
                    RemoteHost = pairs["OISRemoteHost"].ToString(),//PROWESS服务端IP
                    RemotePort = int.Parse(pairs["OISRemotePort"]),//PROWESS服务端端口
                    LocalHost = pairs["OISLocalHost"].ToString(),//Pinnacle客户端IP
                    LocalPort = int.Parse(pairs["OISLocalPort"]),//Pinnacle客户端端口
                    IGSLocalPort = int.Parse(pairs["IGSLocalPort"]),//IGS服务端端口
                    IGSIP = pairs["IGSIP"].ToString(),//IGS客户端口IP
                    IGSPORT = int.Parse(pairs["IGSPORT"])//IGS客户端口端口
                };
            }
        }
        #endregion
    }
}
