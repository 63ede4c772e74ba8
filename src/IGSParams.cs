namespace TORVORO.OIS
{
    /// <summary>
    /// ICS installation
    /// </summary>
    public class IGSParams
    {
        /// <summary>
        /// 病人ID
        /// </summary>
        public string PatientID { get; set; } = string.Empty;

        /// <summary>
        /// 治疗单ID
        /// </summary>
        public string PlanID { get; set; } = string.Empty;

        /// <summary>
        /// 治疗ID
        /// </summary>
        public string StudyID { get; set; } = string.Empty;

        /// <summary>
        /// 扫描ID
        /// </summary>
        public string SeriesID { get; set; } = string.Empty;

        /// <summary>
        /// 影像ID
        /// </summary>
        public string InstanceID { get; set; } = string.Empty;

        /// <summary>
        /// 图像报告数据X
        /// </summary>
        public string ImagingX { get; set; } = string.Empty;

        /// <summary>
        /// 图像报告数据Y
        /// </summary>
        public string ImagingY { get; set; } = string.Empty;

        /// <summary>
        /// 图像报告数据Z
        /// </summary>
        public string ImagingZ { get; set; } = string.Empty;

        /// <summary>
        /// 上传图像的类型
        /// </summary>
        public string TYPE { get; set; } = string.Empty;
        /// <summary>
        /// 位置
        /// </summary>
        public string Site { get; set; } = string.Empty;

        /// <summary>
        /// 扫描技术
        /// </summary> 
        public string Scan { get; set; } = string.Empty;

        /// <summary>
        /// Ks电压
        /// </summary>
        public string kVp { get; set; } = string.Empty;

        /// <summary>
        /// 电流
        /// </summary>
        public string mA { get; set; } = string.Empty;

        /// <summary>
        /// 摄像时间
        /// </summary>
        public string mS { get; set; } = string.Empty;

        /// <summary>
        /// 帧率
        /// </summary>
        public string Hz { get; set; } = string.Empty;

        /// <summary>
        /// Ks电压
        /// </summary>
        public string kVp_A { get; set; } = string.Empty;

        /// <summary>
        /// 电流
        /// </summary>
        public string mA_A { get; set; } = string.Empty;

        /// <summary>
        /// 摄像时间
        /// </summary>
        public string mS_A { get; set; } = string.Empty;

        /// <summary>
        /// 帧率
        /// </summary>
        public string Hz_A { get; set; } = string.Empty;

        /// <summary>
        /// Ks电压
        /// </summary>
        public string kVp_B { get; set; } = string.Empty;

        /// <summary>
        /// 电流
        /// </summary>
        public string mA_B { get; set; } = string.Empty;

        /// <summary>
        /// 摄像时间
        /// </summary>
        public string mS_B { get; set; } = string.Empty;

        /// <summary>
        /// 帧率
        /// </summary>
        public string Hz_B { get; set; } = string.Empty;
    }

}
