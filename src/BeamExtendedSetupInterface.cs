using System;

using System.Xml.Serialization;

namespace TORVORO.OIS
{
    /// <summary>
    /// class name: ExtendedSetupInterface to corresspomding xml
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "ExtendedSetupInterface")]
    public class BeamExtendedSetupInterface
    {
        /// <summary>
        /// Store相对于Isocenter（等中心）的偏差值信息，以毫米为单位 
        /// </summary>
        public PatientOrigin PatientOrigin { get; set; }

        /// <summary>
        /// Store图像系统（Cone beam等）的参数及等中心偏差值信息
        /// </summary>
        public IGSProtocol Protocol { get; set; }

        /// <summary>
        /// /Store治疗附加信息
        /// </summary>
        public TreatmentInfo TreatmentInfo { get; set; }

        /// <summary>
        /// Store实时监控标识器（IR等）
        /// </summary>
        public RealTimeImageProtocol RealTimeImageProtocol { get; set; }
    }

    /// <summary>
    /// Store相对于Isocenter（等中心）的偏差值信息，以毫米为单位 
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "PatientOrigin")]
    public class PatientOrigin
    {
        /// <summary>
        /// X轴方向偏差值
        /// </summary>
        public float X { get; set; }
        /// <summary>
        /// Y轴方向偏差值
        /// </summary>
        public float Y { get; set; }
        /// <summary>
        /// Z轴方向偏差值
        /// </summary>
        public float Z { get; set; }
    }

    /// <summary>
    /// Store图像系统（Cone beam等）的参数及等中心偏差值信息
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Protocol")]
    public class IGSProtocol
    {
        /// <summary>
        /// 获取或设置ProtocolName，协议名(每次成像需要填写协议名，方便离线查看)。
        /// </summary>
        [XmlAttribute(AttributeName = "ProtocolName")]
        public string ProtocolName { get; set; }

        /// <summary>
        /// 获取或设置Type
        /// </summary>
        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }

        /// <summary>
        /// 扫描方式
        /// </summary>
        [XmlAttribute(AttributeName = "Scan")]
        public string Scan { get; set; }
        /// <summary>
        /// X-ray球管的管电压，直接影响到X线的穿透能力及对比度，kvp大，X光的穿透能力强，影像的曝光度下降。
        /// </summary>
        [XmlAttribute(AttributeName = "kVp")]
        public string kVp { get; set; }

        /// <summary>
        /// X-ray球管所产生的流经管内的电流强弱，直接影响影像的黑度，mA值越大，X-ray产生的累计量越大，则影像越黑，影像质量越好，但受检者 受到最大射线量也越大，增大了对病人的伤害。
        /// </summary>
        [XmlAttribute(AttributeName = "mA")]
        public string mA { get; set; }

        /// <summary>
        /// X-ray强度与曝光时间的乘积
        /// </summary>
        [XmlAttribute(AttributeName = "mS")]
        public string ms { get; set; }

        /// <summary>
        /// 每秒帧数，只有连续成像（RealTimeIGRT）才可以提供此参数，每个PORT的帧率一般为3帧/秒。
        /// </summary>
        [XmlAttribute(AttributeName = "Hz")]
        public string Hz { get; set; }
    }

    /// <summary>
    /// 治疗附加信息
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "TreatmentInfo")]
    public class TreatmentInfo
    {
        /// <summary>
        /// 提供校正机械误差服务的计划的型号名称
        /// </summary>
        [XmlAttribute(AttributeName = "QAModel")]
        public string QAModel { get; set; }
        /// <summary>
        /// PORTAL IMAGING开始时等不同环节治疗的次数（例如放疗科第一次治疗时此参数为1）
        /// </summary>
        [XmlAttribute(AttributeName = "CurrentFractionNo")]
        public string CurrentFractionNo { get; set; }
        /// <summary>
        /// 呼吸门控/呼吸频率检测和控制系统（RGSC）是否使用的状态 
        /// </summary>
        [XmlAttribute(AttributeName = "GatedRT")]
        public string GatedRT { get; set; }

        /// <summary>
        /// 呼吸门控/加速器信息交互的方式，门控中心通过此参数提示加速器出束的方式 
        /// </summary>
        [XmlAttribute(AttributeName = "GatedRTInstruction")]
        public string GatedRTInstruction { get; set; }

        /// <summary>
        /// 是否使用实时监控标识器（IR等）及图像系统（Cone beam）
        /// </summary>
        [XmlAttribute(AttributeName = "RealTimeIGRT")]
        public string RealTimeIGRT { get; set; }

        /// <summary>
        /// Store是否进行过碰撞检测的测试
        /// </summary>
        [XmlAttribute(AttributeName = "CompletedCollisionCheck")]
        public string CompletedCollisionCheck { get; set; }

    }

    /// <summary>
    /// 实时监控标识器（IR等）需一起进行治疗特殊设置的信息，启动治疗过程中使用IR，进行实时所需要的初始数据，成像系统的参数请填写在协议中
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "RealTimeImageProtocol")]
    public class RealTimeImageProtocol
    {
        /// <summary>
        /// 协议名(每次成像需要填写协议名，方便离线查看)
        /// </summary>
        [XmlAttribute(AttributeName = "ProtocolName")]
        public string ProtocolName { get; set; }

        /// <summary>
        /// 用户选择扫描部位，下拉菜单中可调用扫描部位
        /// </summary>
        [XmlAttribute(AttributeName = "Site")]
        public string Site { get; set; }

        /// <summary>
        /// X-ray球管的管电压，直接影响到X线的穿透能力及对比度，kvp大，X光的穿透能力强，影像的曝光度下降。
        /// </summary>
        [XmlAttribute(AttributeName = "kVp")]
        public string kVp { get; set; }

        /// <summary>
        /// X-ray球管所产生的流经管内的电流强弱，直接影响影像的黑度，mA值越大，X-ray产生的累计量越大，则影像越黑，影像质量越好，但受检者 受到最大射线量也越大，增大了对病人的伤害。
        /// </summary>
        [XmlAttribute(AttributeName = "mA")]
        public string mA { get; set; }

        /// <summary>
        /// X-ray强度与曝光时间的乘积
        /// </summary>
        [XmlAttribute(AttributeName = "mS")]
        public string ms { get; set; }
    }
}
