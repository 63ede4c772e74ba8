/*
 * Holds default limits for treatment parameters as min/max float pairs: gantry angle, X1 and X2
 * positions, dose, gamma dose, and lateral, longitudinal and vertical couch travel.
 * RangeOfTreatmentParameters is a lazily created, process-wide holder whose
 * TreatmentParamThresholdValue stays null until a caller assigns one. The
 * TreatmentParamThresholdValue class is marked for XML serialization under a root element of the
 * same name. QAParamThresholdValue repeats the same pairs and defaults, except the gamma dose
 * pair, and is the type that QARangeOfTreatmentParameters holds. Every setter stores the value
 * exactly as given.
 */
using System;
using System.Xml.Serialization;
using Dicom.Data;
using TORVORO.Common;
using Dicom.OUR;

namespace TORVORO.OIS
{
    /// <summary>
    /// 射野距参数的取值范围类
    /// </summary>
    public class RangeOfTreatmentParameters
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static volatile RangeOfTreatmentParameters m_Instance = null;
        /// <summary>
        /// The lock object is used only while the first instance is being created; after that,
        /// reads take no lock.
        /// </summary>
        private static object m_SyncObj = new object();
        /// <summary>
        /// 单例
        /// </summary>
        public static RangeOfTreatmentParameters Instance
        {
            get
            {
                // The outer null test skips the lock once the instance exists. The inner test,
                // made while holding the lock, stops two threads that both saw null from creating
                // two instances. Because m_Instance is volatile, the published reference is seen
                // by other threads.
                if (m_Instance == null)
                {
                    lock (m_SyncObj)
                    {
                        if (m_Instance == null)
                        {
                            m_Instance = new RangeOfTreatmentParameters();
                        }
                    }
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 射野距参数的默认取值范围
        /// </summary>
        private TreatmentParamThresholdValue m_TreatmentParamThresholdValue = null;
        /// <summary>
        /// 射野距参数的默认取值范围
        /// </summary>
        public TreatmentParamThresholdValue TreatmentParamThresholdValue
        {
            // The singleton never creates this object itself, so readers get null unless a caller
            // has assigned limits first.
            get
            {
                return m_TreatmentParamThresholdValue;
            }
            // Assignment replaces the whole object. Code that already holds the old reference
            // keeps reading the old limits, so update by assigning a new object rather than
            // expecting shared edits.
            set
            {
                m_TreatmentParamThresholdValue = value;
            }
        }
    }

    /// <summary>
    /// 射野距参数的取值范围
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "TreatmentParamThresholdValue")]
    public class TreatmentParamThresholdValue
    {
        /// <summary>
        /// 机架角度的最大值   
        /// </summary>
        private float m_GantryAngleMax = 360;
        /// <summary>
        /// 机架角度的最大值   
        /// </summary>
        public float GantryAngleMax
        {
            // XmlSerializer writes each public read/write property as an element named after the
            // property. Renaming a property therefore changes which XML element it reads and
            // writes. By default, the gantry range runs from 0 to 360, a full turn.
            get
            {
                return m_GantryAngleMax;
            }
            // XmlSerializer needs this public setter to fill the value when reading. If the
            // element is absent from the XML, the field keeps its initializer default of 360.
            set
            {
                m_GantryAngleMax = value;
            }
        }
        /// <summary>
        /// 机架角度的最小值   
        /// </summary>
        private float m_GantryAngleMin = 0;
        /// <summary>
        /// 机架角度的最小值   
        /// </summary>
        public float GantryAngleMin
        {
            // The minimum defaults to 0. With GantryAngleMax this gives the span 0 to 360, and no
            // check here keeps the two in that order.
            get
            {
                return m_GantryAngleMin;
            }
            set
            {
                m_GantryAngleMin = value;
            }
        }
        /// <summary>
        /// X1方向准直器的最大位置   
        /// </summary>
        private float m_MLCX1PositionMax = 8;
        /// <summary>
        /// X1方向准直器的最大位置   
        /// </summary>  
        public float MLCX1PositionMax
        {
            // The X1 range defaults to -20..8 and the X2 range to -8..20. Each range is the other
            // negated, so changing one default usually means changing its partner too.
            get
            {
                return m_MLCX1PositionMax;
            }
            set
            {
                m_MLCX1PositionMax = value;
            }
        }
        /// <summary>
        /// X1方向准直器的最小位置   
        /// </summary>
        private float m_MLCX1PositionMin = -20;
        /// <summary>
        /// X1方向准直器的最小位置   
        /// </summary>  
        public float MLCX1PositionMin
        {
            // The default minimum is -20, which is the negated value of MLCX2PositionMax's default
            // of 20.
            get
            {
                return m_MLCX1PositionMin;
            }
            set
            {
                m_MLCX1PositionMin = value;
            }
        }
        /// <summary>
        /// X2方向准直器的最大位置   
        /// </summary>
        private float m_MLCX2PositionMax = 20;
        /// <summary>
        /// X2方向准直器的最大位置   
        /// </summary>  
        public float MLCX2PositionMax
        {
            // The default maximum is 20, which mirrors MLCX1PositionMin's -20.
            get
            {
                return m_MLCX2PositionMax;
            }
            set
            {
                m_MLCX2PositionMax = value;
            }
        }
        /// <summary>
        /// X2方向准直器的最小位置   
        /// </summary>
        private float m_MLCX2PositionMin = -8;
        /// <summary>
        /// X2方向准直器的最小位置   
        /// </summary>  
        public float MLCX2PositionMin
        {
            // The default minimum is -8, which mirrors MLCX1PositionMax's 8.
            get
            {
                return m_MLCX2PositionMin;
            }
            set
            {
                m_MLCX2PositionMin = value;
            }
        }
        /// <summary>
        /// 剂量大值
        /// </summary>
        private float m_DoseMax = 5000;
        /// <summary>
        /// 剂量大值
        /// </summary>
        public float DoseMax
        {
            // Dose defaults to the range 0 to 5000. The same pair and defaults appear in
            // QAParamThresholdValue.
            get
            {
                return m_DoseMax;
            }
            set
            {
                m_DoseMax = value;
            }
        }
        /// <summary>
        /// 剂量小值
        /// </summary>
        private float m_DoseMin = 0;
        /// <summary>
        /// 剂量小值
        /// </summary>
        public float DoseMin
        {
            // The default floor is 0, so negative doses lie outside the default range.
            get
            {
                return m_DoseMin;
            }
            set
            {
                m_DoseMin = value;
            }
        }
        /// <summary>
        /// 伽玛剂量最大值   
        /// </summary>  
        private float m_GammaDoseMax = 6500;
        /// <summary>
        /// 伽玛剂量最大值   
        /// </summary>  
        public float GammaDoseMax
        {
            // Gamma dose has a higher default ceiling than dose, 6500 against 5000. This pair
            // exists only in this class, not in QAParamThresholdValue.
            get
            {
                return m_GammaDoseMax;
            }
            set
            {
                m_GammaDoseMax = value;
            }
        }
        /// <summary>
        /// 伽玛剂量最小值   
        /// </summary>  
        private float m_GammaDoseMin = 0;
        /// <summary>
        /// 伽玛剂量最小值   
        /// </summary>  
        public float GammaDoseMin
        {
            // The default minimum is 0, matching DoseMin.
            get
            {
                return m_GammaDoseMin;
            }
            set
            {
                m_GammaDoseMin = value;
            }
        }
        /// <summary>
        /// 治疗床左右移动的最大值   
        /// </summary>
        private float m_CouchLateralMax = 18;
        /// <summary>
        /// 治疗床左右移动的最大值   
        /// </summary>
        public float CouchLateralMax
        {
            // Lateral couch travel defaults to a symmetric range, -18 to 18.
            get
            {
                return m_CouchLateralMax;
            }
            set
            {
                m_CouchLateralMax = value;
            }
        }
        /// <summary>
        /// 治疗床左右移动的最小值   
        /// </summary>
        private float m_CouchLateralMin = -18;
        /// <summary>
        /// 治疗床左右移动的最小值   
        /// </summary>  
        public float CouchLateralMin
        {
            // The default minimum is -18, the negated value of CouchLateralMax.
            get
            {
                return m_CouchLateralMin;
            }
            set
            {
                m_CouchLateralMin = value;
            }
        }
        /// <summary>
        ///治疗床前后移动的最大值   
        /// </summary>  
        private float m_CouchLongitudinalMax = 125;
        /// <summary>
        ///治疗床前后移动的最大值   
        /// </summary>  
        public float CouchLongitudinalMax
        {
            // Longitudinal couch travel defaults to the lopsided range -0.5 to 125, so nearly all
            // of the allowed travel lies on the positive side.
            get
            {
                return m_CouchLongitudinalMax;
            }
            set
            {
                m_CouchLongitudinalMax = value;
            }
        }
        /// <summary>
        ///治疗床前后移动的最小值   
        /// </summary>  
        private float m_CouchLongitudinalMin = -0.5F;
        /// <summary>
        ///治疗床前后移动的最小值   
        /// </summary>  
        public float CouchLongitudinalMin
        {
            // The default minimum is -0.5F, the only fractional default in the class; the F suffix
            // is needed to assign a float literal.
            get
            {
                return m_CouchLongitudinalMin;
            }
            set
            {
                m_CouchLongitudinalMin = value;
            }
        }
        /// <summary>
        /// 治疗床上下移动的最大值   
        /// </summary>
        private float m_CouchVerticalMax = 9;
        /// <summary>
        /// 治疗床上下移动的最大值   
        /// </summary>
        public float CouchVerticalMax
        {
            // Vertical couch travel defaults to -26 to 9, giving 35 units of span, most of it
            // below zero.
            get
            {
                return m_CouchVerticalMax;
            }
            set
            {
                m_CouchVerticalMax = value;
            }
        }
        /// <summary>
        /// 治疗床上下移动的最小值   
        /// </summary>
        private float m_CouchVerticalMin = -26;
        /// <summary>
        /// 治疗床上下移动的最小值   
        /// </summary>
        public float CouchVerticalMin
        {
            // The default minimum is -26, paired with CouchVerticalMax's default of 9.
            get
            {
                return m_CouchVerticalMin;
            }
            set
            {
                m_CouchVerticalMin = value;
            }
        }
    }


