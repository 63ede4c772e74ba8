// Part of the stand-in for the DICOM toolkit (written from its callers in TORVORO.OIS).
namespace Dicom.Data
{
    /// <summary>
    /// The tags that TORVORO.OIS names, with the number and VR of DICOM PS3.6; those the standard
    /// lacks are the product's private tags in group 300B (see README.md). Each tag's VR is also
    /// the dictionary entry that gives implicit-VR elements their VR.
    /// </summary>
    public static class DicomTags
    {
        // An explicit static constructor makes the fields (and so the dictionary) be set up
        // exactly when DcmDictionary asks for them.
        static DicomTags() { }

        private static DicomTag Tag(ushort group, ushort element, DicomVR vr)
        {
            var tag = new DicomTag(group, element);
            DcmDictionary.Register(tag, vr);
            return tag;
        }

        #region Group 0002: File meta information
        /// <summary>MediaStorageSOPClassUID (0002,0002), UI.</summary>
        public static readonly DicomTag MediaStorageSOPClassUID = Tag(0x0002, 0x0002, DicomVR.UI);
        /// <summary>MediaStorageSOPInstanceUID (0002,0003), UI.</summary>
        public static readonly DicomTag MediaStorageSOPInstanceUID = Tag(0x0002, 0x0003, DicomVR.UI);
        /// <summary>TransferSyntaxUID (0002,0010), UI.</summary>
        public static readonly DicomTag TransferSyntaxUID = Tag(0x0002, 0x0010, DicomVR.UI);
        /// <summary>ImplementationClassUID (0002,0012), UI.</summary>
        public static readonly DicomTag ImplementationClassUID = Tag(0x0002, 0x0012, DicomVR.UI);
        /// <summary>ImplementationVersionName (0002,0013), SH.</summary>
        public static readonly DicomTag ImplementationVersionName = Tag(0x0002, 0x0013, DicomVR.SH);
        /// <summary>SourceApplicationEntityTitle (0002,0016), AE.</summary>
        public static readonly DicomTag SourceApplicationEntityTitle = Tag(0x0002, 0x0016, DicomVR.AE);
        #endregion

        #region Group 0008: Identification
        /// <summary>SpecificCharacterSet (0008,0005), CS.</summary>
        public static readonly DicomTag SpecificCharacterSet = Tag(0x0008, 0x0005, DicomVR.CS);
        /// <summary>InstanceCreationDate (0008,0012), DA.</summary>
        public static readonly DicomTag InstanceCreationDate = Tag(0x0008, 0x0012, DicomVR.DA);
        /// <summary>InstanceCreationTime (0008,0013), TM.</summary>
        public static readonly DicomTag InstanceCreationTime = Tag(0x0008, 0x0013, DicomVR.TM);
        /// <summary>SOPClassUID (0008,0016), UI.</summary>
        public static readonly DicomTag SOPClassUID = Tag(0x0008, 0x0016, DicomVR.UI);
        /// <summary>SOPInstanceUID (0008,0018), UI.</summary>
        public static readonly DicomTag SOPInstanceUID = Tag(0x0008, 0x0018, DicomVR.UI);
        /// <summary>StudyDate (0008,0020), DA.</summary>
        public static readonly DicomTag StudyDate = Tag(0x0008, 0x0020, DicomVR.DA);
        /// <summary>StudyTime (0008,0030), TM.</summary>
        public static readonly DicomTag StudyTime = Tag(0x0008, 0x0030, DicomVR.TM);
        /// <summary>Modality (0008,0060), CS.</summary>
        public static readonly DicomTag Modality = Tag(0x0008, 0x0060, DicomVR.CS);
        /// <summary>Manufacturer (0008,0070), LO.</summary>
        public static readonly DicomTag Manufacturer = Tag(0x0008, 0x0070, DicomVR.LO);
        /// <summary>InstitutionName (0008,0080), LO.</summary>
        public static readonly DicomTag InstitutionName = Tag(0x0008, 0x0080, DicomVR.LO);
        /// <summary>ReferringPhysicianName (0008,0090), PN.</summary>
        public static readonly DicomTag ReferringPhysiciansName = Tag(0x0008, 0x0090, DicomVR.PN);
        /// <summary>SeriesDescription (0008,103E), LO.</summary>
        public static readonly DicomTag SeriesDescription = Tag(0x0008, 0x103E, DicomVR.LO);
        /// <summary>PhysiciansOfRecord (0008,1048), PN.</summary>
        public static readonly DicomTag PhysiciansOfRecord = Tag(0x0008, 0x1048, DicomVR.PN);
        /// <summary>ManufacturerModelName (0008,1090), LO.</summary>
        public static readonly DicomTag ManufacturersModelName = Tag(0x0008, 0x1090, DicomVR.LO);
        /// <summary>ReferencedSOPClassUID (0008,1150), UI.</summary>
        public static readonly DicomTag ReferencedSOPClassUID = Tag(0x0008, 0x1150, DicomVR.UI);
        /// <summary>ReferencedSOPInstanceUID (0008,1155), UI.</summary>
        public static readonly DicomTag ReferencedSOPInstanceUID = Tag(0x0008, 0x1155, DicomVR.UI);
        #endregion

