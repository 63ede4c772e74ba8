/*
 * Defines XmlSerializer mappings for two XML shapes: a ScheduleList of PatientData entries, and a
 * ScheduledActivityRecord describing one scheduled activity and its plan. Each nested element gets
 * its own small class with a private field and a public get/set property, and the serializer reads
 * and writes only those public properties. Numeric members use narrow types such as byte and
 * ushort, so deserialization fails on out-of-range values instead of clamping them. The only
 * collection is the top-level patient list; Courses, PlanInstanceUIDs and Plans each hold a single
 * child.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TORVORO.OIS
{
    /// <summary>
    /// AnonymousType = true only affects schema generation, where these classes are emitted as
    /// inline types instead of named ones. It does not change how instances are read or written.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class ScheduleList
    {
        /// <summary>
        /// Has no initializer, so a ScheduleList built in code has PatientData null until something
        /// assigns it.
        /// </summary>
        private List<PatientData> patientData;
       
        /// <summary>
        /// XmlElement on a list makes each item a repeated PatientData element directly under the
        /// root, with no wrapping collection element. For example, three sibling PatientData
        /// elements yield a list of three.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("PatientData")]
        public System.Collections.Generic.List<PatientData> PatientData
        {
            get
            {
                return this.patientData;
            }
            set
            {
                this.patientData = value;
            }
        }
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PatientData
    {

        /// <summary>
        /// Each backing field mirrors one child element. Element names come from the public
        /// property names, not from these field names.
        /// </summary>
        private string loginUserIdField;

        private string loginUserPwdField;

        private string firstNameField;

        private string lastNameField;

        /// <summary>
        /// ID1 and ID2 are free strings: an empty element gives an empty string, and a missing
        /// element leaves null.
        /// </summary>
        private string iD1Field;

        private string iD2Field;

        private string resPhoneField;

        private string wrkPhoneField;

        private string primOncologistField;

        private string scheduledActivityNoteField;

        /// <summary>
        /// The nested objects for photo, birth date, courses and plan UIDs stay null when their
        /// element is absent from the input. Callers must check them before reading their members.
        /// </summary>
        private PatientDataPatientPhoto patientPhotoField;

        private PatientDataPatientBirthDate patientBirthDateField;

        private PatientDataCourses coursesField;

        private PatientDataPlanInstanceUIDs planInstanceUIDsField;

        /// <summary>
        /// Parsed as xs:boolean text, so only true, false, 1 or 0 are accepted; anything else
        /// throws during deserialization.
        /// </summary>
        private bool completePartialSessionField;

        /// <summary>
        /// Version is read from an attribute into a byte (range 0–255), so Version="300" fails to
        /// deserialize.
        /// </summary>
        private byte versionField;

        /// <remarks/>
        public string LoginUserId
        {
            get
            {
                return this.loginUserIdField;
            }
            set
            {
                this.loginUserIdField = value;
            }
        }

        /// <remarks/>
        public string LoginUserPwd
        {
            get
            {
                return this.loginUserPwdField;
            }
            set
            {
                this.loginUserPwdField = value;
            }
        }

        /// <remarks/>
        public string FirstName
        {
            get
            {
                return this.firstNameField;
            }
            set
            {
                this.firstNameField = value;
            }
        }

        /// <remarks/>
        public string LastName
        {
            get
            {
                return this.lastNameField;
            }
            set
            {
                this.lastNameField = value;
            }
        }

        /// <remarks/>
        public string ID1
        {
            get
            {
                return this.iD1Field;
            }
            set
            {
                this.iD1Field = value;
            }
        }

        /// <remarks/>
        public string ID2
        {
            get
            {
                return this.iD2Field;
            }
            set
            {
                this.iD2Field = value;
            }
        }

        /// <remarks/>
        public string ResPhone
        {
            get
            {
                return this.resPhoneField;
            }
            set
            {
                this.resPhoneField = value;
            }
        }

        /// <remarks/>
        public string WrkPhone
        {
            get
            {
                return this.wrkPhoneField;
            }
            set
            {
                this.wrkPhoneField = value;
            }
        }

        /// <remarks/>
        public string PrimOncologist
        {
            get
            {
                return this.primOncologistField;
            }
            set
            {
                this.primOncologistField = value;
            }
        }

        /// <remarks/>
        public string ScheduledActivityNote
        {
            get
            {
                return this.scheduledActivityNoteField;
            }
            set
            {
                this.scheduledActivityNoteField = value;
            }
        }

        /// <remarks/>
        public PatientDataPatientPhoto PatientPhoto
        {
            get
            {
                return this.patientPhotoField;
            }
            set
            {
                this.patientPhotoField = value;
            }
        }

        /// <remarks/>
        public PatientDataPatientBirthDate PatientBirthDate
        {
            get
            {
                return this.patientBirthDateField;
            }
            set
            {
                this.patientBirthDateField = value;
            }
        }

        /// <remarks/>
        public PatientDataCourses Courses
        {
            get
            {
                return this.coursesField;
            }
            set
            {
                this.coursesField = value;
            }
        }

        /// <remarks/>
        public PatientDataPlanInstanceUIDs PlanInstanceUIDs
        {
            get
            {
                return this.planInstanceUIDsField;
            }
            set
            {
                this.planInstanceUIDsField = value;
            }
        }

        /// <remarks/>
        public bool CompletePartialSession
        {
            get
            {
                return this.completePartialSessionField;
            }
            set
            {
                this.completePartialSessionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <summary>
        /// 该患者选中的治疗计划的ID
        /// </summary>
        public string ScheduleId { get; set; }
        /// <summary>
        /// 治疗计划的治疗模式
        /// </summary>
        public string TrainingMode { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PatientDataPatientPhoto
    {

        private string patientPhotoFormatField;

        /// <summary>
        /// Held as the raw element text; this class does no decoding or format check on it.
        /// </summary>
        private string patientPhotoPictureField;

        /// <remarks/>
        public string PatientPhotoFormat
        {
            get
            {
                return this.patientPhotoFormatField;
            }
            set
            {
                this.patientPhotoFormatField = value;
            }
        }

        /// <remarks/>
        public string PatientPhotoPicture
        {
            get
            {
                return this.patientPhotoPictureField;
            }
            set
            {
                this.patientPhotoPictureField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]

    public class PatientDataPatientBirthDate
    {

        /// <summary>
        /// Date parts are separate numbers with no calendar check. Year fits 0–65535 and Month and
        /// Day fit 0–255, so Month 13 deserializes without error while Month 300 fails.
        /// </summary>
        private ushort yearField;

        private byte monthField;

        private byte dayField;

        /// <remarks/>
        public ushort Year
        {
            get
            {
                return this.yearField;
            }
            set
            {
                this.yearField = value;
            }
        }

        /// <remarks/>
        public byte Month
        {
            get
            {
                return this.monthField;
            }
            set
            {
                this.monthField = value;
            }
        }

        /// <remarks/>
        public byte Day
        {
            get
            {
                return this.dayField;
            }
            set
            {
                this.dayField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PatientDataCourses
    {

        /// <summary>
        /// A single Course property, so this mapping models one course per patient rather than a
        /// list.
        /// </summary>
        private PatientDataCoursesCourse courseField;

        /// <remarks/>
        public PatientDataCoursesCourse Course
        {
            get
            {
                return this.courseField;
            }
            set
            {
                this.courseField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PatientDataCoursesCourse
    {

        private string courseIdField;

        /// <summary>
        /// CourseSer is a byte, so a course serial above 255 cannot be deserialized here.
        /// </summary>
        private byte courseSerField;

        /// <remarks/>
        public string CourseId
        {
            get
            {
                return this.courseIdField;
            }
            set
            {
                this.courseIdField = value;
            }
        }

        /// <remarks/>
        public byte CourseSer
        {
            get
            {
                return this.courseSerField;
            }
            set
            {
                this.courseSerField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PatientDataPlanInstanceUIDs
    {

        /// <summary>
        /// Holds a single child, like Courses: one PlanInstanceUID element per patient.
        /// </summary>
        private PatientDataPlanInstanceUIDsPlanInstanceUID planInstanceUIDField;

        /// <remarks/>
        public PatientDataPlanInstanceUIDsPlanInstanceUID PlanInstanceUID
        {
            get
            {
                return this.planInstanceUIDField;
            }
            set
            {
                this.planInstanceUIDField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PatientDataPlanInstanceUIDsPlanInstanceUID
    {

        /// <summary>
        /// Mapped to an attribute on the PlanInstanceUID element, while Value takes the element's
        /// text. An element with attribute CompletePartialTreatedPlan set to true and text 1.2.3
        /// yields true and "1.2.3".
        /// </summary>
        private bool completePartialTreatedPlanField;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompletePartialTreatedPlan
        {
            get
            {
                return this.completePartialTreatedPlanField;
            }
            set
            {
                this.completePartialTreatedPlanField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class ScheduledActivityRecord
    {

        /// <summary>
        /// A uint (0 to 4294967295), wider than CourseSer. A negative number in the XML fails to
        /// parse.
        /// </summary>
        private uint scheduledActivitySerField;

        private ScheduledActivityRecordPlans plansField;

        private string trainingMode;

        public string TrainingMode
        {
            get { return trainingMode; }
            set { trainingMode = value; }
        }

        /// <remarks/>
        public uint ScheduledActivitySer
        {
            get
            {
                return this.scheduledActivitySerField;
            }
            set
            {
                this.scheduledActivitySerField = value;
            }
        }

        /// <remarks/>
        public ScheduledActivityRecordPlans Plans
        {
            get
            {
                return this.plansField;
            }
            set
            {
                this.plansField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ScheduledActivityRecordPlans
    {

        /// <summary>
        /// Wraps one Plan, mirroring Courses, so a record carries exactly one plan's status and
        /// UID.
        /// </summary>
        private ScheduledActivityRecordPlansPlan planField;

        /// <remarks/>
        public ScheduledActivityRecordPlansPlan Plan
        {
            get
            {
                return this.planField;
            }
            set
            {
                this.planField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ScheduledActivityRecordPlansPlan
    {

        /// <summary>
        /// TreatmentStatus is kept as free text with no allowed set enforced here, so any
        /// comparison against it depends on exact spelling and case.
        /// </summary>
        private string treatmentStatusField;

        /// <summary>
        /// A plain element string, unlike the patient-side PlanInstanceUID, which also carries an
        /// attribute.
        /// </summary>
        private string planInstanceUIDField;

        /// <remarks/>
        public string TreatmentStatus
        {
            get
            {
                return this.treatmentStatusField;
            }
            set
            {
                this.treatmentStatusField = value;
            }
        }

        /// <remarks/>
        public string PlanInstanceUID
        {
            get
            {
                return this.planInstanceUIDField;
            }
            set
            {
                this.planInstanceUIDField = value;
            }
        }
    }
}