    /// <summary>
    /// Carries the same pairs and defaults as TreatmentParamThresholdValue, minus the gamma dose
    /// pair. The two classes share no base type, so a default changed in one does not reach the
    /// other. This class has neither [Serializable] nor an XmlRoot attribute.
    /// </summary>
    public class QAParamThresholdValue
    {
        /// <summary>
        /// 机架角度的最大值   
        /// </summary>
        private float m_GantryAngleMax = 360;
        /// <summary>
        /// 机架角度的最大值   
        /// </summary>
        public float GantryAngleMax
        {
            // Defaults to 0..360 for the gantry, identical to the treatment limits.
            get
            {
                return m_GantryAngleMax;
            }
            set
            {
                m_GantryAngleMax = value;
            }
        }
        /// <summary>
        /// 机架角度的最小值   
        /// </summary>
        private float m_GantryAngleMin = 0;
        /// <summary>
        /// 机架角度的最小值   
        /// </summary>
        public float GantryAngleMin
        {
            get
            {
                return m_GantryAngleMin;
            }
            set
            {
                m_GantryAngleMin = value;
            }
        }
        /// <summary>
        /// X1方向准直器的最大位置   
        /// </summary>
        private float m_MLCX1PositionMax = 8;
        /// <summary>
        /// X1方向准直器的最大位置   
        /// </summary>  
        public float MLCX1PositionMax
        {
            // The X1 and X2 defaults mirror each other here as well: -20..8 and -8..20.
            get
            {
                return m_MLCX1PositionMax;
            }
            set
            {
                m_MLCX1PositionMax = value;
            }
        }
        /// <summary>
        /// X1方向准直器的最小位置   
        /// </summary>
        private float m_MLCX1PositionMin = -20;
        /// <summary>
        /// X1方向准直器的最小位置   
        /// </summary>  
        public float MLCX1PositionMin
        {
            get
            {
                return m_MLCX1PositionMin;
            }
            set
            {
                m_MLCX1PositionMin = value;
            }
        }
        /// <summary>
        /// X2方向准直器的最大位置   
        /// </summary>
        private float m_MLCX2PositionMax = 20;
        /// <summary>
        /// X2方向准直器的最大位置   
        /// </summary>  
        public float MLCX2PositionMax
        {
            get
            {
                return m_MLCX2PositionMax;
            }
            set
            {
                m_MLCX2PositionMax = value;
            }
        }
        /// <summary>
        /// X2方向准直器的最小位置   
        /// </summary>
        private float m_MLCX2PositionMin = -8;
        /// <summary>
        /// X2方向准直器的最小位置   
        /// </summary>  
        public float MLCX2PositionMin
        {
            get
            {
                return m_MLCX2PositionMin;
            }
            set
            {
                m_MLCX2PositionMin = value;
            }
        }
        /// <summary>
        /// 剂量大值
        /// </summary>
        private float m_DoseMax = 5000;
        /// <summary>
        /// 剂量大值
        /// </summary>
        public float DoseMax
        {
            // Dose defaults to 0..5000. No gamma dose limit follows in this class.
            get
            {
                return m_DoseMax;
            }
            set
            {
                m_DoseMax = value;
            }
        }
        /// <summary>
        /// 剂量小值
        /// </summary>
        private float m_DoseMin = 0;
        /// <summary>
        /// 剂量小值
        /// </summary>
        public float DoseMin
        {
            get
            {
                return m_DoseMin;
            }
            set
            {
                m_DoseMin = value;
            }
        }