        #region Group 0010: Patient
        /// <summary>PatientName (0010,0010), PN.</summary>
        public static readonly DicomTag PatientsName = Tag(0x0010, 0x0010, DicomVR.PN);
        /// <summary>PatientID (0010,0020), LO.</summary>
        public static readonly DicomTag PatientID = Tag(0x0010, 0x0020, DicomVR.LO);
        /// <summary>PatientBirthDate (0010,0030), DA.</summary>
        public static readonly DicomTag PatientsBirthDate = Tag(0x0010, 0x0030, DicomVR.DA);
        /// <summary>PatientBirthTime (0010,0032), TM.</summary>
        public static readonly DicomTag PatientsBirthTime = Tag(0x0010, 0x0032, DicomVR.TM);
        /// <summary>PatientSex (0010,0040), CS.</summary>
        public static readonly DicomTag PatientsSex = Tag(0x0010, 0x0040, DicomVR.CS);
        /// <summary>PatientAddress (0010,1040), LO.</summary>
        public static readonly DicomTag PatientsAddress = Tag(0x0010, 0x1040, DicomVR.LO);
        /// <summary>ReferencedPatientPhotoSequence (0010,1100), SQ.</summary>
        public static readonly DicomTag ReferencedPatientPhotoSequence = Tag(0x0010, 0x1100, DicomVR.SQ);
        /// <summary>PatientTelephoneNumbers (0010,2154), SH.</summary>
        public static readonly DicomTag PatientsTelephoneNumbers = Tag(0x0010, 0x2154, DicomVR.SH);
        /// <summary>PatientComments (0010,4000), LT.</summary>
        public static readonly DicomTag PatientComments = Tag(0x0010, 0x4000, DicomVR.LT);
        #endregion

        #region Group 0018: Acquisition and equipment
        /// <summary>DeviceSerialNumber (0018,1000), LO.</summary>
        public static readonly DicomTag DeviceSerialNumber = Tag(0x0018, 0x1000, DicomVR.LO);
        /// <summary>SoftwareVersions (0018,1020), LO.</summary>
        public static readonly DicomTag SoftwareVersions = Tag(0x0018, 0x1020, DicomVR.LO);
        /// <summary>SpatialResolution (0018,1050), DS.</summary>
        public static readonly DicomTag SpatialResolution = Tag(0x0018, 0x1050, DicomVR.DS);
        /// <summary>DateOfLastCalibration (0018,1200), DA.</summary>
        public static readonly DicomTag DateOfLastCalibration = Tag(0x0018, 0x1200, DicomVR.DA);
        /// <summary>TimeOfLastCalibration (0018,1201), TM.</summary>
        public static readonly DicomTag TimeOfLastCalibration = Tag(0x0018, 0x1201, DicomVR.TM);
        /// <summary>PatientPosition (0018,5100), CS.</summary>
        public static readonly DicomTag PatientPosition = Tag(0x0018, 0x5100, DicomVR.CS);
        #endregion

