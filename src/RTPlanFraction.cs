using System.Collections.Generic;

namespace TORVORO.OIS
{
    /// <summary>
    /// ICS IGSRT Refcument BeamPlan to Fraction
    /// </summary>
    public class BeamPlan
    {
        /// <summary>
        /// 计划中治疗射束的用户定义的名称。对应于IGS-XB宏SetBeamName。
        /// </summary>
        public string BeamName { get; set; }


        /// <summary>
        /// 射束中首个AnglePlanContentInfo中的GantryAngle值。同时也对应于IGS-XB宏SetLaserAngle的optglvalue2项。
        /// </summary>
        public double Angle1 { get; set; }

        /// <summary>
        /// 当前射束最后的AnglePlanContentInfo中的GantryAngle值。
        /// </summary>
        public double Angle2 { get; set; }

        /// <summary>
        /// 射束治疗所用的时间，单位秒。对应于IGS-XB宏SetDeliveryTimeLimit。
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// 射束每次曝光的单跳。对应于IGS-XB宏SetDose的optdose2项。
        /// </summary>
        public double SpecifiedPrimaryMeterset { get; set; }

        /// <summary>
        /// 射束的X线靶到机架等中心的距离。
        /// </summary>
        public string SourceAxisDistance { get; set; }

        /// <summary>
        /// 治疗射束的类型，TREATMENT代表治疗计划射束。
        /// </summary>
        public string BeamType { get; set; }

        /// <summary>
        /// 治疗中要求的顺序号。
        /// </summary>
        public string BeamNumber { get; set; }

        /// <summary>
        /// 本射束用的容许检查表格。ToleranceTableLocal.xml文件里面的Structure Set Label属性值。
        /// </summary>
        public string ReferencedToleranceTableNumber { get; set; }

        /// <summary>
        /// 射线类型X."IGS_X".
        /// </summary>
        public string RadiationType { get; set; }

        /// <summary>
        /// 本射束的治疗模式，ARC，sXMLC，sQMLC，DQMLC。
        /// </summary>
        public string TreatmentDeliveryType { get; set; }

        /// <summary>
        /// 射束的总控制点数目
        /// </summary>
        public string NumberOfControlPoints { get; set; }

        /// <summary>
        /// 摆动角度
        /// </summary>
        public string SwingAngle { get; set; }

        /// <summary>
        /// 碰撞检测
        /// </summary>
        public string CollisionCheck { get; set; }

        /// <summary>
        /// 准直器直径
        /// </summary>
        public string CollimatorDiameter { get; set; }

        /// <summary>
        /// 射束在计划列表中的顺序号，从0开始编号。
        /// </summary>
        public string ReferencedBeamNumber { get; set; }

        /// <summary>
        /// 当前射束的最终累积权重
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
        /// 治疗专用床台旋转角度
        /// </summary> 
        public string InclineAngle { get; set; }

        /// <summary>
        /// 治疗射束的孔径，矫正杆头单元的剂量分布用。
        /// </summary>
        public string CollimatorDiameter1 { get; set; }

        /// <summary>
        /// 机架、床台和射束安全参数在计划中打包的类别。
        /// </summary>
        public string PrivateCreator { get; set; }

        /// <summary>
        /// This angle is kept as raw text, with no number parsing. An empty or null value passes
        /// through unchanged.
        /// </summary>
        public string SwitchingStartAngle { get; set; }

        /// <summary>
        /// This is stored as a string like SwitchingStartAngle. No ordering between the start and
        /// stop angles is enforced here.
        /// </summary>
        public string SwitchingStopAngle { get; set; }

        /// <summary>
        /// This is opaque string data carried with the beam. Nothing in this class reads or
        /// validates it.
        /// </summary>
        public string ClearanceLevel5 { get; set; }

        /// <summary>
        /// 计划要求的光源特性，"X"表示X束，"E"表示电子束。
        /// </summary>
        public string BeamEnergyType { get; set; }

        /// <summary>
        /// 1为允许切换计划执行、0为不允许
        /// </summary>
        public string SwitchingEnable { get; set; }

        /// <summary>
        /// The pitch angle is held as a string, so callers must parse it themselves and deal with
        /// empty input.
        /// </summary>
        public string FixationDevicePitchAngle { get; set; }

        /// <summary>
        /// origin
        /// </summary>
        public string FameOrigin { get; set; }
        /// <summary>
        /// 获取或设置ManufacturersModelName
        /// </summary>
        public string ManufacturersModelName { get; set; }
        /// <summary>
        /// 治疗时长
        /// </summary>
        public double DurationOfTreatment { get; set; } = 0;
        /// <summary>
        /// 射束中每个Angle的计划
        /// ExposureSequence
        /// </summary>
        public List<AnglePlanContentInfo> angleContentSequence = new List<AnglePlanContentInfo>();
        /// <summary>
        /// 是否曝光成功
        /// </summary>
        public bool IsCompleted { get; set; } = false;
    }

    /// <summary>
    /// 射束中每个Angle的计划,ExposureSequence
    /// </summary>
    public class AnglePlanContentInfo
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
        /// 光源/射束的标称能量
        /// </summary>
        public double NominalBeamEnergy { get; set; }

        /// <summary>
        /// 光源/射束的能量单位，"M"为MV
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
    }

    /// <summary>
    /// Refcument BeamPlan 中 toleranceTable info
    /// </summary>
    public class ToleranceTable
    {
        /// <summary>
        /// This is a plain double, unlike the GantryAngleTolerance class of the same name in
        /// LocalToleranceTable. When it is never assigned it reads 0, and it has no min or max
        /// range.
        /// </summary>
        public double GantryAngleTolerance { get; set; }
    }
}
