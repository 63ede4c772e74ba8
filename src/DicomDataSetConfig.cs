using System.Collections.Generic;


namespace TORVORO.OIS
{
    /// <summary>
    /// 修改Dicom的信息，请参考RTPlan, 这是相应的映射关系； 如果coll Rt struct请在MachineInfoConfigData添加
    /// </summary>
    public class DicomDataSetConfig
    {
        /// <summary>
        /// (0002,0012) 请详见：http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.12.2.html
        /// </summary>
        public FileMetaInfoData fileMetaInfoData = new FileMetaInfoData();

        /// <summary>
        /// (0008) 请详见：http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.7.html
        /// </summary>
        public DescriptiveInfoConfigData descriptiveInfoConfigData = new DescriptiveInfoConfigData();

        /// <summary>
        /// (0010) 请详见：http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.7.html
        /// </summary>
        public PatientInfoConfigData patientInfoConfigData = new PatientInfoConfigData();

        /// <summary>
        /// (0020) 请详见：http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.7.html
        /// </summary>
        public StudyInfoConfigData studyInfoConfigData = new StudyInfoConfigData();

        /// <summary>
        /// (0008) 请详见：http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.8.8.html; 如果coll Rt struct请在MachineInfoConfigData添加
        /// </summary>
        public MachineInfoConfigData machineInfoConfigData = new MachineInfoConfigData();

        /// <summary>
        /// (3006, 20A0) 请详见： http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.8.8.8.html
        /// </summary>
        public OtherContentInfo otherContentInfo = new OtherContentInfo();

        /// <summary>
        /// 这是用来修改Rt Plan的，如果Move collimator的话，请采用这开; (3006,0080) 请详见：
        /// BeamPlanSequence: http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.8.8.6.html
        /// ControlPointSequence: http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.8.8.14.html
        /// </summary>
        public List<BeamPlan> beamPlanSequence = new List<BeamPlan>();

        /// <summary>
        /// 这是用来修改Rt Plan的，如果Move collimator的话，请采用这开; (3006,0080) 请详见：
        /// BeamPlanSequence: http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.8.8.6.html
        /// ControlPointSequence: http://dicom.nema.org/medical/dicom/current/output/chtml/part03/sect_C.8.8.14.html
        /// </summary>
        public List<BeamPlanLinac> beamPlanLinacSequence = new List<BeamPlanLinac>();

        /// <summary>
        /// 针对QA，它实在Rt Plan里面添加，其映射关系如下BeamPlanSequence.LocalToleranceTableSequence; 权限为读
        /// </summary>
        public LocalToleranceTable localToleranceTable = new LocalToleranceTable();
    }

    /// <summary>
    /// 针对Dicom的(0002, 12)的相标记实现， 这是用来修改Rt Plan FileMetaInfo; 权限为读
    /// </summary>
    public class FileMetaInfoData
    {
        /// <summary>
        /// (0002,0012) 唯一标识符UID是为了在全世界范围内标识设备
        /// </summary>
        public string ImplementationClassUID { get; set; }

        /// <summary>
        /// (0002,0013) 设备制造商
        /// </summary>
        public string ImplementationVersionName { get; set; }


    }
    /// <summary>
    /// 针对Dicom的(0008)的相标记实现， 这是用来修改Rt Plan Descriptive Info; 权限为读
    /// </summary>
    public class DescriptiveInfoConfigData
    {
        /// <summary>
        /// (0008,0005)	所有后续的文本值要选用的编码。
        /// </summary>
        public string SpecificCharacterSet { get; set; }

        /// <summary>
        /// (0008,0020)	Study开始的UT0时间.Study Date
        /// </summary>
        public string StudyDate { get; set; }

        /// <summary>
        /// (0008,0030)	Study开始的UT0时间.Study Time
        /// </summary>
        public string StudyTime { get; set; }

        /// <summary>
        /// (0008,0070)	生成数据的设备供应商。
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// (0008,0090)	发出此成像服务请求的学员姓名
        /// </summary>
        public string ReferringPhysiciansName { get; set; }

        /// <summary>
        /// (0008,103E)	系列描述。
        /// </summary>
        public string SeriesDescription { get; set; }

        /// <summary>
        /// (0008,1090)	提供数据设备的型号名称。
        /// </summary>
        public string ManufacturersModelName { get; set; }

        /// <summary>
        /// (0008,0018)	由此设施使用的UT0。这是STRUCTURE SET 的SOP_INSTANCE_UID
        /// </summary>
        public string StructSopInstanceUID { get; set; }

    }

    /// <summary>
    /// 针对Dicom的(0010)的相标记实现， 这是用来修改Rt Plan Descriptive Info; 权限为读
    /// </summary>
    public class PatientInfoConfigData
    {
        /// <summary>
        /// (0010,0010)	病人全名 Patient's Name
        /// </summary>
        public string PatientsName { get; set; }

        /// <summary>
        /// (0010,0020)	医院病人ID.
        /// </summary>
        public string PatientID { get; set; }

        /// <summary>
        /// (0010,0030)	病人出生时间.
        /// </summary>
        public string PatientsBirthDate { get; set; }