        #region Group 0020: Relationship
        /// <summary>StudyInstanceUID (0020,000D), UI.</summary>
        public static readonly DicomTag StudyInstanceUID = Tag(0x0020, 0x000D, DicomVR.UI);
        /// <summary>SeriesInstanceUID (0020,000E), UI.</summary>
        public static readonly DicomTag SeriesInstanceUID = Tag(0x0020, 0x000E, DicomVR.UI);
        /// <summary>StudyID (0020,0010), SH.</summary>
        public static readonly DicomTag StudyID = Tag(0x0020, 0x0010, DicomVR.SH);
        /// <summary>SeriesNumber (0020,0011), IS.</summary>
        public static readonly DicomTag SeriesNumber = Tag(0x0020, 0x0011, DicomVR.IS);
        /// <summary>InstanceNumber (0020,0013), IS.</summary>
        public static readonly DicomTag InstanceNumber = Tag(0x0020, 0x0013, DicomVR.IS);
        #endregion

        #region Group 0076: Implant templates
        /// <summary>ImplantAssemblyTemplateName (0076,0001), LO.</summary>
        public static readonly DicomTag ImplantAssemblyTemplateName = Tag(0x0076, 0x0001, DicomVR.LO);
        #endregion

        #region Group 3002: RT image
        /// <summary>PrimaryFluenceModeSequence (3002,0050), SQ.</summary>
        public static readonly DicomTag PrimaryFluenceModeSequence = Tag(0x3002, 0x0050, DicomVR.SQ);
        /// <summary>FluenceMode (3002,0051), CS.</summary>
        public static readonly DicomTag FluenceMode = Tag(0x3002, 0x0051, DicomVR.CS);
        /// <summary>FluenceModeID (3002,0052), SH.</summary>
        public static readonly DicomTag FluenceModeID = Tag(0x3002, 0x0052, DicomVR.SH);
        #endregion