        /// <summary>
        /// 治疗床左右移动的最大值   
        /// </summary>
        private float m_CouchLateralMax = 18;
        /// <summary>
        /// 治疗床左右移动的最大值   
        /// </summary>
        public float CouchLateralMax
        {
            // Lateral couch travel defaults to -18..18.
            get
            {
                return m_CouchLateralMax;
            }
            set
            {
                m_CouchLateralMax = value;
            }
        }
        /// <summary>
        /// 治疗床左右移动的最小值   
        /// </summary>
        private float m_CouchLateralMin = -18;
        /// <summary>
        /// 治疗床左右移动的最小值   
        /// </summary>  
        public float CouchLateralMin
        {
            get
            {
                return m_CouchLateralMin;
            }
            set
            {
                m_CouchLateralMin = value;
            }
        }
        /// <summary>
        ///治疗床前后移动的最大值   
        /// </summary>  
        private float m_CouchLongitudinalMax = 125;
        /// <summary>
        ///治疗床前后移动的最大值   
        /// </summary>  
        public float CouchLongitudinalMax
        {
            // Longitudinal couch travel defaults to -0.5..125.
            get
            {
                return m_CouchLongitudinalMax;
            }
            set
            {
                m_CouchLongitudinalMax = value;
            }
        }
        /// <summary>
        ///治疗床前后移动的最小值   
        /// </summary>  
        private float m_CouchLongitudinalMin = -0.5F;
        /// <summary>
        ///治疗床前后移动的最小值   
        /// </summary>  
        public float CouchLongitudinalMin
        {
            get
            {
                return m_CouchLongitudinalMin;
            }
            set
            {
                m_CouchLongitudinalMin = value;
            }
        }
        /// <summary>
        /// 治疗床上下移动的最大值   
        /// </summary>
        private float m_CouchVerticalMax = 9;
        /// <summary>
        /// 治疗床上下移动的最大值   
        /// </summary>
        public float CouchVerticalMax
        {
            // Vertical couch travel defaults to -26..9.
            get
            {
                return m_CouchVerticalMax;
            }
            set
            {
                m_CouchVerticalMax = value;
            }
        }
        /// <summary>
        /// 治疗床上下移动的最小值   
        /// </summary>
        private float m_CouchVerticalMin = -26;
        /// <summary>
        /// 治疗床上下移动的最小值   
        /// </summary>
        public float CouchVerticalMin
        {
            get
            {
                return m_CouchVerticalMin;
            }
            set
            {
                m_CouchVerticalMin = value;
            }
        }
    }
}
