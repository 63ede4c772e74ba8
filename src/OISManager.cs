/*
 * Runs one treatment session against an OIS. It checks that the DICOM peer is reachable, then
 * opens the scheduled patient through the connectivity interface. It downloads the RT plan, the
 * treatment summary record and the patient photo into the receive folder, plus the earlier RT
 * records when completing a partially treated plan, and parses them into plan, beam and fraction
 * state. Beams are cached in a DataTable that SetTreatActualValue updates during delivery, while
 * TempPlan.xml mirrors the delivered beams on disk. GenerateFile hands the cache to the DICOM
 * writers, and ClosePatient uploads the send folder, reports the status and clears the shared
 * state. A TempPlan.xml left by a session that never closed makes the next OISInterFaceWorkFlow
 * finish that session first.
 */
using Dicom;
using Dicom.Codec;
using Dicom.Data;
using Microsoft.VisualBasic;
using Microsoft.Win32.SafeHandles;
using ProwessConnector;
using TORVORO.Common;
using TORVORO.Helper;
using TORVORO.Model;
using TORVORO.OIS.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.IO;

namespace TORVORO.OIS
{
    /// <summary>
    /// Holds all session state for one patient at a time. Both the static Instance and direct
    /// construction work, and each construction reloads the config and registers the DICOM codecs
    /// and dictionaries again.
    /// </summary>
    public class OisManager
    {
        /// <summary>
        /// Connectivity interface used for Init, OpenPatient and RecordPatient; Init and
        /// OpenPatient report their results through ref parameters.
        /// </summary>
        private Interface _ConectivityInterface = new Interface();
        /// <summary>
        /// -1 means not yet initialised, so the first OpenPatient runs Init. 0 means success and
        /// stays 0, so later opens skip Init. OpenPatient sets 2 when the patient response is
        /// empty.
        /// </summary>
        private short _RetStatus = -1;                                              //OpenPatient时返回状态信息
        private OISServer _OISServer;                                               //OIS与RGS通讯
        public ScuConfig _Config;                                                   //配置文件类
        /// <summary>
        /// Absolute path ending in a backslash, so file names are appended directly. Every
        /// DownLoadPlan empties this folder first.
        /// </summary>
        private string _ReceivePath = CommonHelper.GetStartDirectory() + "\\receive\\";        //与OIS通讯的接收地址
        /// <summary>
        /// ClosePatient uploads every file found in this folder.
        /// </summary>
        private string _SendPath = CommonHelper.GetStartDirectory() + "\\send\\";               //与OIS通讯的发送地址
        public bool _IsOpenedPatient = false;                                       //is OpenPatient
        /// <summary>
        /// Read from the open response, or from TempPlan.xml in PartialTreatment. When true,
        /// earlier RT records are downloaded and GetDicomData does not advance the fraction.
        /// </summary>
        public bool _CompletePartialSession = false;                                //标记该Plan是否为AC Plan
        /// <summary>
        /// Filled by LoadRtRecordUIDs in sequence order. DownLoadPlan continues from the last
        /// entry, and GetDicomData skips RTRECORD files whose UID is listed. ClearData does not
        /// empty it.
        /// </summary>
        public List<string> _RecordSOPInstanceUIDList = new List<string>();         //存储RtRecords文件SOPInstanceUID的集合
        public int _CurrentFraction;                                                //当前治疗Fraction
        public int _TotalFraction;                                                  //总计划Fraction
        /// <summary>
        /// Four rows per treatment beam (Plan, Actual, Tolerance, Unit), built by InitBeamsCache.
        /// It is null after ClearData, so row updates need a fresh DownLoadPlan.
        /// </summary>
        private DataTable _DtData;                                                  //存储显示数据集合
        public DicomDataSetConfig _DicomDataSetConfig;                              //存储RTPLAN里所需数据的实体类
        /// <summary>
        /// After InitBeamsCache this holds only beams not yet completed. CoordinateTransformation
        /// rewrites each beam's IsocenterPosition in place.
        /// </summary>
        public List<BeamPlan> _BeamPlans ;                                          //存储RTPLAN里beam信息数据的实体类
        public PatientInfoConfigData _PatientSetup;                                 //存储病人摆位信息的实体类
        /// <summary>
        /// Created by OpenPatient or read back from TempPlan.xml by PartialTreatment. GetDicomData
        /// and GenerateTempPlanXml write to it, so one of those two must run first.
        /// </summary>
        private TempPlan _TempPlan;                                                 //存储AC Plan前面文件保存的路径
        private string _SummaryRecordFile;                                          //存储SummaryRecord文件路径
        private string _RecordFile;                                                 //存储Record文件路径
        private string _RtPlanFile;                                                 //RTPLAN文件路径
        /// <summary>
        /// Set only when a completing partial session has a downloaded RT record. Its presence
        /// makes InitBeamsCache fill the Actual rows from that record, and makes GenerateFile use
        /// CreateNewReordList.
        /// </summary>
        private DealRecordNewDataHelper _DealRecordDataHelper;                      //RtRecord文件读取
        public string _PlanInstanceUID;                                             //存储病人计划Id
        public string _PatientPhotoUID;                                             //存储患者照片Id
        public ScheduleList _ScheduleList;                                          //存储SOPInstanceUID的实体类
        public PatientData _PatientData;                                            //存储SOPInstanceUID的实体类
        public ScheduledActivityRecord _ScheduleAct;                                //存储当前治疗记录的实体类
        public string _PhotoSavePath;                                               //存储病人照片保存在PC的路径
        public string _PlanName;                                                    //存储治疗计划名称
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static OisManager instance = null;
        private static readonly object corelock = new object();
        public static OisManager Instance
        {
            get
            {
                // Every get takes the lock, so concurrent first calls create only one instance.
                lock (corelock)
                {
                    if (instance == null)
                    {
                        instance = new OisManager();
                    }
                    return instance;
                }
            } 
        }