        #region Group 3008: RT treatment record
        /// <summary>TreatmentSessionBeamSequence (3008,0020), SQ.</summary>
        public static readonly DicomTag TreatmentSessionBeamSequence = Tag(0x3008, 0x0020, DicomVR.SQ);
        /// <summary>CurrentFractionNumber (3008,0022), IS.</summary>
        public static readonly DicomTag CurrentFractionNumber = Tag(0x3008, 0x0022, DicomVR.IS);
        /// <summary>TreatmentControlPointDate (3008,0024), DA.</summary>
        public static readonly DicomTag TreatmentControlPointDate = Tag(0x3008, 0x0024, DicomVR.DA);
        /// <summary>TreatmentControlPointTime (3008,0025), TM.</summary>
        public static readonly DicomTag TreatmentControlPointTime = Tag(0x3008, 0x0025, DicomVR.TM);
        /// <summary>TreatmentTerminationStatus (3008,002A), CS.</summary>
        public static readonly DicomTag TreatmentTerminationStatus = Tag(0x3008, 0x002A, DicomVR.CS);
        /// <summary>TreatmentTerminationCode (3008,002B), SH.</summary>
        public static readonly DicomTag TreatmentTerminationCode = Tag(0x3008, 0x002B, DicomVR.SH);
        /// <summary>TreatmentVerificationStatus (3008,002C), CS.</summary>
        public static readonly DicomTag TreatmentVerificationStatus = Tag(0x3008, 0x002C, DicomVR.CS);
        /// <summary>ReferencedTreatmentRecordSequence (3008,0030), SQ.</summary>
        public static readonly DicomTag ReferencedTreatmentRecordSequence = Tag(0x3008, 0x0030, DicomVR.SQ);
        /// <summary>SpecifiedPrimaryMeterset (3008,0032), DS.</summary>
        public static readonly DicomTag SpecifiedPrimaryMeterset = Tag(0x3008, 0x0032, DicomVR.DS);
        /// <summary>SpecifiedSecondaryMeterset (3008,0033), DS.</summary>
        public static readonly DicomTag SpecifiedSecondaryMeterset = Tag(0x3008, 0x0033, DicomVR.DS);
        /// <summary>DeliveredPrimaryMeterset (3008,0036), DS.</summary>
        public static readonly DicomTag DeliveredPrimaryMeterset = Tag(0x3008, 0x0036, DicomVR.DS);
        /// <summary>DeliveredSecondaryMeterset (3008,0037), DS.</summary>
        public static readonly DicomTag DeliveredSecondaryMeterset = Tag(0x3008, 0x0037, DicomVR.DS);
        /// <summary>SpecifiedTreatmentTime (3008,003A), DS.</summary>
        public static readonly DicomTag SpecifiedTreatmentTime = Tag(0x3008, 0x003A, DicomVR.DS);
        /// <summary>DeliveredTreatmentTime (3008,003B), DS.</summary>
        public static readonly DicomTag DeliveredTreatmentTime = Tag(0x3008, 0x003B, DicomVR.DS);
        /// <summary>ControlPointDeliverySequence (3008,0040), SQ.</summary>
        public static readonly DicomTag ControlPointDeliverySequence = Tag(0x3008, 0x0040, DicomVR.SQ);
        /// <summary>SpecifiedMeterset (3008,0042), DS.</summary>
        public static readonly DicomTag SpecifiedMeterset = Tag(0x3008, 0x0042, DicomVR.DS);
        /// <summary>DeliveredMeterset (3008,0044), DS.</summary>
        public static readonly DicomTag DeliveredMeterset = Tag(0x3008, 0x0044, DicomVR.DS);
        /// <summary>DoseRateDelivered (3008,0048), DS.</summary>
        public static readonly DicomTag DoseRateDelivered = Tag(0x3008, 0x0048, DicomVR.DS);
        /// <summary>FirstTreatmentDate (3008,0054), DA.</summary>
        public static readonly DicomTag FirstTreatmentDate = Tag(0x3008, 0x0054, DicomVR.DA);
        /// <summary>NumberOfFractionsDelivered (3008,005A), IS.</summary>
        public static readonly DicomTag NumberOfFractionsDelivered = Tag(0x3008, 0x005A, DicomVR.IS);
        /// <summary>CalculatedDoseReferenceDoseValue (3008,0076), DS.</summary>
        public static readonly DicomTag CalculatedDoseReferenceDoseValue = Tag(0x3008, 0x0076, DicomVR.DS);
        /// <summary>ReferencedCalculatedDoseReferenceSequence (3008,0090), SQ.</summary>
        public static readonly DicomTag ReferencedCalculatedDoseReferenceSequence = Tag(0x3008, 0x0090, DicomVR.SQ);
        /// <summary>CurrentTreatmentStatus (3008,0200), CS.</summary>
        public static readonly DicomTag CurrentTreatmentStatus = Tag(0x3008, 0x0200, DicomVR.CS);
        /// <summary>FractionGroupSummarySequence (3008,0220), SQ.</summary>
        public static readonly DicomTag FractionGroupSummarySequence = Tag(0x3008, 0x0220, DicomVR.SQ);
        /// <summary>ReferencedFractionNumber (3008,0223), IS.</summary>
        public static readonly DicomTag ReferencedFractionNumber = Tag(0x3008, 0x0223, DicomVR.IS);
        /// <summary>FractionStatusSummarySequence (3008,0240), SQ.</summary>
        public static readonly DicomTag FractionStatusSummarySequence = Tag(0x3008, 0x0240, DicomVR.SQ);
        /// <summary>TreatmentDate (3008,0250), DA.</summary>
        public static readonly DicomTag TreatmentDate = Tag(0x3008, 0x0250, DicomVR.DA);
        /// <summary>TreatmentTime (3008,0251), TM.</summary>
        public static readonly DicomTag TreatmentTime = Tag(0x3008, 0x0251, DicomVR.TM);
        #endregion

