using System.Collections.Generic;

namespace TORVORO.OIS
{
    /// <summary>
    /// ICS FDA510k Refcument BeamPlan to linac
    /// </summary>
    public class BeamPlanLinac
    {
        /// <summary>
        /// 治疗射束的名称。
        /// </summary>
        public string BeamName { get; set; }

        /// <summary>
        /// 治疗计划的剂量分布，在治疗标准体积下的剂量输给光源的剂量权重，如TV，100 MU。这里不用别的射线种类光源剂量输出，而用治疗标准剂量权重，是由于其它光源权重不具有剂量分布。
        /// </summary>
        public double TreatmentVolume { get; set; }

        /// <summary>
        /// 射束每次曝光的剂量跳数
        /// </summary>
        public double SpecifiedPrimaryMeterset { get; set; }

        /// <summary>
        /// 放射束的加速器靶到机架等中心距离SAD
        /// </summary>
        public string SourceAxisDistance { get; set; }

        /// <summary>
        /// 射束的类别，"TREATMENT"
        /// </summary>
        public string BeamType { get; set; }

        /// <summary>
        /// 射束在治疗顺序号
        /// </summary>
        public string BeamNumber { get; set; }

        /// <summary>
        /// 本射束用的控制表格。
        /// </summary>
        public string ReferencedToleranceTableNumber { get; set; }

        /// <summary>
        /// 治疗中RGSC对射束的模式。设为X，E等。
        /// </summary>
        public string RadiationType { get; set; }

        /// <summary>
        /// 治疗射束的类型。
        /// </summary>
        public string TreatmentDeliveryType { get; set; }

        /// <summary>
        /// 射束的总控制点数目
        /// </summary>
        public string NumberOfControlPoints { get; set; }

        /// <summary>
        /// 射束在计划列表中的顺序号，从0开始编号。
        /// </summary>
        public string ReferencedBeamNumber { get; set; }

        /// <summary>
        /// 当前射束的最终累积权重，用来做多弧时的计算用。
        /// </summary>
        public double FinalCumulativeMetersetWeight { get; set; }

        /// <summary>
        /// 治疗射束等中心的位置。
        /// </summary>
        public string IsocenterPosition { get; set; }

        /// <summary>
        /// 将治疗射束的扩展信息存储在这个类中。
        /// </summary>
        public BeamExtendedSetupInterface ExtendedSetupInterface { get; set; }

        /// <summary>
        /// 获取或设置射束的ToleranceTable
        /// </summary>
        public ToleranceTable toleranceTable { get; set; }
        /// <summary>
        /// 获取或设置FameOrigin
        /// </summary>
        public string FameOrigin { get; set; }
        /// <summary>
        /// 治疗专用床台旋转角度
        /// </summary>
        public string InclineAngle { get; set; }
        /// <summary>
        /// 获取或设置ManufacturersModelName
        /// </summary>
        public string ManufacturersModelName { get; set; }
        /// <summary>
        /// 射束中每个Angle的计划
        /// </summary>
        public List<AnglePlanContentInfoLinac> angleContentSequenceLinac = new List<AnglePlanContentInfoLinac>();
    }

    /// <summary>
    /// 射束中每个Angle的计划
    /// </summary>
    public class AnglePlanContentInfoLinac
    {
        /// <summary>
        /// 治疗射束的机架角
        /// </summary>
        public double GantryAngle { get; set; }

        /// <summary>
        /// 治疗射束的床台角
        /// </summary>
        public double PatientSupportAngle { get; set; }

        /// <summary>
        /// 治疗射束在此计划控制点的权重
        /// </summary>
        public double CumulativeMetersetWeight { get; set; }

        /// <summary>
        /// 治疗射束在此计划控制点治疗标准单位的权重。
        /// </summary>
        public double TreatmentVolume { get; set; }

        /// <summary>
        /// 光源/射束的标称能量
        /// </summary>
        public double NominalBeamEnergy { get; set; }

        /// <summary>
        /// 光源/射束的能量单位，"M"为M electron volt (MeV)
        /// </summary>
        public string NominalBeamEnergyUnit { get; set; }

        /// <summary>
        /// 机架旋转方向，"CLOCKWISE"=顺时针，"COUNTER_CLOCKWISE”=逆时针
        /// </summary>
        public string GantryRotationDirection { get; set; }

        /// <summary>
        /// 当前治疗曝光的期望剂量率
        /// </summary>
        public double DoseRateSet { get; set; }

        /// <summary>
        /// 射束定位器的角度，对于固定准直器的设备在治疗中机架角移动时的对射野保持稳定。
        /// </summary>
        public double BeamLimitingDeviceAngle { get; set; }

        /// <summary>
        /// 射束定位器旋转方向，"CLOCKWISE"=顺时针，"COUNTER_CLOCKWISE”=逆时针
        /// </summary>
        public string BeamLimitingDeviceRotationDirection { get; set; }

        /// <summary>
        /// Tabletop Vertical的病床坐标
        /// </summary>
        public double TableTopVerticalPosition { get; set; }

        /// <summary>
        /// Tabletop Longitudinal的病床坐标
        /// </summary>
        public double TableTopLongitudinalPosition { get; set; }

        /// <summary>
        /// Tabletop Lateral的病床坐标
        /// </summary>
        public double TableTopLateralPosition { get; set; }

        /// <summary>
        /// 存储每个angle的beamLimit 信息
        /// </summary>
        public List<BeamLimitingDevicePositionSequence> beamLimitingDevicePositionSequence = new List<BeamLimitingDevicePositionSequence>();
    }

    /// <summary>
    /// 存储每个angle的beamLimit 信息
    /// </summary>
    public class BeamLimitingDevicePositionSequence
    {
        /// <summary>
        /// ASYMX,ASYMY,MLCX安全参数描述类型，参考DICOM PS3.3 C.8.8.14
        /// </summary>
        public string RTBeamLimitingDeviceType { get; set; }

        /// <summary>
        /// 活动部件的位置值串用逗号分开，由安全参数类型决定，DICOM PS3.3 C.8.8.14
        /// </summary>
        public string LeafJawPositions { get; set; }
    }
}
