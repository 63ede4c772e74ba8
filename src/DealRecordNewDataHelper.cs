/*
 * Reads an RT treatment record from a DICOM file, reports delivered values for one beam, and
 * rebuilds the record's session beam list from a plan configuration and a table of actual delivery
 * results before handing the dataset to a writer. The dataset is loaded in the constructor and
 * reloaded by ReSetDcmDataset, which CreateNewReordList calls first, so each rebuild starts from
 * what is on disk. CreateNewReordList replaces or extends the last session beam with newly built
 * items, each carrying control points derived from plan angles and actual dosage. Couch positions
 * come from one of two coordinate chains chosen by the head frame type. DCMtoTPS then TPS2IEC is
 * used for DISTANCE_METER. Dicom2IEC then an offset compensation is used for LASER_POINTER.
 * TPS2IEC returns nothing and leaves its results in the public Latitude, Longitude and Vertical
 * fields, which are read right after the call.
 */
using Dicom;
using Dicom.Data;
using TORVORO.Common;
using TORVORO.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TORVORO.OIS
{
    /// <summary>
    /// Holds one loaded treatment record with the plan it belongs to. It offers read access to
    /// delivered beam data and a method that rewrites the record's beam list in place.
    /// </summary>
    public class DealRecordNewDataHelper
    {
        /// <summary>
        /// Working copy of the record. CreateNewReordList edits it in memory, and a reload replaces
        /// it with the file's content.
        /// </summary>
        private DcmDataset dataset;
        /// <summary>
        /// Loaded and replaced together with dataset, so both always come from the same read of the
        /// file.
        /// </summary>
        private DcmDataset filemetainfo;
        /// <summary>
        /// Plan used for the dose rate in GetRecordBeamMessage, for beam lookup in GetPlanBeamInfo
        /// and for the final write. CreateNewReordList builds beams from its own argument instead.
        /// </summary>
        private DicomDataSetConfig _planConfig;//计划数据
        /// <summary>
        /// Kept so ReSetDcmDataset can reread the same file the constructor loaded.
        /// </summary>
        private string _filepath;

        /// <summary>
        /// Output of TPS2IEC, overwritten on every call. DCMtoTPS declares locals with the same
        /// names, which shadow these fields, so it leaves them untouched.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public double Vertical;
        /// <summary>
        /// Loads the file immediately with the same options ReSetDcmDataset uses. A load failure
        /// therefore surfaces at construction.
        /// </summary>
        public DealRecordNewDataHelper(string filepath, DicomDataSetConfig planConfig)
        {
            var dicomFile = new DicomFileFormat();
            dicomFile.Load(filepath, null, Dicom.DicomReadOptions.Default | Dicom.DicomReadOptions.ReadLargeOnDemand, false, true);
            this.dataset = dicomFile.Dataset;
            this.filemetainfo = dicomFile.FileMetaInfo;
            this._planConfig = planConfig;
            this._filepath = filepath;
        }
        /// <summary>
        /// 重设dicomdataset
        /// </summary>
        public void ReSetDcmDataset()
        {
            // Rereads the file from _filepath and replaces both datasets. Any in-memory edits from
            // an earlier CreateNewReordList run are dropped.
            var dicomFile = new DicomFileFormat();
            dicomFile.Load(this._filepath, null, Dicom.DicomReadOptions.Default | Dicom.DicomReadOptions.ReadLargeOnDemand, false, true);
            this.dataset = dicomFile.Dataset;
            this.filemetainfo = dicomFile.FileMetaInfo;
        }

        /// <summary>
        /// 获取记录射野信息
        /// </summary>
        /// <param name="beamName">射野名</param>
        /// <returns>计量值|机架角度|剂量率</returns>
        public string GetRecordBeamMessage(string beamName)
        {

            var message = "";
            // Session beams are searched in order, and the first one whose BeamName string equals
            // beamName exactly is used. If none matches, the empty message is returned.
            DcmItemSequence sessionBeamSequence = (DcmItemSequence)dataset.GetItem(DicomTags.TreatmentSessionBeamSequence);

            foreach (var item in sessionBeamSequence.SequenceItems)
            {
                if (item.Dataset.GetElement(DicomTags.BeamName).GetValueString() == beamName)
                {
                    DcmItemSequence controlPointDeliverySequence = (DcmItemSequence)item.Dataset.GetItem(DicomTags.ControlPointDeliverySequence);
                    // Takes the second control point (index 1). In items built by
                    // CreateNewReordList, the first control point always has DeliveredMeterset "0"
                    // and later ones carry the actual dosage.
                    DcmDataset sequencedataset = controlPointDeliverySequence.SequenceItems[1].Dataset;
                    var meterset = sequencedataset.GetElement(DicomTags.DeliveredMeterset).GetValueString();
                    var machineAngle = sequencedataset.GetElement(DicomTags.GantryAngle).GetValueString();
                    // Dose rate is the delivered meterset divided by one hundredth of the plan
                    // beam's Time. For example, meterset 50 with Time 200 gives 50 / 2 = 25.
                    var doserate = (Convert.ToDouble(meterset) / ((_planConfig.beamPlanSequence.FirstOrDefault(o => o.BeamName == beamName).Time) / 100)).ToString();
                    // Joined as the raw strings read from the dataset, for example "50|90|25".
                    message = meterset + "|" + machineAngle + "|" + doserate;
                    break;
                }
            }

            return message;
        }
        /// <summary>
        /// 获取计划数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BeamPlan GetPlanBeamInfo(int index)
        {
            // Indexes only TREATMENT beams, so SETUP beams never shift positions; index 0 is the
            // first treatment beam. The filtered list is rebuilt on each call.
            return _planConfig.beamPlanSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList()[index];
        }

        /// <summary>
        /// 创建新治疗记录条目
        /// </summary>
        /// <param name="dicomDataSetConfig"></param>
        /// <param name="dataTable"></param>
        public void CreateNewReordList(DicomDataSetConfig dicomDataSetConfig, DataTable dataTable, string currentFractionNumber)
        {
            // Collects the items that replace the last session beam at the end of the method, in
            // the order they are added.
            var reordlist = new List<DcmItemSequenceItem>();
            // Reloading first means repeated calls work from the file's content, not from an
            // earlier run's edits.
            ReSetDcmDataset();
            // A fresh SOP Instance UID is written into the dataset and also passed to the writer,
            // so each run yields a new instance identity.
            var SOPInstanceUID = DicomUID.Generate();
            this.dataset.SetString(DicomTags.SOPInstanceUID, SOPInstanceUID.UID);
            DcmItemSequence sessionBeamSequence = (DcmItemSequence)this.dataset.GetItem(DicomTags.TreatmentSessionBeamSequence);
            // Only the last session beam is examined. It is the one that may have been delivered
            // partly.
            DcmDataset dcmDataset = sessionBeamSequence.SequenceItems[sessionBeamSequence.SequenceItems.Count - 1].Dataset;
            DcmItemSequence controlPointDeliverySequence = (DcmItemSequence)dcmDataset.GetItem(DicomTags.ControlPointDeliverySequence);
            // As in GetRecordBeamMessage, the second control point holds the delivered meterset.
            DcmDataset cdDeliveryDcmDataset = controlPointDeliverySequence.SequenceItems[1].Dataset;
            double meterset = Convert.ToDouble(cdDeliveryDcmDataset.GetElement(DicomTags.DeliveredMeterset).GetValueString());
            int skipIndex = 0;
            // The last beam is compared with the treatment plan beam at the same position. For
            // example, with 3 session beams whose last delivered 120 and a plan Time of 120 for
            // treatment beam 2, the beam is kept and building starts at index 3. If it delivered
            // 80, building starts at index 2 and beam 2 is rebuilt from the table.
            if (meterset == GetPlanBeamInfo(sessionBeamSequence.SequenceItems.Count - 1).Time)//如果执行到一半 已加入的下一个射野本来就没要丢弃 将其从假数据中取出来
            {
                reordlist.Add(new DcmItemSequenceItem { Dataset = dcmDataset });
                skipIndex = sessionBeamSequence.SequenceItems.Count;
            }
            else
            {
                skipIndex = sessionBeamSequence.SequenceItems.Count - 1;
            }
            // Start time of the first built beam. Each built beam advances it by its Dosage in
            // minutes.
            var time = DateTime.Now;
            // Session beams are matched to plan beams by position in the TREATMENT-only list, so
            // SETUP beams never count toward skipIndex.
            for (int i = skipIndex; i < dicomDataSetConfig.beamPlanSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT").Count(); i++)//记录需要发生改变的条目
            {

                // The plan beam and its "Actual" row are matched by beam name through
                // CommonHelper. Each row must supply the Percent, Dosage, Angle and Interlock
                // columns read below.
                var planbeam = dicomDataSetConfig.beamPlanSequence.Where(o => o.TreatmentDeliveryType == "TREATMENT").ToList()[i];
                var dataRow = CommonHelper.GetBeamDataRow(planbeam.BeamName, "Actual", dataTable);
                // The test is an exact string comparison. A row of "0%" produces no item at all
                // and does not advance time.
                if(dataRow["Percent"].ToString()!= "0%")
                {
                    // A one-item primary fluence mode sequence is built from the fixed values
                    // NON_STANDARD and FF. Split(',') on a string without commas yields a
                    // one-element array.
                    DcmItemSequence primaryFluenceModeSequence = new DcmItemSequence(DicomTags.PrimaryFluenceModeSequence);
                    DcmDataset PFluenceDataset = new DcmDataset();
                    // Values are set only when AddElement reports that the element was added.
                    if (PFluenceDataset.AddElement(DicomTags.FluenceMode, DicomVR.CS))
                        ((DcmMultiStringElement)PFluenceDataset.GetElement(DicomTags.FluenceMode)).SetValues("NON_STANDARD".Split(','));
                    if (PFluenceDataset.AddElement(DicomTags.FluenceModeID, DicomVR.SH))
                        ((DcmStringElement)PFluenceDataset.GetElement(DicomTags.FluenceModeID)).SetValues("FF".Split(','));

                    DcmItemSequenceItem dcmItemSequenceItem = new DcmItemSequenceItem();
                    dcmItemSequenceItem.Dataset = PFluenceDataset;
                    primaryFluenceModeSequence.AddSequenceItem(dcmItemSequenceItem);
                    DcmDataset cPointDataset = new DcmDataset();
                    cPointDataset.AddItem(primaryFluenceModeSequence);
                    // cPointDataset becomes one session beam item. Its plan-side fields are copied
                    // from planbeam, and its delivery fields come from dataRow.
                    cPointDataset.AddElementWithValue(DicomTags.SourceAxisDistance, planbeam.SourceAxisDistance);     //放射源轴距
                    cPointDataset.AddElementWithValue(DicomTags.BeamName, planbeam.BeamName);     //射野名
                    // Each null plan string is replaced by "" so that SetValues always receives a
                    // non-null single value. The same pattern repeats for the string elements
                    // below.
                    if (cPointDataset.AddElement(DicomTags.RadiationSourceName, DicomVR.LO))
                    {
                        ((DcmStringElement)cPointDataset.GetElement(DicomTags.RadiationSourceName)).SetValues(new String[] {
                            planbeam.PrivateCreator == null?"": planbeam.PrivateCreator});//射线源名称
                    }
                    if (cPointDataset.AddElement(DicomTags.SwitchingStartAngle, DicomVR.DS))
                    {
                        ((DcmMultiStringElement)cPointDataset.GetElement(DicomTags.SwitchingStartAngle)).SetValues(new String[] {
                            planbeam.SwitchingStartAngle == null?"":  planbeam.SwitchingStartAngle });//授权机架起始角 E101A
                    }
                    if (cPointDataset.AddElement(DicomTags.SwitchingStopAngle, DicomVR.DS))
                    {
                        ((DcmMultiStringElement)cPointDataset.GetElement(DicomTags.SwitchingStopAngle)).SetValues(new String[] {
                            planbeam.SwitchingStopAngle == null?"":  planbeam.SwitchingStopAngle
                        });//授权机架停止角 E101B
                    }
                    if (cPointDataset.AddElement(DicomTags.IClearance, DicomVR.IS))
                    {
                        ((DcmMultiStringElement)cPointDataset.GetElement(DicomTags.IClearance)).SetValues(new String[] {
                            planbeam.ClearanceLevel5 == null?"": planbeam.ClearanceLevel5});//碰撞间隙5
                    }
                    if (cPointDataset.AddElement(DicomTags.CollimatorDiameter1, DicomVR.DS))
                    {
                        ((DcmMultiStringElement)cPointDataset.GetElement(DicomTags.CollimatorDiameter1)).SetValues(new String[] {
                            planbeam.CollimatorDiameter1 == null? "":planbeam.CollimatorDiameter1});//准直器直径
                    }
                    // Private element 0x300B,0x1035 is stored as the raw bytes of SwitchingEnable,
                    // encoded with Encoding.Default, which is the system's default code page.
                    if (cPointDataset.AddElement(new DicomTag(0x300B, 0x1035), DicomVR.UN))
                    {
                        ((DcmValueElement<byte>)cPointDataset.GetElement(new DicomTag(0x300B, 0x1035))).
                            SetValues(Encoding.Default.GetBytes(planbeam.SwitchingEnable == null?"": planbeam.SwitchingEnable));//授权运动 E101C
                    }
                    if (cPointDataset.AddElement(DicomTags.InclineAngle, DicomVR.DS))
                    {
                        ((DcmMultiStringElement)cPointDataset.GetElement(DicomTags.InclineAngle)).SetValues(new String[] {
                            planbeam.InclineAngle == null?"": planbeam.InclineAngle});//治疗床倾斜角
                    }
                    // A null pitch angle becomes 0. Otherwise the string is parsed with
                    // float.Parse under the current culture.
                    if (cPointDataset.AddElement(DicomTags.FixationDevicePitchAngle, DicomVR.FL))
                    {
                        ((DcmValueElement<float>)cPointDataset.GetElement(DicomTags.FixationDevicePitchAngle)).
                            SetValues(new float[] { planbeam.FixationDevicePitchAngle == null?0:  float.Parse(planbeam.FixationDevicePitchAngle) });//固定装置仰俯角
                    }
                    cPointDataset.AddElementWithValue(DicomTags.BeamType, planbeam.BeamType);        //射野类型
                    cPointDataset.AddElementWithValue(DicomTags.RadiationType, planbeam.RadiationType);//辐射类型
                    if (cPointDataset.AddElement(DicomTags.RadiationSourceType, DicomVR.CS))//源类型
                    {
                        ((DcmMultiStringElement)cPointDataset.GetElement(DicomTags.RadiationSourceType)).SetValues(
                            new String[] { planbeam.BeamEnergyType == null ? "" : planbeam.BeamEnergyType });
                    }

                    cPointDataset.AddElementWithValue(DicomTags.TreatmentDeliveryType, planbeam.TreatmentDeliveryType);    //治疗技术
                    cPointDataset.AddElementWithValue(DicomTags.NumberOfControlPoints, planbeam.NumberOfControlPoints);    //控制点数
                    cPointDataset.AddElementWithValue(DicomTags.SwingAngle, planbeam.SwingAngle);//平板摆动角
                    cPointDataset.AddElementWithValue(DicomTags.CollisionCheck, planbeam.CollisionCheck); //碰撞检查结果
                    cPointDataset.AddElementWithValue(DicomTags.CollimatorDiameter, planbeam.CollimatorDiameter);//机头摆动角
                    cPointDataset.AddElementWithValue(DicomTags.ReferencedBeamNumber, planbeam.ReferencedBeamNumber);//关联射野号
                    cPointDataset.AddElementWithValue(DicomTags.CurrentFractionNumber, currentFractionNumber);//分次次数
                    // Code "0" is the value kept for fully delivered beams. The MACHINE branch
                    // below calls AddElementWithValue again for the same tag with the Interlock
                    // column.
                    cPointDataset.AddElementWithValue(DicomTags.TreatmentTerminationCode, "0");
                    cPointDataset.AddElementWithValue(DicomTags.TreatmentVerificationStatus, "VERIFIED");//人工确认 
                    // The specified values come from the plan and the delivered values from the
                    // Actual row's Dosage. The treatment time fields reuse those same meterset
                    // numbers.
                    cPointDataset.AddElementWithValue(DicomTags.SpecifiedPrimaryMeterset, planbeam.SpecifiedPrimaryMeterset);//射野计量值
                    // Every specified meterset and time field takes the planned
                    // SpecifiedPrimaryMeterset, and every delivered one the Dosage of the Actual row.
                    cPointDataset.AddElementWithValue(DicomTags.SpecifiedSecondaryMeterset, planbeam.SpecifiedPrimaryMeterset);//射野计量值
                    cPointDataset.AddElementWithValue(DicomTags.DeliveredPrimaryMeterset, dataRow["Dosage"].ToString());//射野计量值
                    cPointDataset.AddElementWithValue(DicomTags.DeliveredSecondaryMeterset, dataRow["Dosage"].ToString());//射野计量值
                    cPointDataset.AddElementWithValue(DicomTags.SpecifiedTreatmentTime, planbeam.SpecifiedPrimaryMeterset);//射野计量值
                    cPointDataset.AddElementWithValue(DicomTags.DeliveredTreatmentTime, dataRow["Dosage"].ToString());//实际完成计量值
                    // Only the exact string "100%" counts as complete. Any other non-zero percent,
                    // such as "60%", gets status MACHINE and the row's Interlock value.
                    if (dataRow["Percent"].ToString()=="100%")
                    {
                        cPointDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "NORMAL");//终止原因
                    }
                    else
                    {
                        cPointDataset.AddElementWithValue(DicomTags.TreatmentTerminationCode, dataRow["Interlock"].ToString());//AIA报出的联锁问题
                        cPointDataset.AddElementWithValue(DicomTags.TreatmentTerminationStatus, "MACHINE");//终止原因
                    }
                    // One control point is built per entry of the plan beam's
                    // angleContentSequence. index tells the first point apart from the rest.
                    DcmItemSequence PointDeliverySequences = new DcmItemSequence(DicomTags.ControlPointDeliverySequence);
                    int index = 0;
                    foreach (var point in planbeam.angleContentSequence)
                    {
                        DcmDataset PointDeliveryDataset = new DcmDataset();
                        PointDeliveryDataset.AddElementWithValue(DicomTags.NominalBeamEnergy, point.NominalBeamEnergy);   //标称加速器射束能量  标称加速器粒子密度修饰点
                        // The meterset is scaled by cumulative weight. For example, weight 0.5
                        // with a final weight of 1 and a specified primary meterset of 200 gives
                        // 100.
                        var SpecifiedMeterset = (point.CumulativeMetersetWeight / planbeam.FinalCumulativeMetersetWeight) * planbeam.SpecifiedPrimaryMeterset;
                        PointDeliveryDataset.AddElementWithValue(DicomTags.SpecifiedMeterset, SpecifiedMeterset);   //射野计量值  剂量份次的权重
                        PointDeliveryDataset.AddElementWithValue(DicomTags.NominalBeamEnergyUnit, point.NominalBeamEnergyUnit);   //标称加速器射线能量单位类型 
                        PointDeliveryDataset.AddElementWithValue(DicomTags.GantryRotationDirection, point.GantryRotationDirection);   //机架转换方向
                        // FameOrigin and IsocenterPosition are backslash-separated triplets. The
                        // chain runs DCMtoTPS and then TPS2IEC, and the results are read back from
                        // the Vertical, Longitude and Latitude fields. They depend only on
                        // planbeam, so every control point of a beam gets the same couch position.
                        if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "DISTANCE_METER")
                        {
                            var FameOriginDcm = planbeam.FameOrigin.Split('\\');

                            var IsocenterPositionDCM = planbeam.IsocenterPosition.Split('\\');

                            var TransformPosition = DCMtoTPS(Convert.ToDouble(IsocenterPositionDCM[0]), Convert.ToDouble(IsocenterPositionDCM[1]), Convert.ToDouble(IsocenterPositionDCM[2]), Convert.ToDouble(FameOriginDcm[0]), Convert.ToDouble(FameOriginDcm[1]), Convert.ToDouble(FameOriginDcm[2]));

                            // An empty or null incline angle is passed as 0.
                            TPS2IEC(TransformPosition[0], TransformPosition[1], TransformPosition[2], Convert.ToDouble(!string.IsNullOrEmpty(planbeam.InclineAngle)? planbeam.InclineAngle: "0"));

                            PointDeliveryDataset.AddElementWithValue(DicomTags.TableTopVerticalPosition, Convert.ToDouble(Vertical));        //治疗床竖直方向移动
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, Convert.ToDouble(Longitude));  //纵向移动
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TableTopLateralPosition, Convert.ToDouble(Latitude));
                        }
                        //如果是激光灯摆位则设计划的补偿量可以不用填
                        if (dicomDataSetConfig.patientInfoConfigData.HeadFrame == "LASER_POINTER")
                        {
                            // In the LASER_POINTER branch the origin defaults to 0,0,0. It is
                            // replaced by FameOrigin when present, unless the model name is "3b"
                            // in any letter case. In that case the first SETUP beam's isocenter is
                            // the origin.
                            double dcmfameoriginlat = 0;
                            double dcmfameoriginlng = 0;
                            double dcmfameoriginvrt = 0;
                            if (planbeam.ManufacturersModelName.ToLower() != "3b")
                            {
                                if (!String.IsNullOrEmpty(planbeam.FameOrigin))
                                {
                                    var FameOrigin = planbeam.FameOrigin.Split('\\');
                                    dcmfameoriginlat = Convert.ToDouble(FameOrigin[0]);
                                    dcmfameoriginlng = Convert.ToDouble(FameOrigin[1]);
                                    dcmfameoriginvrt = Convert.ToDouble(FameOrigin[2]);
                                }
                            }
                            else
                            {
                                var setupBeam = dicomDataSetConfig.beamPlanSequence.Where(o => o.TreatmentDeliveryType == "SETUP").FirstOrDefault();
                                dcmfameoriginlat = Convert.ToDouble(setupBeam.IsocenterPosition.Split('\\')[0]);
                                dcmfameoriginlng = Convert.ToDouble(setupBeam.IsocenterPosition.Split('\\')[1]);
                                dcmfameoriginvrt = Convert.ToDouble(setupBeam.IsocenterPosition.Split('\\')[2]);
                            }
                            double x = 0;
                            double y = 0;
                            double z = 0;
                            // The offset is the beam isocenter minus the chosen origin, taken
                            // component by component.
                            x = Convert.ToDouble(planbeam.IsocenterPosition.Split('\\')[0]) - dcmfameoriginlat;
                            y = Convert.ToDouble(planbeam.IsocenterPosition.Split('\\')[1]) - dcmfameoriginlng;
                            z = Convert.ToDouble(planbeam.IsocenterPosition.Split('\\')[2]) - dcmfameoriginvrt;

                            // For example, an isocenter of "10\20\30" with a zero origin gives
                            // offsets (10, 20, 30). Dicom2IEC turns these into (10, 30, -20), and
                            // the call below receives (-10, -30, 20).
                            Dicom2IEC(ref x, ref y, ref z);
                            // All three rotation angles are zero, since Degree2Radian(0) is 0. The
                            // result is read as lateral, longitudinal and vertical, in that order.
                            var transpos = TranslationbyCompensationAngle.OffectCompensateRotationZXY(-x, -y, -z, -Degree2Radian(0), -Degree2Radian(0), -Degree2Radian(0));

                            var TableTopLateralPosition = transpos[0];
                            var TableTopLongitudinalPosition = transpos[1];
                            var TableTopVerticalPosition = transpos[2];

                            PointDeliveryDataset.AddElementWithValue(DicomTags.TableTopVerticalPosition, Convert.ToDouble(TableTopVerticalPosition));        //治疗床竖直方向移动
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TableTopLongitudinalPosition, Convert.ToDouble(TableTopLongitudinalPosition));  //纵向移动
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TableTopLateralPosition, Convert.ToDouble(TableTopLateralPosition));
                        }
                        // The first control point records the start time, the plan gantry angle,
                        // zero meterset and dose rates, and reference index "0". Every later point
                        // uses reference index "1" regardless of its position.
                        if (index == 0)
                        {
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TreatmentControlPointDate, time.ToString("yyyyMMdd"));
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TreatmentControlPointTime, time.ToString("HHmmss"));

                            PointDeliveryDataset.AddElementWithValue(DicomTags.GantryAngle, point.GantryAngle);
                            PointDeliveryDataset.AddElementWithValue(DicomTags.PatientSupportAngle, point.PatientSupportAngle);//床台角
                            PointDeliveryDataset.AddElementWithValue(DicomTags.DeliveredMeterset, "0");//射野内计量值
                            PointDeliveryDataset.AddElementWithValue(DicomTags.DoseRateDelivered, "0");
                            PointDeliveryDataset.AddElementWithValue(DicomTags.ReferencedControlPointIndex, "0");
                            PointDeliveryDataset.AddElementWithValue(DicomTags.DoseRateSet, "0");//剂量率
                        }
                        else
                        {
                            // Dosage is used as a minute offset. For example, a start of 12:00:00
                            // with Dosage 5 gives a stamp of 120500.
                            var controlPointTime = time.AddMinutes(Convert.ToDouble(dataRow["Dosage"].ToString()));
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TreatmentControlPointDate, controlPointTime.ToString("yyyyMMdd"));
                            PointDeliveryDataset.AddElementWithValue(DicomTags.TreatmentControlPointTime, controlPointTime.ToString("HHmmss"));

                            // Later control points take the gantry angle from the Actual row, not
                            // from the plan point.
                            PointDeliveryDataset.AddElementWithValue(DicomTags.GantryAngle, dataRow["Angle"].ToString());
                            PointDeliveryDataset.AddElementWithValue(DicomTags.PatientSupportAngle, point.PatientSupportAngle);//床台角
                            PointDeliveryDataset.AddElementWithValue(DicomTags.DeliveredMeterset, dataRow["Dosage"].ToString());//当前控制点计量值
                            PointDeliveryDataset.AddElementWithValue(DicomTags.DoseRateSet, point.DoseRateSet.ToString());//设定剂量率
                            // Delivered rate is Dosage divided by the specified meterset, times
                            // the set rate. For example, Dosage 80, SpecifiedMeterset 100 and
                            // DoseRateSet 500 give 400.
                            PointDeliveryDataset.AddElementWithValue(DicomTags.DoseRateDelivered, Convert.ToDouble(dataRow["Dosage"].ToString()) / SpecifiedMeterset * point.DoseRateSet);//真实剂量率  
                            PointDeliveryDataset.AddElementWithValue(DicomTags.ReferencedControlPointIndex, "1");
                        }
                        DcmItemSequenceItem PointDeliveryDatasetitem = new DcmItemSequenceItem();
                        PointDeliveryDatasetitem.Dataset = PointDeliveryDataset;
                        PointDeliverySequences.AddSequenceItem(PointDeliveryDatasetitem);
                        index++;
                    }
                    cPointDataset.AddItem(PointDeliverySequences);
                    // Every built beam gets one referenced dose item with value "unknown" and
                    // reference number "1".
                    DcmItemSequence referencedCalculatedDoseReferenceSequence = new DcmItemSequence(DicomTags.ReferencedCalculatedDoseReferenceSequence);
                    DcmDataset ReferencedDoseReferenceDataset = new DcmDataset();
                    ReferencedDoseReferenceDataset.AddElementWithValue(DicomTags.CalculatedDoseReferenceDoseValue, "unknown");
                    ReferencedDoseReferenceDataset.AddElementWithValue(DicomTags.ReferencedDoseReferenceNumber, "1");
                    DcmItemSequenceItem ReferencedDoseReferenceSQ = new DcmItemSequenceItem();
                    ReferencedDoseReferenceSQ.Dataset = ReferencedDoseReferenceDataset;
                    referencedCalculatedDoseReferenceSequence.AddSequenceItem(ReferencedDoseReferenceSQ);
                    cPointDataset.AddItem(referencedCalculatedDoseReferenceSequence);
                    DcmItemSequenceItem cPointitem = new DcmItemSequenceItem();
                    cPointitem.Dataset = cPointDataset;
                    reordlist.Add(cPointitem);
                    // The next built beam starts where this one ended, counted in Dosage minutes.
                    time = time.AddMinutes(Convert.ToDouble(dataRow["Dosage"].ToString()));
                }
               
            }

            ((DcmItemSequence)this.dataset.GetItem(DicomTags.TreatmentSessionBeamSequence)).SequenceItems
                .Remove(sessionBeamSequence.SequenceItems[sessionBeamSequence.SequenceItems.Count - 1]);//将原数据取出来
            // The last session item was removed just before this loop, and the built items are
            // then appended. When the last beam was complete, it was placed first in reordlist, so
            // it returns to its place ahead of the new beams.
            foreach (var item in reordlist)
            {
                ((DcmItemSequence)this.dataset.GetItem(DicomTags.TreatmentSessionBeamSequence)).AddSequenceItem(item);//再将新数据加进去
            }

            // The private top-level elements 0x300B,0x1028 through 0x300B,0x1080 are filled from
            // patientInfoConfigData, with null becoming "". Each is set only when AddElement
            // reports that it was added.
            if (this.dataset.AddElement(new DicomTag(0x300B, 0x1028), DicomVR.CS))
            {
                ((DcmMultiStringElement)this.dataset.GetElement(new DicomTag(0x300B, 0x1028)))
                    .SetValues(new String[] { dicomDataSetConfig.patientInfoConfigData.CollimatorTolerence == null ? "" : dicomDataSetConfig.patientInfoConfigData.CollimatorTolerence });
            }

            if (this.dataset.AddElement(new DicomTag(0x300B, 0x1029), DicomVR.CS))
            {
                ((DcmMultiStringElement)this.dataset.GetElement(new DicomTag(0x300B, 0x1029)))
                    .SetValues(new String[] { dicomDataSetConfig.patientInfoConfigData.SwingangleTolerence == null ? "" : dicomDataSetConfig.patientInfoConfigData.SwingangleTolerence });
            }

            if (this.dataset.AddElement(new DicomTag(0x300B, 0x1031), DicomVR.DS))
            {
                ((DcmMultiStringElement)this.dataset.GetElement(new DicomTag(0x300B, 0x1031)))
                    .SetValues(new String[] { dicomDataSetConfig.patientInfoConfigData.CouchRegistrationVert == null ? "" : dicomDataSetConfig.patientInfoConfigData.CouchRegistrationVert });
            }
            if (this.dataset.AddElement(new DicomTag(0x300B, 0x1032), DicomVR.DS))
            {
                ((DcmMultiStringElement)this.dataset.GetElement(new DicomTag(0x300B, 0x1032)))
                    .SetValues(new String[] { dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLong == null ? "" : dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLong });
            }
            if (this.dataset.AddElement(new DicomTag(0x300B, 0x1033), DicomVR.DS))
            {
                ((DcmMultiStringElement)this.dataset.GetElement(new DicomTag(0x300B, 0x1033)))
                    .SetValues(new String[] { dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLat == null ? "" : dicomDataSetConfig.patientInfoConfigData.CouchRegistrationLat });
            }

            if (this.dataset.AddElement(new DicomTag(0x300B, 0x1080), DicomVR.DS))
            {
                ((DcmMultiStringElement)this.dataset.GetElement(new DicomTag(0x300B, 0x1080)))
                    .SetValues(new String[] { dicomDataSetConfig.patientInfoConfigData.PatientOrigin == null ? "" : dicomDataSetConfig.patientInfoConfigData.PatientOrigin });
            }


            // The writer receives the field _planConfig, not the dicomDataSetConfig argument,
            // together with the UID generated above.
            WriteDicomHelper.WriteDicomFileRecord(this.dataset, _planConfig, SOPInstanceUID);

        }

        /// <summary>
        /// DCM坐标体系转换到TPS平台坐标体系
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lng"></param>
        /// <param name="vrt"></param>
        /// <param name="fameoriginlat"></param>
        /// <param name="fameoriginlng"></param>
        /// <param name="fameoriginvrt"></param>
        /// <returns></returns>
        public double[] DCMtoTPS(double lat, double lng, double vrt, double fameoriginlat, double fameoriginlng, double fameoriginvrt)
        {
            // Subtracts the origin, negates the longitudinal and vertical parts, then adds 100 to
            // each. For example, isocenter (10, 20, 30) with a zero origin gives (110, 80, 70).
            double[] TransformPosition = new double[3];
            double Latitude = lat - fameoriginlat;
            double Longitude = lng - fameoriginlng;
            double Vertical = vrt - fameoriginvrt;

            Longitude = -Longitude;
            Vertical = -Vertical;
            // 转换到胶片的极坐标系 这个基准坐标只作为计算治疗床的参考值，不作为实际值
            Latitude += 100.0;
            Longitude += 100.0;
            Vertical += 100.0;
            TransformPosition[0] = Latitude;
            TransformPosition[1] = Longitude;
            TransformPosition[2] = Vertical;
            return TransformPosition;
        }
        /// <summary>
        /// TPS坐标体系转成治疗床坐标体系（治疗计划转出的MU值也是考虑了治疗床倾斜时的）
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lng"></param>
        /// <param name="vrt"></param>
        public void TPS2IEC(double lat, double lng, double vrt, double InclineAngle)
        {
            double radius;
            double additionangle;
            // The incline is converted to the angle from vertical in radians. An incline of 90
            // makes Ratea 0, Rcos 0 turns off both rotation terms, and then only the shifts
            // remain.
            double Ratea = (90.0 - InclineAngle) * Math.PI / 180.0;
            int Rcos = 1;
            if (Ratea == 0.0)
            {
                Rcos = 0;
            }

            // With input (110, 80, 70), Latitude is 100 - 110 = -10.
            Latitude = 100.0 - lat;

            // radius and additionangle describe the point (100 - vrt + 79.5, lng - 100) in polar
            // form. For the input above this is (109.5, -20), giving a radius of about 111.3 and
            // an angle of about -0.181.
            radius = Math.Sqrt((100.0 - vrt + 79.5) * (100.0 - vrt + 79.5) + (100.0 - lng) * (100.0 - lng));
            additionangle = Math.Atan((lng - 100.0) / (100.0 - vrt + 79.5));
            // With incline 90 the input above gives Longitude 995 - 30 = 965 and Vertical 20. With
            // incline 0 (Ratea π/2), the rotation gives Longitude 965 - (20 - 109.5) = 1054.5 and
            // Vertical 20 - (109.5 + 20) = -109.5.
            Longitude = 995.0 - (100.0 - vrt) - Rcos * (radius * Math.Cos(additionangle + Ratea) - (100.0 - vrt + 79.5));
            Vertical = 100.0 - lng - Rcos * (Math.Sin(additionangle + Ratea) * radius - (lng - 100.0));
        }

        /// <summary>
        /// DCM坐标转病床坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        int Dicom2IEC(ref double x, ref double y, ref double z)
        {
            // Swaps axes in place: (x, y, z) becomes (x, z, -y), so (10, 20, 30) becomes (10, 30,
            // -20). The return value is always 0.
            double t = 0;

            t = y;
            y = z;
            z = -t;

            return 0;
        }

        /// <summary>
        /// 角度转弧度
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        double Degree2Radian(double degree)
        {
            // For example, 180 gives π and 90 gives π/2.
            return degree * Math.PI / 180;
        }
    }
}
