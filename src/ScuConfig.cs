using System;

namespace TORVORO.OIS
{
    /// <summary>
    /// Field initializers are the defaults. Both LoadConfig methods set only the nine connection
    /// fields, so the IGRT position fields below keep these values in the loaders shown.
    /// </summary>
    [Serializable]
    public class ScuConfig
    {
        /// <summary>
        /// 本地AE
        /// </summary>
        public string LocalAE = "OCIDLL";
        /// <summary>
        /// 远程AE
        /// </summary>
        public string RemoteAE = "PROWESS";
        /// <summary>
        /// 远程IP
        /// </summary>
        public string RemoteHost = "192.168.99.194";
        /// <summary>
        /// 远程端口
        /// </summary>
        public int RemotePort = 2204;
        /// <summary>
        /// 本机IP
        /// </summary>
        public string LocalHost = "192.168.99.91";
        /// <summary>
        /// 本机端口
        /// </summary>
        public int LocalPort = 11111;
        /// <summary>
        /// IGS协议，及C++DLL程序用到本机监听端口
        /// </summary>
        public int IGSLocalPort=33333;
        /// <summary>
        /// IGS协议，及IGS 剂量验证系统进行监听的IP
        /// </summary>
        public string IGSIP = "127.0.0.1";
        /// <summary>
        /// IGS协议，IGS 剂量验证系统进行监听的端口
        /// </summary>
        public int IGSPORT = 55555;

        //*********************THERAPY SIMULATOR CONFIGURATION.txt**************
        /// <summary>
        /// 初始化头颈光子曝光位置：头颈光子治疗位置的地板纬度坐标
        /// </summary>
        public double HeadIGRTInitialExposurePositionLatitude = 0;
        /// <summary>
        /// 初始化头颈光子曝光位置：头颈光子治疗位置的地板经度坐标
        /// </summary>
        public double HeadIGRTInitialExposurePositionLngtitude = 0;
        /// <summary>
        /// 初始化头颈光子曝光位置：头颈光子治疗位置的垂直向上距离
        /// </summary>
        public double HeadIGRTInitialExposurePositionVertical = 0;
        /// <summary>
        /// 体部曝光位置（头颈、体部分离开的方法）：体部光子治疗位置的地板纬度坐标
        /// </summary>
        public double BodyIGRTInitialExposurePositionLatitude = 7.3;
        /// <summary>
        /// 体部曝光位置（头颈、体部分离开的方法）：体部光子治疗位置的地板经度坐标
        /// </summary>
        public double BodyIGRTInitialExposurePositionLngtitude = 60.82;
        /// <summary>
        /// 体部曝光位置（头颈、体部分离开的方法）：体部光子治疗位置的垂直向上距离
        /// </summary>
        public double BodyIGRTInitialExposurePositionVertical = 1201.09;
    }
}