        #region Group 300A: RT plan
        /// <summary>RTPlanName (300A,0003), LO.</summary>
        public static readonly DicomTag RTPlanName = Tag(0x300A, 0x0003, DicomVR.LO);
        /// <summary>RTPlanDate (300A,0006), DA.</summary>
        public static readonly DicomTag RTPlanDate = Tag(0x300A, 0x0006, DicomVR.DA);
        /// <summary>RETIRED_TreatmentSites (300A,000B), LO.</summary>
        public static readonly DicomTag TreatmentSites = Tag(0x300A, 0x000B, DicomVR.LO);
        /// <summary>NominalBeamEnergyUnit (300A,0015), CS.</summary>
        public static readonly DicomTag NominalBeamEnergyUnit = Tag(0x300A, 0x0015, DicomVR.CS);
        /// <summary>ToleranceTableSequence (300A,0040), SQ.</summary>
        public static readonly DicomTag ToleranceTableSequence = Tag(0x300A, 0x0040, DicomVR.SQ);
        /// <summary>ToleranceTableNumber (300A,0042), IS.</summary>
        public static readonly DicomTag ToleranceTableNumber = Tag(0x300A, 0x0042, DicomVR.IS);
        /// <summary>GantryAngleTolerance (300A,0044), DS.</summary>
        public static readonly DicomTag GantryAngleTolerance = Tag(0x300A, 0x0044, DicomVR.DS);
        /// <summary>FractionGroupSequence (300A,0070), SQ.</summary>
        public static readonly DicomTag FractionGroupSequence = Tag(0x300A, 0x0070, DicomVR.SQ);
        /// <summary>FractionGroupNumber (300A,0071), IS.</summary>
        public static readonly DicomTag FractionGroupNumber = Tag(0x300A, 0x0071, DicomVR.IS);
        /// <summary>NumberOfFractionsPlanned (300A,0078), IS.</summary>
        public static readonly DicomTag NumberOfFractionsPlanned = Tag(0x300A, 0x0078, DicomVR.IS);
        /// <summary>NumberOfBeams (300A,0080), IS.</summary>
        public static readonly DicomTag NumberOfBeams = Tag(0x300A, 0x0080, DicomVR.IS);
        /// <summary>BeamMeterset (300A,0086), DS.</summary>
        public static readonly DicomTag BeamMeterset = Tag(0x300A, 0x0086, DicomVR.DS);
        /// <summary>BeamSequence (300A,00B0), SQ.</summary>
        public static readonly DicomTag BeamSequence = Tag(0x300A, 0x00B0, DicomVR.SQ);
        /// <summary>TreatmentMachineName (300A,00B2), SH.</summary>
        public static readonly DicomTag TreatmentMachineName = Tag(0x300A, 0x00B2, DicomVR.SH);
        /// <summary>PrimaryDosimeterUnit (300A,00B3), CS.</summary>
        public static readonly DicomTag PrimaryDosimeterUnit = Tag(0x300A, 0x00B3, DicomVR.CS);
        /// <summary>SourceAxisDistance (300A,00B4), DS.</summary>
        public static readonly DicomTag SourceAxisDistance = Tag(0x300A, 0x00B4, DicomVR.DS);
        /// <summary>RTBeamLimitingDeviceType (300A,00B8), CS.</summary>
        public static readonly DicomTag RTBeamLimitingDeviceType = Tag(0x300A, 0x00B8, DicomVR.CS);
        /// <summary>BeamNumber (300A,00C0), IS.</summary>
        public static readonly DicomTag BeamNumber = Tag(0x300A, 0x00C0, DicomVR.IS);
        /// <summary>BeamName (300A,00C2), LO.</summary>
        public static readonly DicomTag BeamName = Tag(0x300A, 0x00C2, DicomVR.LO);
        /// <summary>BeamType (300A,00C4), CS.</summary>
        public static readonly DicomTag BeamType = Tag(0x300A, 0x00C4, DicomVR.CS);
        /// <summary>RadiationType (300A,00C6), CS.</summary>
        public static readonly DicomTag RadiationType = Tag(0x300A, 0x00C6, DicomVR.CS);
        /// <summary>TreatmentDeliveryType (300A,00CE), CS.</summary>
        public static readonly DicomTag TreatmentDeliveryType = Tag(0x300A, 0x00CE, DicomVR.CS);
        /// <summary>FinalCumulativeMetersetWeight (300A,010E), DS.</summary>
        public static readonly DicomTag FinalCumulativeMetersetWeight = Tag(0x300A, 0x010E, DicomVR.DS);
        /// <summary>NumberOfControlPoints (300A,0110), IS.</summary>
        public static readonly DicomTag NumberOfControlPoints = Tag(0x300A, 0x0110, DicomVR.IS);
        /// <summary>ControlPointSequence (300A,0111), SQ.</summary>
        public static readonly DicomTag ControlPointSequence = Tag(0x300A, 0x0111, DicomVR.SQ);
        /// <summary>ControlPointIndex (300A,0112), IS.</summary>
        public static readonly DicomTag ControlPointIndex = Tag(0x300A, 0x0112, DicomVR.IS);
        /// <summary>NominalBeamEnergy (300A,0114), DS.</summary>
        public static readonly DicomTag NominalBeamEnergy = Tag(0x300A, 0x0114, DicomVR.DS);
        /// <summary>DoseRateSet (300A,0115), DS.</summary>
        public static readonly DicomTag DoseRateSet = Tag(0x300A, 0x0115, DicomVR.DS);
        /// <summary>BeamLimitingDevicePositionSequence (300A,011A), SQ.</summary>
        public static readonly DicomTag BeamLimitingDevicePositionSequence = Tag(0x300A, 0x011A, DicomVR.SQ);
        /// <summary>LeafJawPositions (300A,011C), DS.</summary>
        public static readonly DicomTag LeafJawPositions = Tag(0x300A, 0x011C, DicomVR.DS);
        /// <summary>GantryAngle (300A,011E), DS.</summary>
        public static readonly DicomTag GantryAngle = Tag(0x300A, 0x011E, DicomVR.DS);
        /// <summary>GantryRotationDirection (300A,011F), CS.</summary>
        public static readonly DicomTag GantryRotationDirection = Tag(0x300A, 0x011F, DicomVR.CS);
        /// <summary>BeamLimitingDeviceAngle (300A,0120), DS.</summary>
        public static readonly DicomTag BeamLimitingDeviceAngle = Tag(0x300A, 0x0120, DicomVR.DS);
        /// <summary>BeamLimitingDeviceRotationDirection (300A,0121), CS.</summary>
        public static readonly DicomTag BeamLimitingDeviceRotationDirection = Tag(0x300A, 0x0121, DicomVR.CS);
        /// <summary>PatientSupportAngle (300A,0122), DS.</summary>
        public static readonly DicomTag PatientSupportAngle = Tag(0x300A, 0x0122, DicomVR.DS);
        /// <summary>TableTopVerticalPosition (300A,0128), DS.</summary>
        public static readonly DicomTag TableTopVerticalPosition = Tag(0x300A, 0x0128, DicomVR.DS);
        /// <summary>TableTopLongitudinalPosition (300A,0129), DS.</summary>
        public static readonly DicomTag TableTopLongitudinalPosition = Tag(0x300A, 0x0129, DicomVR.DS);
        /// <summary>TableTopLateralPosition (300A,012A), DS.</summary>
        public static readonly DicomTag TableTopLateralPosition = Tag(0x300A, 0x012A, DicomVR.DS);
        /// <summary>IsocenterPosition (300A,012C), DS.</summary>
        public static readonly DicomTag IsocenterPosition = Tag(0x300A, 0x012C, DicomVR.DS);
        /// <summary>CumulativeMetersetWeight (300A,0134), DS.</summary>
        public static readonly DicomTag CumulativeMetersetWeight = Tag(0x300A, 0x0134, DicomVR.DS);
        /// <summary>PatientSetupSequence (300A,0180), SQ.</summary>
        public static readonly DicomTag PatientSetupSequence = Tag(0x300A, 0x0180, DicomVR.SQ);
        /// <summary>PatientSetupNumber (300A,0182), IS.</summary>
        public static readonly DicomTag PatientSetupNumber = Tag(0x300A, 0x0182, DicomVR.IS);
        /// <summary>FixationDeviceSequence (300A,0190), SQ.</summary>
        public static readonly DicomTag FixationDeviceSequence = Tag(0x300A, 0x0190, DicomVR.SQ);
        /// <summary>FixationDeviceType (300A,0192), CS.</summary>
        public static readonly DicomTag FixationDeviceType = Tag(0x300A, 0x0192, DicomVR.CS);
        /// <summary>FixationDevicePitchAngle (300A,0199), FL.</summary>
        public static readonly DicomTag FixationDevicePitchAngle = Tag(0x300A, 0x0199, DicomVR.FL);
        /// <summary>SetupDeviceSequence (300A,01B4), SQ.</summary>
        public static readonly DicomTag SetupDeviceSequence = Tag(0x300A, 0x01B4, DicomVR.SQ);
        /// <summary>SetupDeviceType (300A,01B6), CS.</summary>
        public static readonly DicomTag SetupDeviceType = Tag(0x300A, 0x01B6, DicomVR.CS);
        /// <summary>TreatmentMachineSequence (300A,0206), SQ.</summary>
        public static readonly DicomTag TreatmentMachineSequence = Tag(0x300A, 0x0206, DicomVR.SQ);
        #endregion