        public OisManager()
        {
            // Every config key read below must be in TORVORO_config.xml. A missing key throws
            // KeyNotFoundException, and a duplicate key throws from Add.
            if (_Config == null)
            {
                var configDic = new Dictionary<string, string>();
                // Each node returned must carry both key and value attributes; a node without one
                // of them throws NullReferenceException at Add.
                var nodes = XmlHelper.GetXmlNodeList(CommonHelper.GetStartDirectory() + "/Config/TORVORO_config.xml", "Root");

                foreach (System.Xml.XmlNode node in nodes)
                {
                    configDic.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
                }

                // int.Parse and double.Parse use the current culture and throw FormatException on
                // text that is not a number, so a bad value stops construction.
                _Config = new ScuConfig
                {
                    LocalAE = configDic["OISLocalAE"].ToString(),
                    RemoteAE = configDic["OISRemoteAE"].ToString(),
                    RemoteHost = configDic["OISRemoteHost"].ToString(),
                    RemotePort = int.Parse(configDic["OISRemotePort"]),
                    LocalHost = configDic["OISLocalHost"].ToString(),
                    LocalPort = int.Parse(configDic["OISLocalPort"]),
                    IGSLocalPort = int.Parse(configDic["IGSLocalPort"]),
                    IGSIP = configDic["IGSIP"].ToString(),
                    IGSPORT = int.Parse(configDic["IGSPORT"]),
                    HeadIGRTInitialExposurePositionLatitude = double.Parse(configDic["HeadIGRTInitialExposurePositionLatitude"]),
                    HeadIGRTInitialExposurePositionLngtitude = double.Parse(configDic["HeadIGRTInitialExposurePositionLngtitude"]),
                    HeadIGRTInitialExposurePositionVertical = double.Parse(configDic["HeadIGRTInitialExposurePositionVertical"]),
                    BodyIGRTInitialExposurePositionLatitude = double.Parse(configDic["BodyIGRTInitialExposurePositionLatitude"]),
                    BodyIGRTInitialExposurePositionLngtitude = double.Parse(configDic["BodyIGRTInitialExposurePositionLngtitude"]),
                    BodyIGRTInitialExposurePositionVertical = double.Parse(configDic["BodyIGRTInitialExposurePositionVertical"])
                };
            }

            //初始化OISServer
            _OISServer = OISServer.Instance;

            //初始化ScheduleAct
            _ScheduleAct = new ScheduledActivityRecord();
            // The nested plan object is created here so OpenPatient and PartialTreatment can set
            // PlanInstanceUID on it directly.
            _ScheduleAct.Plans = new ScheduledActivityRecordPlans();
            _ScheduleAct.Plans.Plan = new ScheduledActivityRecordPlansPlan();

            // Refreshes the shared language resources once per construction, before the DICOM
            // setup below.
            LanguageHelper.Instance.Update();

            // register all available codecs
            DicomCodec.RegisterCodecs();

            // load external codecs and register them (if any)
            DicomCodec.RegisterExternalCodecs(".", "Dicom.Codec*.dll");

            //load standard and private dictionaries
            if (File.Exists("dicom.dic") == true)
                DcmDictionary.ImportDictionary("dicom.dic");
            else
                DcmDictionary.LoadInternalDictionary();
            // private.dic is optional and is loaded on top of whichever standard dictionary was
            // chosen above; both file names resolve against the current directory.
            if (File.Exists("private.dic") == true)
                DcmDictionary.ImportDictionary("private.dic");

        }