        /// <summary>
        /// (0010,0032)	病人出生时间.
        /// </summary>
        public string PatientsBirthTime { get; set; }

        /// <summary>
        /// (0010,0040)	病人的性别信息，这个参数已经启用新格式了,请注意.
        /// </summary>
        public string PatientsSex { get; set; }

        /// <summary>
        /// (3003,0011)	用于target的Collimator of Tolerance .
        /// </summary>
        public string CollimatorTolerence { get; set; }

        /// <summary>
        /// (3003,0012)	用于target的gantry angle of Tolerance .
        /// </summary>
        public string SwingangleTolerence { get; set; }

        /// <summary>
        /// (3003,0013)	用于target的couch vertical position of Tolerance .
        /// </summary>
        public string CouchRegistrationVert { get; set; }

        /// <summary>
        /// (3003,0014)	用于target的couch longitudinal position of Tolerance .
        /// </summary>
        public string CouchRegistrationLong { get; set; }

        /// <summary>
        /// (3003,0015)	用于target的couch lateral position of Tolerance .
        /// </summary>
        public string CouchRegistrationLat { get; set; }

        /// <summary>
        /// (3003,0016)	病人原点.
        /// </summary>
        public string PatientOrigin { get; set; }

        /// <summary>
        /// (3003,0022)	头架.
        /// </summary>
        public string HeadFrame { get; set; }

        /// <summary>
        /// (3003,0024)	治疗部位.
        /// </summary>
        public string TreatmentSites { get; set; }

        /// <summary>
        /// (3003,0025)	病人体位.
        /// </summary>
        public string PatientPosition { get; set; }

        /// <summary>
        /// (3003,0017)	固定装置类型.
        /// </summary>
        public string FixationDeviceType { get; set; }

        /// <summary>
        /// (3003,0026)	摆位技术描述.
        /// </summary>
        public string SetupTechniqueDescription { get; set; }
    }

    /// <summary>
    /// 针对Dicom的(0020)的相标记实现， 这是用来修改Rt Plan Descriptive Info; 权限为读
    /// </summary>
    public class StudyInfoConfigData
    {
        /// <summary>
        /// (0020,000D)	最高层次的计划文件的流水号.
        /// </summary>
        public string StudyInstanceUID { get; set; }

        /// <summary>
        /// (0020,000E)	明确的角度，为每个Campaign提供参考.
        /// </summary>
        public string SeriesInstanceUID { get; set; }

        /// <summary>
        /// (0020,0010)	Study ID.
        /// </summary>
        public string StudyID { get; set; }

        /// <summary>
        /// (0020,0011)	理论上是物理的系列数.
        /// </summary>
        public string SeriesNumber { get; set; }

        /// <summary>
        /// (0020,0013)	这是SOP实例内的当前图像的数量.
        /// </summary>
        public string InstanceNumber { get; set; }
    }

    /// <summary>
    /// 针对Dicom的(0008)的相标记实现， 这是用来修改Rt Plan Descriptive Info; 权限为读
    /// </summary>
    public class MachineInfoConfigData
    {
        /// <summary>
        /// (0300,0002)	计划的用户定义名称.
        /// </summary>
        public string RTPlanName { get; set; }

        /// <summary>
        /// (300A,0002)	这是剂量单位选择-典型值"MONITOR UNIT" or "MINUTE".
        /// </summary>
        public string PrimaryDosimeterUnit { get; set; }

        /// <summary>
        /// (0008,1150)	引用此计划的证书类.
        /// </summary>
        public string ReferencedSOPClassUID { get; set; }

        /// <summary>
        /// (0008,1155)	引用此计划的证书类的到具体实例.
        /// </summary>
        public string ReferencedSOPInstanceUID { get; set; }

        /// <summary>
        /// (0008, 0080)	可用的RT治疗装置列表.
        /// </summary>
        public List<MachineSequence> machineSequences = new List<MachineSequence>();
    }

    /// <summary>
    /// 针对Dicom的(0008)的相标记实现， 这是用来修改Rt Plan Descriptive Info; 权限为读
    /// </summary>
    public class MachineSequence
    {
        /// <summary>
        /// (0008,0080)	提供数据设备的型号名称.
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// (0008,0080)	机构名称.
        /// </summary>
        public string InstitutionName { get; set; }

        /// <summary>
        /// (0008,1090)	提供数据设备的型号名称.
        /// </summary>
        public string ManufacturersModelName { get; set; }

        /// <summary>
        /// (0018,1000)	制造商的设备制造工厂的序列号.设备的序列号。
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// (300A,0002)	可用的RT治疗装置列表.
        /// </summary>
        public string TreatmentMachineName { get; set; }
    }

    /// <summary>
    /// 针对Dicom的(3006, 20A0)的相标记实现， 这是用来修改Rt Plan Descriptive Info; 权限为读
    /// </summary>
    public class OtherContentInfo
    {
        /// <summary>
        /// 组的数量的组对象，通常总是只有1和设置为 "1".
        /// </summary>
        public string FractionGroupNumber { get; set; }

        /// <summary>
        /// (300C, 0022)	通过Fraction numbers计划ROI用的.
        /// </summary>
        public string ReferencedFractionNumber { get; set; }
    }
}
