/*
 * Holds a cached snapshot of one treatment plan run and its beams in a shape XmlSerializer can
 * write and read back. TempPlan is the root element, and each TempBeam becomes an item of its
 * Beams list. The serializer sees only public properties, so the private fields and private
 * auto-properties serve purely as their storage. Both classes rely on the implicit public
 * parameterless constructor that deserialization needs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TORVORO.OIS.Data
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class TempPlan
    {

        private string planInstanceUID;

        private bool completePartialSession;

        /// <summary>
        /// A private auto-property used as backing storage. XmlSerializer skips private members, so
        /// this value travels in XML only through ScheduledActivitySer.
        /// </summary>
        private uint scheduledActivitySer { get; set; }
        /// <summary>
        /// 治疗模式
        /// </summary>
        private string trainingMode { get; set; }
        /// <summary>
        /// 当前治疗计划的射野集合
        /// </summary>
        private List<TempBeam> beams { get; set; } = new List<TempBeam>();
        /// <summary>
        /// 该缓存数据属于哪次治疗计划
        /// </summary>
        public string PlanInstanceUID
        {
            get { return planInstanceUID; }
            set { planInstanceUID = value; }
        }
        /// <summary>
        /// 完成本次治疗计划？
        /// </summary>
        public bool CompletePartialSession
        {
            get { return completePartialSession; }
            set { completePartialSession = value; }
        }
        /// <summary>
        /// 当前是第几次治疗
        /// </summary>
        public int CurrentFraction
        {
            get { return currentFraction; }
            set { currentFraction = value; }
        }
        private int currentFraction;
        public uint ScheduledActivitySer
        {
            get { return scheduledActivitySer; }
            set { scheduledActivitySer = value; }
        }
        public string TrainingMode
        {
            get{return trainingMode;}
            set{trainingMode=value;}
        }
        public List<TempBeam> Beams
        {
            get { return beams; }
            set { beams = value; }
        }
    }

    /// <summary>
    /// Holds one beam of the cached plan. Angle and the three couch coordinates are kept as raw
    /// strings, so nothing here parses them or checks their range.
    /// </summary>
    public class TempBeam
    {
        private string beamNumber;
        private string angle;
        /// <summary>
        /// CureDuration and PlanDuration are plain doubles; this class enforces no unit or bound on
        /// them.
        /// </summary>
        private double cureDuration;
        private double planDuration;
        /// <summary>
        /// 光子分离 床控坐标的纬度坐标 量
        /// </summary>
        private string lat;
        /// <summary>
        ///  光子分离 床控坐标的经度坐标 量
        /// </summary>
        private string lng;
        /// <summary>
        ///  光子分离 床控坐标的垂直量 量
        /// </summary>
        private string vrt;

        public string BeamNumber
        {
            get { return beamNumber; }
            set { beamNumber = value; }
        }
        public string Angle
        {
            get { return angle; }
            set { angle = value; }
        }
        public double CureDuration
        {
            get { return cureDuration; }
            set { cureDuration = value; }
        }
        public double PlanDuration
        {
            get { return planDuration; }
            set { planDuration = value; }
        }
        public string Lat
        {
            get { return lat; }
            set { lat = value; }
        }
        public string Lng
        {
            get { return lng; }
            set { lng = value; }
        }
        public string Vrt
        {
            get { return vrt; }
            set { vrt = value; }
        }
    }
}