        #region Group 300C: RT references
        /// <summary>ReferencedRTPlanSequence (300C,0002), SQ.</summary>
        public static readonly DicomTag ReferencedRTPlanSequence = Tag(0x300C, 0x0002, DicomVR.SQ);
        /// <summary>ReferencedBeamSequence (300C,0004), SQ.</summary>
        public static readonly DicomTag ReferencedBeamSequence = Tag(0x300C, 0x0004, DicomVR.SQ);
        /// <summary>ReferencedBeamNumber (300C,0006), IS.</summary>
        public static readonly DicomTag ReferencedBeamNumber = Tag(0x300C, 0x0006, DicomVR.IS);
        /// <summary>ReferencedFractionGroupNumber (300C,0022), IS.</summary>
        public static readonly DicomTag ReferencedFractionGroupNumber = Tag(0x300C, 0x0022, DicomVR.IS);
        /// <summary>ReferencedDoseReferenceNumber (300C,0051), IS.</summary>
        public static readonly DicomTag ReferencedDoseReferenceNumber = Tag(0x300C, 0x0051, DicomVR.IS);
        /// <summary>ReferencedStructureSetSequence (300C,0060), SQ.</summary>
        public static readonly DicomTag ReferencedStructureSetSequence = Tag(0x300C, 0x0060, DicomVR.SQ);
        /// <summary>ReferencedPatientSetupNumber (300C,006A), IS.</summary>
        public static readonly DicomTag ReferencedPatientSetupNumber = Tag(0x300C, 0x006A, DicomVR.IS);
        /// <summary>ReferencedToleranceTableNumber (300C,00A0), IS.</summary>
        public static readonly DicomTag ReferencedToleranceTableNumber = Tag(0x300C, 0x00A0, DicomVR.IS);
        /// <summary>ReferencedControlPointIndex (300C,00F0), IS.</summary>
        public static readonly DicomTag ReferencedControlPointIndex = Tag(0x300C, 0x00F0, DicomVR.IS);
        #endregion

