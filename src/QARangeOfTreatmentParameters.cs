/*
 * Provides one lazily created, process-wide holder for a QAParamThresholdValue set of QA treatment
 * parameter limits. The held value starts as null and is whatever a caller last assigned.
 */
namespace TORVORO.OIS
{
    public class QARangeOfTreatmentParameters
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static volatile QARangeOfTreatmentParameters m_Instance = null;
        private static object m_SyncObj = new object();
        /// <summary>
        /// 单例
        /// </summary>
        public static QARangeOfTreatmentParameters Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists, and the
                // second null test inside it stops two racing threads from each creating one.
                if (m_Instance == null)
                {
                    lock (m_SyncObj)
                    {
                        if (m_Instance == null)
                        {
                            m_Instance = new QARangeOfTreatmentParameters();
                        }
                    }
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// 全局射野距考虑之外的QA治疗参数
        /// </summary>
        private QAParamThresholdValue m_QAParamThresholdValue = null;
        /// <summary>
        /// 全局射野距考虑之外的QA治疗参数
        /// </summary>
        public QAParamThresholdValue QAParamThresholdValue
        {
            get
            {
                // Returns null until some caller assigns a value.
                return m_QAParamThresholdValue;
            }
            set
            {
                m_QAParamThresholdValue = value;
            }
        }
    }
}
