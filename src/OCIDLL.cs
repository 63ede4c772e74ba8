/*
 * Declares the managed entry points into the native OCIDLL.dll and the value types that cross that
 * boundary. Every extern method is bound with the cdecl convention, so the native exports must use
 * cdecl to keep the stack balanced after each call. The transfer calls return MoveResultStatus,
 * whose members take the implicit values 0 to 16 in declaration order, and callers compare the
 * returned number against those values. A CallbackFun delegate handed to RegisterCallBack is the
 * only route shown by which native code calls into managed code.
 */
using System;
using System.Resources;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using TORVORO.Common;
using TORVORO.Helper;

namespace TORVORO.OIS
{
    #region OCIDLL封装类
    public class OCIDLL
    {
        //通过回调函数返回相应的指令字符
        #region OIS的动态库的相应接口封装
        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //测试是否接入正常
        public extern static int add(int a, int b);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //SCP初始化过程（放到另外一个线程中）
        public static extern void InitialSCPThread(string LocalHost, int LocalPort, string AE_Title);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //SCP初始化过程（建议放到某个线程中）
        public static extern void InitSCPThread(string LocalHost, int LocalPort, string AE_Title);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //通讯初始化配置
        public static extern void InitOCIDLL(string LocalHost, int LocalPort, string AE_Title);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //重新检测网络
        public static extern void RestartDectectNetwork();

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //销毁（任何线程中）
        public static extern void DestroyOCIDLL();

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//直接上传过程（最新版本中有误，请参考Dcmtk方式）
        public static extern MoveResultStatus DcmUpload(string filePaths, string AE_Title, string Peer_Host,int Peer_Port, string Peer_AE_Title);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//通过Dcmtk方式进行动态图像文件上传
        public static extern MoveResultStatus DcmtkUpload(string filePaths, string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title);


        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        //通过iID，进行图像提取，目前用于RTImage或RTPlan Record提取（Move方式）
        public static extern MoveResultStatus DcmDownload(string AE_Title, string Peer_Host,int Peer_Port, string Peer_AE_Title, string SOPInstanceUID, string FileType);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)] //通过iID，进行图像提取，目前用于RTImage提取（Move方式）
        public static extern MoveResultStatus DcmtkDownload(string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title, string SOPInstanceUID, string FileType);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//格式转换。
        public static extern bool Dcm2Bmp(string strSrcPath,string strSavePath);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//回调函数的注册
        public static extern void RegisterCallBack(CallbackFun callbackFun);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//检测与SCP是否连通
        public static extern bool IsUnobstructedToSCP(string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title);
        #endregion

        #region RTRecord专用接口
        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//TreatFinished之后，提取RT剂量记录信息（DICOM）
        public static extern MoveResultStatus DcmDownloadRtRecord(string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title, string RefSOPInstanceUID, int CurFractionNumber);

        [DllImport("OCIDLL.dll", CallingConvention = CallingConvention.Cdecl)]//TreatFinished之后，提取RT剂量记录信息（DICOM）                                                                       
        public static extern MoveResultStatus DcmtkDownloadRtRecord(string AE_Title, string Peer_Host, int Peer_Port, string Peer_AE_Title, string RefSOPInstanceUID, int CurFractionNumber);
        #endregion

    }
    #endregion

    /// <summary>
    /// Takes one string argument per native call, which arrives as a managed string built by the
    /// default marshaller.
    /// </summary>
    public delegate void CallbackFun(string funcName);

    #region MoveResultStatus枚举状态列表
    /// <summary>
    /// Any integer the native side returns is accepted, even outside 0–16. Such a value compares
    /// unequal to every member, so an equality test against Success treats it as failure.
    /// </summary>
    public enum MoveResultStatus  //发送分为两个通道（第一步传输的发送状态），第二步摆位命令的发送成功状态。硬件设备收到摆位命令是第三步。
    {
        Success,                          //0成功（原始move图像文件传送和RT剂量记录传送：扫描方式的选择和具体的实现方法调用）
        Pending,                          //1掉用方法成功，但等待发送成功
        PartialSuccess,                   //2掉用方法成功，但部分发送成功
        Failed,                           //3发送失败
        Failed_InitNetwork,               //4init网络失败 
        Failed_NegotiateAssociation,      //5Associate协商标准失败                 
        Failed_FindUncompressedPC,        //6未找到非压缩的传输参数
        Refused_OutOfResourcesNumberOfMatches,   //7资源不足
        Refused_OutOfResourcesSubOperations,    //8资源不足
        Failed_SOPClassNotSupported,            //9不支持的SOP类型

        Failed_MoveDestinationUnknown,        //10未知目标
        Failed_IdentifierDoesNotMatchSOPClass,   //11
        Cancel_SubOperationsTerminatedDueToCancelIndication, //12终止
        Warning_SubOperationsCompleteOneOrMoreFailures,      //13失败
        Failed_UnableToProcess,    //14失败

        Bad_Result,      //15发送的RefSIID的格式有错误（不是1.2.840.113704.7.1.0.6760.1547822490.8070或者ABC.1.2.840.113704.7.1.0.6760.1547822490.8070.5100.2.7.3.25）
        UnKnow,          //16未知
    }
    #endregion

    #region Scan枚举类型
    [Serializable]
    public enum Scan
    {
        FF,              //FF代表Full Fan(全扇形扫描)
        HF               //HF代表Half Fan(半扇形扫描)
    }
    #endregion
}