        #region Group 300E: Review
        /// <summary>ApprovalStatus (300E,0002), CS.</summary>
        public static readonly DicomTag ApprovalStatus = Tag(0x300E, 0x0002, DicomVR.CS);
        #endregion

        #region Group 300B: private tags of the product
        /// <summary>Private creator of block 10 (300B,0010), LO.</summary>
        public static readonly DicomTag PrivateCreator = Tag(0x300B, 0x0010, DicomVR.LO);
        /// <summary>Switching start angle (300B,1011), DS.</summary>
        public static readonly DicomTag SwitchingStartAngle = Tag(0x300B, 0x1011, DicomVR.DS);
        /// <summary>Switching stop angle (300B,1012), DS.</summary>
        public static readonly DicomTag SwitchingStopAngle = Tag(0x300B, 0x1012, DicomVR.DS);
        /// <summary>Clearance level 5 (300B,1015), IS.</summary>
        public static readonly DicomTag IClearance = Tag(0x300B, 0x1015, DicomVR.IS);
        /// <summary>Collimator diameter of the control point (300B,1024), DS.</summary>
        public static readonly DicomTag CollimatorDiameter1 = Tag(0x300B, 0x1024, DicomVR.DS);
        /// <summary>The plan's doctor (300B,1027), PN.</summary>
        public static readonly DicomTag PlanDoctor = Tag(0x300B, 0x1027, DicomVR.PN);
        /// <summary>Collimator tolerance (300B,1028), CS.</summary>
        public static readonly DicomTag CollimatorTolerence = Tag(0x300B, 0x1028, DicomVR.CS);
        /// <summary>Swing angle tolerance (300B,1029), CS.</summary>
        public static readonly DicomTag SwingangleTolerence = Tag(0x300B, 0x1029, DicomVR.CS);
        /// <summary>Couch registration, vertical (300B,1031), DS.</summary>
        public static readonly DicomTag CouchRegistrationVert = Tag(0x300B, 0x1031, DicomVR.DS);
        /// <summary>Couch registration, longitudinal (300B,1032), DS.</summary>
        public static readonly DicomTag CouchRegistrationLong = Tag(0x300B, 0x1032, DicomVR.DS);
        /// <summary>Couch registration, lateral (300B,1033), DS.</summary>
        public static readonly DicomTag CouchRegistrationLat = Tag(0x300B, 0x1033, DicomVR.DS);
        /// <summary>Switching enable (300B,1035), LO; the writers of src/ add it as UN.</summary>
        public static readonly DicomTag SwitchingEnable = Tag(0x300B, 0x1035, DicomVR.LO);
        /// <summary>Swing angle (300B,1040), DS.</summary>
        public static readonly DicomTag SwingAngle = Tag(0x300B, 0x1040, DicomVR.DS);
        /// <summary>Collision check result (300B,1041), LO.</summary>
        public static readonly DicomTag CollisionCheck = Tag(0x300B, 0x1041, DicomVR.LO);
        /// <summary>Collimator diameter of the beam (300B,1042), DS.</summary>
        public static readonly DicomTag CollimatorDiameter = Tag(0x300B, 0x1042, DicomVR.DS);
        /// <summary>Couch incline angle (300B,1043), DS.</summary>
        public static readonly DicomTag InclineAngle = Tag(0x300B, 0x1043, DicomVR.DS);
        /// <summary>Radiation source name (300B,1044), LO.</summary>
        public static readonly DicomTag RadiationSourceName = Tag(0x300B, 0x1044, DicomVR.LO);
        /// <summary>Radiation source type, e.g. FocusedCo60 or ConformalLinac (300B,1045), CS.</summary>
        public static readonly DicomTag RadiationSourceType = Tag(0x300B, 0x1045, DicomVR.CS);
        /// <summary>Image method: the ExtendedSetupInterface XML (300B,1046), UT.</summary>
        public static readonly DicomTag ImageMethod = Tag(0x300B, 0x1046, DicomVR.UT);
        /// <summary>Last treated fraction, in summary records (300B,1047), SL.</summary>
        public static readonly DicomTag LastTreatedFraction = Tag(0x300B, 0x1047, DicomVR.SL);
        /// <summary>Frame origin (300B,1080), DS.</summary>
        public static readonly DicomTag FameOrigin = Tag(0x300B, 0x1080, DicomVR.DS);
        #endregion
    }
}
