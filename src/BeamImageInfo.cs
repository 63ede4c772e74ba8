namespace TORVORO.OIS
{
    /// <summary>
    /// This is ImageryData params
    /// </summary>
    public class BeamImageInfo
    {
        /// <summary>
        /// 获取或设置PatientID
        /// </summary>
        public string PatientID { get; set; }

        /// <summary>
        /// 获取或设置PlanID
        /// </summary>
        public string PlanID { get; set; }

        /// <summary>
        /// 获取或设置StudyID
        /// </summary>
        public string StudyID { get; set; }

        /// <summary>
        /// 获取或设置SeriesID
        /// </summary>
        public string SeriesID { get; set; }

        /// <summary>
        /// 获取或设置InstanceID
        /// </summary>
        public string InstanceID { get; set; }

        /// <summary>
        /// 获取或设置ImagingX
        /// </summary>
        public double ImagingX { get; set; }
        /// <summary>
        /// 获取或设置ImagingY
        /// </summary>
        public double ImagingY { get; set; }
        /// <summary>
        /// 获取或设置ImagingZ
        /// </summary>
        public double ImagingZ { get; set; }
        /// <summary>
        /// 获取或设置OpName
        /// </summary>
        public string OpName { get; set; }
        /// <summary>
        /// 获取或设置Fraction
        /// </summary>
        public string Fraction { get; set; }
        /// <summary>
        /// 上传图像的类型
        /// </summary>
        public string TYPE { get; set; }
    }
}