        /// <summary>
        /// One full session. A pending TempPlan.xml is finished and closed first, then a new
        /// patient is opened, downloaded, checked and written. The close step runs again after a
        /// second reachability check. PartialTreatment and ClosePatient report failure only through
        /// their return values, and nothing here branches on them.
        /// </summary>
        public void OISInterFaceWorkFlow()
        {
            //connection Precondition
            if (CheckOISConnect())
            {
                //check whether of this file exists 
                if (ExistsTempPlanXml())
                {
                    //PARTIAL TREATMENT
                    //first of all get old plan and old treatment record dicom file, and fill up actval column.make up this treatment and add new treatment record file
                    if (PartialTreatment())
                    {
                        //continue execution subsequent code
                    }
                    else
                    {
                        //closePatient error!
                    }
                }

                // Any status other than 0 skips download and file generation. The close step below
                // still runs, but ClosePatient does nothing unless a patient is open and beams are
                // loaded.
                if (Instance.OpenPatient() == 0)
                {

                    //Download plan
                    DownLoadPlan();

                    string warningInfo = string.Empty;
                    string faultInfo = string.Empty;
                    //Plan file integrity check
                    DicomFileIntegrityCheck(ref warningInfo, ref faultInfo);

                    //GenerateFile
                    SetTreatActualValue(new TempBeam(), true);
                    // The TempBeam passed just before carries default values, so it changes a
                    // cached row only if its BeamNumber matches a beam name. It does make
                    // GenerateTempPlanXml write TempPlan.xml, so a session that never reaches a
                    // successful ClosePatient is picked up by PartialTreatment on the next run.
                    GenerateFile();
                }
            }

            //connection Precondition
            if (CheckOISConnect())
            {
                //treatment done
                if (ClosePatient())
                {
                    //treatment record send done
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// TempPlan.xml sits in the application base directory. ClosePatient deletes it only after
        /// the OIS accepts the record, so its presence marks an unfinished session.
        /// </summary>
        public bool ExistsTempPlanXml()
        {
            return File.Exists(AppDomain.CurrentDomain.BaseDirectory + "TempPlan.xml");
        }

        /// <summary>
        /// 向Dicom Server查询计划列表；
        /// 新建患者当前治疗数据记录实例ScheduledActivityRecord；
        /// 保存TempPlan.xml；
        /// </summary>
        public short OpenPatient()
        {
            try
            {
                // Init runs only while the status is not 0: on the first call, after an empty
                // response set it to 2, or after an Init that did not succeed.
                if (_RetStatus != 0)
                {
                    _ConectivityInterface.Init(ref _RetStatus);
                }
                if (_RetStatus == 0)
                {
                    object responseStatusMessage = "";
                    short openStatus = 0;
                    // The schedule XML comes back in responseStatusMessage; an empty string is
                    // taken as no patient.
                    _ConectivityInterface.OpenPatient(ref openStatus, ref responseStatusMessage);
                    if (responseStatusMessage.ToString() != "")
                    {
                        // Only the first PatientData entry of the ScheduleList is used. The plan
                        // UID and the partial flag come from that entry's PlanInstanceUID element.
                        _ScheduleList = XmlConvert.DeserializeObject<ScheduleList>(responseStatusMessage.ToString());
                        _PatientData = _ScheduleList.PatientData.FirstOrDefault();
                        _PlanInstanceUID = _PatientData.PlanInstanceUIDs.PlanInstanceUID.Value;
                        _CompletePartialSession = _PatientData.PlanInstanceUIDs.PlanInstanceUID.CompletePartialTreatedPlan;
                        _IsOpenedPatient = true;

                        _ScheduleAct.Plans.Plan.PlanInstanceUID = _PlanInstanceUID;
                        _ScheduleAct.TrainingMode = _PatientData.TrainingMode;
                        // Convert.ToUInt16 throws OverflowException for a ScheduleId outside 0 to
                        // 65535.
                        _ScheduleAct.ScheduledActivitySer = Convert.ToUInt16(_PatientData.ScheduleId);

                        // A new TempPlan starts without saved beams. GetDicomData fills in its
                        // fraction, and it reaches disk only through GenerateTempPlanXml.
                        _TempPlan = new TempPlan();
                        _TempPlan.PlanInstanceUID = _PlanInstanceUID;
                        _TempPlan.TrainingMode = _ScheduleAct.TrainingMode;
                        _TempPlan.ScheduledActivitySer = _ScheduleAct.ScheduledActivitySer;
                        _TempPlan.CompletePartialSession = _CompletePartialSession;
                    }
                    else
                    {
                        // An empty response leaves _IsOpenedPatient as it was and returns 2, which
                        // the workflow treats as not opened. The next call runs Init again because
                        // the status is no longer 0.
                        _RetStatus = 2;
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
            return _RetStatus;
        }

        /// <summary>
        /// 向Dicom Server下载：当前计划RT Plan,RT Summary Records,Patient Photo
        /// </summary>
        public void DownLoadPlan()
        {
            try
            {
                // The folder must be empty first because GetDicomData renames and parses every
                // file in it. A leftover from an earlier session would be renamed and parsed
                // again.
                if (Directory.GetFiles(_ReceivePath).Length != 0)
                {
                    foreach (var file in Directory.GetFiles(_ReceivePath))
                    {
                        File.Delete(file);
                    }
                }

                #region 根据获取的PlanInstanceUID，QueryRtPlan,GetRtPlan
                // The plan and the summary record are fetched with the same plan UID and a
                // different type. GetDicomData expects the plan file to be named by that UID so it
                // can read it first.
                DownFile(_Config.LocalAE, _Config.RemoteHost, _Config.RemotePort, _Config.RemoteAE, _PlanInstanceUID, "PLAN");

                #endregion

                #region 根据计划中RtPlan的SOPId，QueryRtSummaryRecord,GetRtSummaryRecord
                DownFile(_Config.LocalAE, _Config.RemoteHost, _Config.RemotePort, _Config.RemoteAE, _PlanInstanceUID, "TREATMENTSUMMARYRECORD");
                #endregion

                // Must run before the photo and RT record downloads. It renames and parses every
                // file present and sets _PatientPhotoUID and _SummaryRecordFile, which those later
                // steps need.
                GetDicomData();

                #region 根据PlanPhotoSOPId，QueryPlanPhoto,GetPlanPhoto
                GetPatientPhoto();
                #endregion


                // For a completing partial session, the beam records listed in the summary record
                // are downloaded. Each arrives named by its UID and gets the .dcm suffix here.
                if (_CompletePartialSession)
                {
                    _RecordSOPInstanceUIDList = LoadRtRecordUIDs();

                    foreach (var sopInstanceUID in _RecordSOPInstanceUIDList)
                    {
                        DownFile(_Config.LocalAE, _Config.RemoteHost, _Config.RemotePort, _Config.RemoteAE, sopInstanceUID, "RTRECORD");
                        File.Move(_ReceivePath + sopInstanceUID, _ReceivePath + sopInstanceUID + ".dcm");
                    }

                    //RTRecord dataHelper
                    if (_RecordSOPInstanceUIDList != null && _RecordSOPInstanceUIDList.Any())
                    {
                        // Only the last listed record seeds the helper. This path is relative and
                        // resolves against the current directory, while _ReceivePath is absolute.
                        _RecordFile = ".\\receive\\" + _RecordSOPInstanceUIDList.Last() + ".dcm";

                        if (!string.IsNullOrEmpty(_RecordFile) && File.Exists(_RecordFile))
                        {
                            _DealRecordDataHelper = new DealRecordNewDataHelper(_RecordFile, _DicomDataSetConfig);
                        }
                    }

                }

                //Init Plan MessageBox
                InitBeamsCache();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// 获取receive文件夹下的dicom数据；
        /// </summary>
        public void GetDicomData()
        {
            try
            {
                // InitBeamsCache, called by DownLoadPlan after this method, depends on the
                // _BeamPlans set here.
                DirectoryInfo directoryInfo = new DirectoryInfo(_ReceivePath);
                // The plan (named by its UID) is handled first: the summary record reads its
                // fraction count from the plan's config.
                foreach (FileInfo fileInfo in directoryInfo.GetFiles().OrderBy(x => x.Name != _PlanInstanceUID))
                {
                    // The file is renamed before loading, and fileInfo still holds the old name,
                    // so the suffix is added to FullName. The paths kept below are rebuilt from
                    // the SOP Instance UID, not the file name, so each file must be named by its
                    // UID.
                    File.Move(fileInfo.FullName, fileInfo.FullName + ".dcm");
                    DicomFileFormat dicomFileFormat = new DicomFileFormat();
                    dicomFileFormat.Load(fileInfo.FullName + ".dcm");
                    DcmDataset dataset = dicomFileFormat.Dataset;
                    var sopInstanceUID = dataset.GetElement(DicomTags.SOPInstanceUID).GetValueString();
                    // Relative path; the RTPLAN branch prefixes a dot, which gives
                    // .\receive\<uid>.dcm under the current directory.
                    string strTempFile = @"\receive\" + sopInstanceUID + ".dcm";
                    var modality = dataset.GetElement(DicomTags.Modality).GetValueString();

                    // Only the RTPLAN and RTRECORD modalities are used. In DICOM, beam treatment
                    // records and treatment summary records both carry RTRECORD, so the Contains
                    // check below decides which RTRECORD files count.
                    if (modality == "RTPLAN")
                    {
                        _RtPlanFile = "." + strTempFile;
                        _DicomDataSetConfig = new DicomDataSetConfig();
                        // ReadDicomNew fills the config that every later step reads: plan name,
                        // beam list, patient setup and referenced fraction count.
                        DicomHelper.Instance.ReadDicomNew(_RtPlanFile, ref _DicomDataSetConfig);
                        //Plan name
                        _PlanName = _DicomDataSetConfig.machineInfoConfigData.RTPlanName;
                        //BeamInfo
                        _BeamPlans = _DicomDataSetConfig.beamPlanSequence;
                        //Patient preparation
                        _PatientSetup = _DicomDataSetConfig.patientInfoConfigData;
                        //coordinate transformation
                        CoordinateTransformation();
                        //照相机ID
                        DcmItemSequence dcmItemSequence = (DcmItemSequence)dataset.GetItem(DicomTags.ReferencedPatientPhotoSequence);
                        // CoordinateTransformation, called just above, needs _BeamPlans and
                        // _PatientSetup from this plan. The photo UID taken below is the first
                        // non-blank ReferencedSOPInstanceUID in the sequence. If every value is
                        // blank, the last blank value remains. Without the sequence, the previous
                        // value stays.
                        if (dcmItemSequence != null)
                        {
                            if (dcmItemSequence.SequenceItems.Any())
                            {
                                foreach (DcmItemSequenceItem item in dcmItemSequence.SequenceItems)
                                {
                                    _PatientPhotoUID = item.Dataset.GetString(DicomTags.ReferencedSOPInstanceUID, string.Empty);

                                    if (!string.IsNullOrWhiteSpace(_PatientPhotoUID))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // int.Parse throws if the plan has no numeric ReferencedFractionNumber.
                        _TotalFraction = int.Parse(_DicomDataSetConfig.otherContentInfo.ReferencedFractionNumber);
                    }
                    else if (modality == "RTRECORD")
                    {
                        if (!_RecordSOPInstanceUIDList.Contains(sopInstanceUID))
                        {
                            // The summary record's LastTreatedFraction is the last fraction
                            // already delivered. GetSL expects that element to be present.
                            _CurrentFraction = dataset.GetSL(DicomTags.LastTreatedFraction).GetValue();
                            // This reads ReferencedFractionNumber from the _DicomDataSetConfig
                            // built by the RTPLAN file handled first.
                            _TotalFraction = int.Parse(_DicomDataSetConfig.otherContentInfo.ReferencedFractionNumber);
                            _SummaryRecordFile = "." + strTempFile;
                        }
                    }
                }

                if (!_CompletePartialSession)
                {
                    // Outside a completing partial session the fraction to treat is the one after
                    // the summary record's last treated fraction (1 without a summary record).
                    _CurrentFraction++;
                }
                // _TempPlan must already exist here, which is why OpenPatient or PartialTreatment
                // has to come first. Example: with LastTreatedFraction 4 a new session treats
                // fraction 5 and stores 5. With the partial flag set, the value read from the
                // summary record stays as it is.
                _TempPlan.CurrentFraction = _CurrentFraction;
            }
            catch (Exception)
            {
                throw;
            }
        }


        public void GetPatientPhoto()
        {
            try
            {
                // Without a photo UID from the plan, nothing is downloaded and _PhotoSavePath
                // keeps its earlier value.
                if (!string.IsNullOrEmpty(_PatientPhotoUID))
                {
                    //receive文件夹内不存在patientphoto,去dicom server下载
                    DownFile(_Config.LocalAE, _Config.RemoteHost, _Config.RemotePort, _Config.RemoteAE, _PatientPhotoUID, "PATIENTPHOTO");


                    if (Directory.Exists(_ReceivePath))
                    {
                        DirectoryInfo root = new DirectoryInfo(_ReceivePath);
                        FileInfo[] files = root.GetFiles();
                        // The downloaded photo is found by a file name equal to the bare UID. If
                        // the download failed, nothing matches and the method ends without a
                        // bitmap.
                        foreach (var file in files)
                        {
                            if (file.Name == _PatientPhotoUID.ToString())
                            {
                                string fileOldPath = CommonHelper.GetStartDirectory() + "\\receive\\" + _PatientPhotoUID;
                                string fileNewPath = CommonHelper.GetStartDirectory() + "\\receive\\" + _PatientPhotoUID + ".dcm";
                                // The .dcm and the .bmp both stay in the receive folder, which the
                                // next DownLoadPlan empties.
                                File.Move(fileOldPath, fileNewPath);

                                _PhotoSavePath = _ReceivePath + _PatientPhotoUID + ".bmp";
                                _OISServer.Dcm2Bmp(fileNewPath, _PhotoSavePath);
                                // Stops at the first match, so the photo is converted only once.
                                return;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// 部分治疗
        /// </summary>
        public bool PartialTreatment()
        {
            bool isSuccess = false;
            try
            {
                //1.reconnection the oisServer
                _ConectivityInterface.Init(ref _RetStatus);

                //2. OpenPatient Operating partial treatment patients
                if (_RetStatus == 0)
                {
                    object responseStatusMessage = "";
                    short openStatus = 0;
                    // The response of this open call is not read. The plan and schedule identity
                    // used below come from TempPlan.xml.
                    _ConectivityInterface.OpenPatient(ref openStatus, ref responseStatusMessage);

                    _TempPlan = new TempPlan();
                    // A missing TempPlan.xml makes File.ReadAllText throw FileNotFoundException to
                    // the caller.
                    _TempPlan = XmlHelper.DeserializeObject<TempPlan>(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "TempPlan.xml"));
                    _PlanInstanceUID = _TempPlan.PlanInstanceUID;
                    _CompletePartialSession = _TempPlan.CompletePartialSession;
                    // GetDicomData counts the fraction up from 0 as in a fresh session; completing a
                    // partially treated plan keeps the saved fraction.
                    _CurrentFraction = _CompletePartialSession ? _TempPlan.CurrentFraction : 0;
                    // Marking the patient open is needed for GenerateFile and ClosePatient, which
                    // both check this flag.
                    _IsOpenedPatient = true;

                    _ScheduleAct.Plans.Plan.PlanInstanceUID = _PlanInstanceUID;
                    _ScheduleAct.TrainingMode = _TempPlan.TrainingMode;
                    _ScheduleAct.ScheduledActivitySer = _TempPlan.ScheduledActivitySer;


                    //Download plan
                    DownLoadPlan();


                    //3. set others field value
                    foreach (var beam in _TempPlan.Beams)
                    {
                        // Replays each saved beam into the Actual rows built by DownLoadPlan. No
                        // TempPlan.xml rewrite happens here, so the file keeps the same beams
                        // until ClosePatient deletes it.
                        SetTreatActualValue(beam, false);
                    }

                    //4.3)generate file
                    GenerateFile();

                    //5. close patient
                    isSuccess = ClosePatient();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // False when Init did not return 0 or ClosePatient could not send or record; in both
            // cases TempPlan.xml stays on disk.
            return isSuccess;
        }

        /// <summary>
        /// 结束治疗，覆盖Dicom Server中已下载的病人ScheduledActivities.RecordUpdate
        /// </summary>
        public bool ClosePatient()
        {
            bool closePatientStatus = false;
            try
            {
                // Returns false and does nothing unless a patient is open and beams are loaded.
                // ClearData runs only inside this branch.
                if (_IsOpenedPatient && _BeamPlans != null)
                {
                    string[] files = Directory.GetFiles(_SendPath);
                    // Everything in the send folder is uploaded, whichever step wrote it.
                    bool isSend = SendDicomFiles(new List<string>(files));

                    if (isSend)
                    {
                        //满足治疗完成条件，结束项目；
                        _ScheduleAct.Plans.Plan.TreatmentStatus = DicomHelper.Instance.GetTreatmentStatus(_DtData, _BeamPlans);
                        // TreatmentStatus, computed just above from the cache and the remaining
                        // beams, travels inside the serialized _ScheduleAct. RecordPatient must
                        // return exactly the string true for success.
                        string serializedInfo = XmlConvert.SerializeObject(_ScheduleAct);
                        string recordResult = _ConectivityInterface.RecordPatient(ref serializedInfo);
                        if (recordResult == "true")
                        {
                            //set this treatment is successful
                            closePatientStatus = true;

                            //delete TempPlan.xml
                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "TempPlan.xml"))
                            {
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "TempPlan.xml");
                            }
                        }
                    }
                    // Session state is cleared whether or not sending and recording succeeded, so
                    // a failed close needs a new open. TempPlan.xml survives the failure and
                    // triggers PartialTreatment next time.
                    ClearData();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return closePatientStatus;
        }


        /// <summary>
        /// 校验Dicom文件完整性
        /// </summary>
        public bool DicomFileIntegrityCheck(ref string warningInfo, ref string faultInfo)
        {
            // Checks the plan file located by the last GetDicomData; warnings and faults come back
            // through the two ref strings.
            return DicomHelper.Instance.DicomFileIntegrityCheck(_RtPlanFile, ref warningInfo, ref faultInfo);
        }

        /// <summary>
        /// 获取IGS图像引导参数
        /// </summary>
        public IGSParams GetIGSParams()
        {
            // Fields the plan does not supply stay at their defaults; with no SETUP beams an empty
            // result is returned.
            IGSParams iGSParams = new IGSParams();

            if (_BeamPlans != null && _BeamPlans.Any())
            {
                // Only setup beams are considered; treatment beams play no part in the imaging
                // parameters.
                var setupBeams = _BeamPlans.Where(x => x.TreatmentDeliveryType == "SETUP");

                if (setupBeams != null && setupBeams.Any())
                {
                    //CBCT|KV-KV
                    var iGRTCBCTRequestedProcedure = setupBeams.Where(x => x.ExtendedSetupInterface.Protocol.Type == "CBCT");

                    // The first setup beam whose protocol type is CBCT fills the CBCT fields.
                    if (iGRTCBCTRequestedProcedure != null && iGRTCBCTRequestedProcedure.Any())
                    {
                        var cbctModel = iGRTCBCTRequestedProcedure.FirstOrDefault();
                        iGSParams.TYPE = "CBCT";
                        iGSParams.PatientID = _PatientSetup.PatientID;
                        iGSParams.PlanID = _PlanInstanceUID;
                        iGSParams.StudyID = _DicomDataSetConfig.studyInfoConfigData.StudyInstanceUID;
                        iGSParams.SeriesID = string.Empty;
                        iGSParams.InstanceID = _DicomDataSetConfig.descriptiveInfoConfigData.StructSopInstanceUID;
                        // IsocenterPosition here is the x\y\z string written by
                        // CoordinateTransformation, so it has three parts; a value with fewer
                        // parts would throw IndexOutOfRangeException.
                        iGSParams.ImagingX = cbctModel.IsocenterPosition != null ? cbctModel.IsocenterPosition.Split('\\')[0] : "";
                        iGSParams.ImagingY = cbctModel.IsocenterPosition != null ? cbctModel.IsocenterPosition.Split('\\')[1] : "";
                        iGSParams.ImagingZ = cbctModel.IsocenterPosition != null ? cbctModel.IsocenterPosition.Split('\\')[2] : "";
                        iGSParams.Site = cbctModel.ExtendedSetupInterface.RealTimeImageProtocol.Site;
                        iGSParams.Scan = cbctModel.ExtendedSetupInterface.Protocol.Scan;
                        iGSParams.kVp = cbctModel.ExtendedSetupInterface.Protocol.kVp;
                        iGSParams.mA = cbctModel.ExtendedSetupInterface.Protocol.mA;
                        iGSParams.mS = cbctModel.ExtendedSetupInterface.Protocol.ms;
                        iGSParams.Hz = cbctModel.ExtendedSetupInterface.Protocol.Hz;
                    }


                    //KV-KV
                    var iGRTProcedure = setupBeams.Where(x => x.ExtendedSetupInterface.Protocol.Type == "KV");
                    if (iGRTProcedure != null && iGRTProcedure.Any())
                    {
                        // TYPE combines both kinds: CBCT alone gives CBCT, KV alone gives KV-KV,
                        // and both give CBCT|KV-KV.
                        if (!String.IsNullOrWhiteSpace(iGSParams.TYPE))
                        {
                            iGSParams.TYPE = iGSParams.TYPE + "|KV-KV";
                        }
                        else
                        {
                            iGSParams.TYPE = "KV-KV";
                        }

                        var kvModel = iGRTProcedure.FirstOrDefault();
                        iGSParams.PatientID = _PatientSetup.PatientID;
                        iGSParams.PlanID = _PlanInstanceUID;
                        iGSParams.StudyID = _DicomDataSetConfig.studyInfoConfigData.StudyInstanceUID;
                        iGSParams.SeriesID = string.Empty;
                        iGSParams.InstanceID = _DicomDataSetConfig.descriptiveInfoConfigData.StructSopInstanceUID;
                        // Imaging coordinates from a CBCT beam take precedence; the KV beam fills
                        // them only when they are still blank.
                        iGSParams.ImagingX = string.IsNullOrWhiteSpace(iGSParams.ImagingX) ? (kvModel.IsocenterPosition != null ? kvModel.IsocenterPosition.Split('\\')[0] : "") : iGSParams.ImagingX;
                        iGSParams.ImagingY = string.IsNullOrWhiteSpace(iGSParams.ImagingY) ? (kvModel.IsocenterPosition != null ? kvModel.IsocenterPosition.Split('\\')[1] : "") : iGSParams.ImagingY;
                        iGSParams.ImagingZ = string.IsNullOrWhiteSpace(iGSParams.ImagingZ) ? (kvModel.IsocenterPosition != null ? kvModel.IsocenterPosition.Split('\\')[2] : "") : iGSParams.ImagingZ;
                        iGSParams.kVp_A = kvModel.ExtendedSetupInterface.Protocol.kVp;
                        iGSParams.mA_A = kvModel.ExtendedSetupInterface.Protocol.mA;
                        iGSParams.mS_A = kvModel.ExtendedSetupInterface.Protocol.ms;
                        iGSParams.Hz_A = kvModel.ExtendedSetupInterface.Protocol.Hz;


                        //当beamPlans数据有两条时，把第二条数据赋值给B组相关参数
                        iGSParams.kVp_B = kvModel.ExtendedSetupInterface.Protocol.kVp;
                        iGSParams.mA_B = kvModel.ExtendedSetupInterface.Protocol.mA;
                        iGSParams.mS_B = kvModel.ExtendedSetupInterface.Protocol.ms;
                        iGSParams.Hz_B = kvModel.ExtendedSetupInterface.Protocol.Hz;


                        // Example: one KV beam at 80 kVp gives 80 to both A and B; a second KV
                        // beam at 100 kVp changes B to 100. KV beams after the second are ignored.
                        if (iGRTProcedure.Count() > 1)
                        {
                            iGSParams.kVp_B = iGRTProcedure.ElementAt(1).ExtendedSetupInterface.Protocol.kVp;
                            iGSParams.mA_B = iGRTProcedure.ElementAt(1).ExtendedSetupInterface.Protocol.mA;
                            iGSParams.mS_B = iGRTProcedure.ElementAt(1).ExtendedSetupInterface.Protocol.ms;
                            iGSParams.Hz_B = iGRTProcedure.ElementAt(1).ExtendedSetupInterface.Protocol.Hz;
                        }

                    }

                }
            }
            return iGSParams;
        }

        #region 实时更新治疗过程中Presscription Delivery
        /// <summary>
        /// 初始化缓存数据 通过读取RTPlan.dcm文件 获取可能用到的所有beam信息
        /// 考虑到OIS与TorvaVia的Beam 顺序可能不一样 本地缓存表需重排序以OIS为准
        /// 将实时更新的Cell信息通讯给OIS时，需要找到对应Beam编号一致的OIS Beam的顺序，然后更新
        /// </summary>
        public void InitBeamsCache()
        {
            try
            {
                // Rebuilt from scratch on each call. Only TREATMENT beams get rows, four each, and
                // GetNowBeam finds them by type and beam name.
                _DtData = new DataTable();
                _DtData.Columns.Add("Type");
                _DtData.Columns.Add("EnergyType");
                _DtData.Columns.Add("BeamName");
                _DtData.Columns.Add("BeamType");
                _DtData.Columns.Add("Dosage");
                _DtData.Columns.Add("Angle");
                _DtData.Columns.Add("Percent");

                // Interlock and PointIndex are created empty and not filled here.
                _DtData.Columns.Add("Interlock");//实际治疗时不显示
                _DtData.Columns.Add("PointIndex");//实际治疗时不显示

                foreach (var beam in _BeamPlans)
                {
                    if (beam.TreatmentDeliveryType == "TREATMENT")
                    {
                        //Plan
                        DataRow row = _DtData.NewRow();
                        row["Type"] = "Plan";
                        row["BeamName"] = beam.BeamName;
                        row["EnergyType"] = beam.angleContentSequence[0].NominalBeamEnergy;
                        row["BeamType"] = beam.BeamType;
                        // Dosage in the Plan row holds the planned beam time, in minutes as the
                        // Unit row states.
                        row["Dosage"] = beam.Time;//Beam duration
                        row["Angle"] = beam.Angle2;
                        _DtData.Rows.Add(row);

                        //Actual
                        row = _DtData.NewRow();
                        if (_DealRecordDataHelper != null)
                        {
                            // The record message is pipe-separated as duration|angle|percent and
                            // read by index 0, 1 and 2.
                            string recordBeamMessage = _DealRecordDataHelper.GetRecordBeamMessage(beam.BeamName);

                            if (!string.IsNullOrEmpty(recordBeamMessage))
                            {
                                // A beam counts as completed when less than one second of its
                                // planned time remains, or when the recorded percent exceeds 100.
                                // Example: Time 2 and duration 1.99 give 120 - 119.4 = 0.6
                                // seconds, so completed; duration 1.9 leaves 6 seconds, so not. An
                                // overrun gives a negative gap and also counts as completed.
                                beam.DurationOfTreatment = double.Parse(recordBeamMessage.Split('|')[0]);
                                //如果之前Record中的治疗时间与计划中已经相同 则置为已完成状态
                                beam.IsCompleted = ((beam.Time * 60) - (beam.DurationOfTreatment * 60)) < 1 ||
                                                   (double.Parse(recordBeamMessage.Split('|')[2])) > 100;
                                beam.Angle1 = double.Parse(recordBeamMessage.Split('|')[1]);
                                row["Dosage"] = recordBeamMessage.Split('|')[0];
                                row["Angle"] = recordBeamMessage.Split('|')[1];
                                row["Percent"] = recordBeamMessage.Split('|')[2] + "%";
                            }
                            else
                            {
                                // A beam missing from the record starts with zero delivered and
                                // its Angle1.
                                row["Dosage"] = "0";
                                row["Angle"] = beam.Angle1;
                                row["Percent"] = "0%";
                            }
                        }
                        else
                        {
                            row["Dosage"] = "0";
                            row["Angle"] = beam.Angle1;
                            row["Percent"] = "0%";
                        }

                        row["Type"] = "Actual";
                        row["BeamName"] = beam.BeamName;
                        row["EnergyType"] = beam.angleContentSequence[0].NominalBeamEnergy;//能量以计划中的能量为准
                        row["BeamType"] = beam.BeamType;
                        _DtData.Rows.Add(row);

                        //Tolerance
                        row = _DtData.NewRow();
                        row["Type"] = "Tolerance";
                        row["BeamName"] = beam.BeamName;
                        // Placeholders only; this row carries just the gantry angle tolerance.
                        row["EnergyType"] = "NONE";
                        row["BeamType"] = "NONE";
                        row["Dosage"] = "NONE";
                        row["Angle"] = beam.toleranceTable.GantryAngleTolerance;
                        _DtData.Rows.Add(row);

                        //Unit
                        row = _DtData.NewRow();
                        row["Type"] = "Unit";
                        row["BeamName"] = beam.BeamName;
                        row["EnergyType"] = "MV";
                        row["BeamType"] = "N/A";
                        row["Dosage"] = "Min";
                        row["Angle"] = "Deg";
                        _DtData.Rows.Add(row);
                    }
                }

                // Completed beams leave _BeamPlans but keep their rows in _DtData. The table still
                // shows them, while GetIGSParams and ClosePatient's status work from the shortened
                // list.
                _BeamPlans = _BeamPlans.Where(x => !x.IsCompleted).ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set treatment actual value
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="IsGenerateTempPlanXml"></param>
        public void SetTreatActualValue(TempBeam beam ,bool IsGenerateTempPlanXml = true)
        {
            try
            {
                //更新Physics值
                DataRow row = GetNowBeam(beam.BeamNumber, "Actual");
                // The Actual row is found by matching the BeamName column against beam.BeamNumber,
                // so BeamNumber must hold the beam's name. With no match the row is null and every
                // cell update here does nothing.
                SetCellValueByColunmName(row, "Dosage", beam.CureDuration.ToString());
                SetCellValueByColunmName(row, "Angle", beam.Angle);
                // Percent is set only when both durations are positive, which rules out dividing
                // by zero. Example: CureDuration 1.5 and PlanDuration 3 give 50%. Convert.ToInt32
                // rounds halves to even, so 12.5 becomes 12.
                if (beam.CureDuration > 0 && beam.PlanDuration > 0)
                {
                    SetCellValueByColunmName(row, "Percent", (Convert.ToInt32((beam.CureDuration / beam.PlanDuration) * 100)).ToString() + "%");
                }


                // PartialTreatment passes false while replaying saved beams, so the file is not
                // rewritten with what it already holds.
                if (IsGenerateTempPlanXml)
                {
                    GenerateTempPlanXml(beam);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void CoordinateTransformation()
        {
            try
            {
                // Runs once per plan load, straight after ReadDicomNew. A second call on the same
                // beams would transform positions that were already transformed.
                foreach (BeamPlan beamModel in _BeamPlans)
                {
                    //图像扫描原点信息
                    float patientOriginX = 0;
                    float patientOriginY = 0;
                    float patientOriginZ = 0;
                    string patientOrigin = _PatientSetup.PatientOrigin;
                    if (!string.IsNullOrEmpty(patientOrigin))
                    {
                        // PatientOrigin must hold at least three backslash-separated numbers.
                        // Fewer parts, or text that is not a number, throws to the caller.
                        string[] patientOriginArr = patientOrigin.Split('\\');
                        patientOriginX = float.Parse(patientOriginArr[0]);
                        patientOriginY = float.Parse(patientOriginArr[1]);
                        patientOriginZ = float.Parse(patientOriginArr[2]);
                    }

                    //plan中ISO位置信息
                    float isocenterPositionX = 0;
                    float isocenterPositionY = 0;
                    float isocenterPositionZ = 0;
                    string isocenterPosition = beamModel.IsocenterPosition;
                    // A beam without IsocenterPosition is treated as 0, 0, 0.
                    if (!string.IsNullOrEmpty(isocenterPosition))
                    {
                        string[] isocenterPositionArr = isocenterPosition.Split('\\');
                        isocenterPositionX = float.Parse(isocenterPositionArr[0]);
                        isocenterPositionY = float.Parse(isocenterPositionArr[1]);
                        isocenterPositionZ = float.Parse(isocenterPositionArr[2]);
                    }

                    //计算的与EUD上相符的ISO位置坐标信息
                    float tr_isoX = isocenterPositionX - patientOriginX;
                    float tr_isoY = isocenterPositionY - patientOriginY;
                    float tr_isoZ = isocenterPositionZ - patientOriginZ;

                    float isoX = 0.0f;
                    float isoY = 0.0f;
                    float isoZ = 0.0f;

                    // Enum.Parse throws on a PatientPosition outside EPatientPositionTag, and the
                    // exception reaches the caller.
                    EPatientPositionTag positionInfo = (EPatientPositionTag)Enum.Parse(typeof(EPatientPositionTag), _PatientSetup.PatientPosition);
                    // Rotation by patient position. Example HFP with translated (10, 20, 30): isoX
                    // 10, isoY 30, isoZ -20. HFS, every FF position and any other value leave all
                    // three at 0. The result is written as isoX\isoZ\isoY, so the HFP example
                    // becomes 10\-20\30.
                    switch (positionInfo)
                    {
                        case EPatientPositionTag.HFS:
                            break;
                        case EPatientPositionTag.HFP:
                            isoX = tr_isoX;
                            isoY = tr_isoZ;
                            isoZ = -tr_isoY;
                            break;
                        case EPatientPositionTag.HFDR:
                            isoX = -tr_isoX;
                            isoY = tr_isoZ;
                            isoZ = tr_isoY;
                            break;
                        case EPatientPositionTag.HFDL:
                            isoX = -tr_isoX;
                            isoY = -tr_isoZ;
                            isoZ = -tr_isoY;
                            break;
                        case EPatientPositionTag.HFPR:
                            isoX = tr_isoX;
                            isoY = -tr_isoZ;
                            isoZ = tr_isoY;
                            break;
                        case EPatientPositionTag.FFS:
                            break;
                        case EPatientPositionTag.FFDR:
                            break;
                        case EPatientPositionTag.FFP:
                            break;
                        case EPatientPositionTag.FFDL:
                            break;
                        default:
                            break;
                    }

                    //设备锁的原点位置信息
                    double iso_locationX = 0;
                    double iso_locationY = 0;
                    double iso_locationZ = 0;

                    if (_PatientSetup.TreatmentSites == "Body")
                    {
                        iso_locationX = 0;
                        iso_locationY = 0;
                        iso_locationZ = 0;
                    }
                    else
                    {
                        iso_locationX = 0;
                        iso_locationY = 0;
                        iso_locationZ = 0;
                    }

                    //计算后的新坐标值，传感器上输出的坐标
                    beamModel.IsocenterPosition = string.Format("{0}\\{1}\\{2}", isoX + iso_locationX, isoZ + iso_locationY, isoY + iso_locationZ);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 根据_RecordFile使用部分治疗时产生的TempPlan.xml,重新生成新的RT Records,通过recordModel存储器封装到RecordPatient
        /// 记录当前的FractionNumber，TreatmentTime,及每个Beam的TreatmentTime,最大剂量，最大剂量Angle的实体类数据
        /// </summary>
        public void GenerateFile()
        {
            try
            {
                // Does nothing without an open patient. Without a record helper, the plan config
                // and the cache go to WriteDicomNew. With one, the helper builds the new list from
                // the earlier record. Both receive the current fraction as text.
                if (_IsOpenedPatient)
                {
                    if (_DealRecordDataHelper == null)
                    {
                        DicomHelper.Instance.WriteDicomNew(_DicomDataSetConfig, _DtData, _CurrentFraction.ToString());
                    }
                    else
                    {
                        _DealRecordDataHelper.CreateNewReordList(_DicomDataSetConfig, _DtData, _CurrentFraction.ToString());
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion




        #region PrivateMethod
        /// <summary>
        /// TempPlan.xml需要保存的数据为八大协议
        /// 在部分治疗计划的后续每一次计划传递实施时，需要执行新生成TempPlan.xml数据保存操作
        /// 这里主要判断TempPlan.xml的实例model.Beams存储器中是否由重复beam实例数据，如果有则remove掉旧的，并加入到新的实体数据，兼保存到XML中去
        /// </summary>
        /// <param name="beam"></param>
        private void GenerateTempPlanXml(TempBeam beam )
        {
            // A beam already saved under the same BeamNumber has only its durations and angle
            // overwritten, and only the first match is updated; otherwise the passed object itself
            // is added.
            var existsBeamList = _TempPlan.Beams.Where(x => x.BeamNumber == beam.BeamNumber).FirstOrDefault();
            if (existsBeamList != null)
            {
                existsBeamList.PlanDuration = beam.PlanDuration;
                existsBeamList.CureDuration = beam.CureDuration;
                existsBeamList.Angle = beam.Angle;
            }
            else
            {
                _TempPlan.Beams.Add(beam);
            }

            // The whole TempPlan is serialized and the file overwritten, not appended, so the file
            // holds the latest state of every beam added so far.
            var data = XmlHelper.SerializeObject(_TempPlan);

            using (StreamWriter sw = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "TempPlan.xml", false))
            {
                sw.WriteLine(data);
                sw.Close();
                sw.Dispose();
            }
        }

        /// <summary>
        /// 封装当实际治疗时实时更新的下发数据
        /// </summary>
        /// <param name="beamName"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private DataRow GetNowBeam(string beamName, string type)
        {
            // Linear scan that returns the first row whose BeamName and Type both match, or null
            // when none does.
            foreach (DataRow item in _DtData.Rows)
            {
                if (item["BeamName"].ToString() == beamName && item["Type"].ToString() == type)
                {
                    return item;
                }
            }
            return null;
        }

        private void SetCellValueByColunmName(DataRow row, string colunmName, string value)
        {
            // A null row is ignored, which turns an unmatched beam into a silent no-op.
            if (row != null)
            {
                row[colunmName] = value;
            }
        }

        public bool CheckOISConnect()
        {
            bool connectionSuccess = false;

            try
            {
                // Two stages: an ICMP ping with a one-second timeout, then a DICOM-level check
                // against the configured AE titles and port, run only when the ping succeeds.
                Ping ping = new Ping();

                PingOptions pingOptions = new PingOptions
                {
                    DontFragment = true
                };

                string data = "Test Data!";
                byte[] buffer = Encoding.ASCII.GetBytes(data);//Encoding.ASCII.GetBytes 根据指定的字符编码将该字符缓冲区（char 结构数组）编码为一个字节缓冲区
                int timeout = 1000;//等待接收到ping响应数据包的超时时间（以毫秒为单位） 
                PingReply reply = ping.Send(_Config.RemoteHost, timeout, buffer, pingOptions);
                ping.Dispose();

                if (reply.Status == IPStatus.Success)
                {
                    connectionSuccess = OCIDLL.IsUnobstructedToSCP(_Config.LocalAE, _Config.RemoteHost, _Config.RemotePort, _Config.RemoteAE);
                }
            }
            catch (Exception e)
            {
                // Ping errors, such as an unresolvable host, arrive as exceptions rather than as
                // false.
                throw e;
            }
            return connectionSuccess;
        }

        public void ClearData()
        {
            try
            {
                // Resets the per-session fields. _ScheduleAct, _DicomDataSetConfig, _RtPlanFile,
                // _SummaryRecordFile, _CompletePartialSession and the record UID list keep their
                // values. With _TempPlan null, GetDicomData needs a new open first.
                _IsOpenedPatient = false;
                _DtData = null;
                _BeamPlans = null;
                _PlanInstanceUID = string.Empty;
                _PatientPhotoUID = string.Empty;
                _ScheduleList = null;
                _PatientData = null;
                _PatientSetup = null;
                _CurrentFraction = 0;
                _TotalFraction = 0;
                _PlanName = string.Empty;
                _TempPlan = null;
                _DealRecordDataHelper = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Every file in the send folder is uploaded; true only when there is one and all of them
        /// were uploaded.
        /// </summary>
        private bool SendDicomFiles(List<string> files)
        {
            bool sendSuccess = files.Any();
            try
            {
                foreach (var file in files)
                {
                    // DcmUpload is called before the && test, so every file is tried even after a
                    // failure. Example: three files with the second failing give false, with all
                    // three attempted.
                    sendSuccess = _OISServer.DcmUpload(file, _Config.LocalAE, _Config.RemoteHost, _Config.RemotePort, _Config.RemoteAE) && sendSuccess;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sendSuccess;
        }

        private List<string> LoadRtRecordUIDs()
        {
            List<string> sopInstanceUIDs = new List<string>();
            try
            {
                //Dicom文件解析
                string summaryRecordFile = _SummaryRecordFile.Replace(@".\", CommonHelper.GetStartDirectory() + @"\");
                // _SummaryRecordFile, set by GetDicomData, starts with .\ and was turned into an
                // absolute path under the start directory just above. If it was never set, that
                // Replace call throws.
                DicomFileFormat dicomFileFormat = new DicomFileFormat();
                dicomFileFormat.Load(summaryRecordFile);
                DcmDataset dataset = dicomFileFormat.Dataset;
                // UIDs are collected in the sequence's order, and DownLoadPlan treats the last one
                // as the record to continue from. Without the sequence the list is empty.
                DcmItemSequence sqItemSequence = dataset.GetSQ(DicomTags.ReferencedTreatmentRecordSequence);

                if (sqItemSequence != null)
                {
                    foreach (var item in sqItemSequence.SequenceItems)
                    {
                        string sopInstanceUID = item.Dataset.GetUID(DicomTags.ReferencedSOPInstanceUID).UID;
                        sopInstanceUIDs.Add(sopInstanceUID);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sopInstanceUIDs;
        }

        /// <summary>
        /// 向Dicom Server获取病人计划和治疗记录相关dicom文件： RT Plan,RT Sunmmary Record
        /// </summary>
        /// <param name="aeTitle"></param>
        /// <param name="peerHost"></param>
        /// <param name="peerPort"></param>
        /// <param name="peerAETitle"></param>
        /// <param name="sopInstanceUID"></param>
        /// <param name="type"></param>
        /// <param name="attempts"></param>
        private void DownFile(string aeTitle, string peerHost, int peerPort, string peerAETitle, string sopInstanceUID, string type, int attempts = 3)
        {
            try
            {
                // This retries by calling itself until DownloadDcmFile reports success, at most
                // attempts times in all; the file is then missing from the receive folder.
                if (!_OISServer.DownloadDcmFile(aeTitle, peerHost, peerPort, peerAETitle, sopInstanceUID, type) && attempts > 1)
                {
                    // Each retry passes one less attempt. An exception from DownloadDcmFile is not
                    // retried and propagates to the caller.
                    DownFile(aeTitle, peerHost, peerPort, peerAETitle, sopInstanceUID, type, attempts - 1);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }

}
