/*
 * Holds the results read from ORCA replies (reception lists, visit lists, patient details, new or
 * updated patients, diseases and medical acts) in plain classes of string fields nested in
 * fixed-length arrays. Each nesting level has a constant that sets its array length: AceeptInfo
 * holds PatientAceptInfo rows, and each row holds PatientPublicInsuInfo entries.
 * PatientDiseaseInfo holds DiseaseInfo entries, which hold DiseaseSingleInfo, and
 * JyusinPatientInfo goes down through MedicalListInfo and MedicalInfo to MedicationInfo. Most
 * Reset methods set the strings to empty and put in new arrays of null slots, so whoever fills the
 * object must create each element before writing to it. PatientListInfo has a constructor instead
 * and fills its slots at once.
 */
namespace OrcaToCSV
{
    // 受付一覧・来院患者一覧・患者情報の読込結果
    public class AceeptInfo
    {
        // 1日の受付件数の上限
        public const int PtMax = 500;

        public string InfoDate;
        public string InfoTime;
        public string ResultCode;
        public string ResultMessage;
        /// <summary>
        /// After Reset this holds PtMax (500) null slots, and each used slot needs its own
        /// PatientAceptInfo.
        /// </summary>
        public PatientAceptInfo[] PtInfo;

        /// <summary>
        /// Replaces PtInfo with a new array, so rows from an earlier read are dropped rather than
        /// blanked. Call it before each reuse.
        /// </summary>
        public void Reset()
        {
            InfoDate = "";
            InfoTime = "";
            ResultCode = "";
            ResultMessage = "";
            PtInfo = new PatientAceptInfo[PtMax];
        }
    }

    // 受付1件（患者・保険）
    public class PatientAceptInfo
    {
        // 公費の上限
        public const int PbInsuMax = 4;

        /// <summary>
        /// Reset never touches PatId. A new object keeps it null, but a reused object keeps
        /// whatever ID it held before.
        /// </summary>
        public string PatId;
        public string PatName;
        public string PatKana;
        public string PatBirth;
        public string PatSex;
        public string PatZipCode;
        public string PatAddress1;
        public string PatAddress2;
        public string PatTel1;
        public string PatTel2;
        public string AcceptTime;
        public string AcceptId;
        public string DepCode;
        public string DepName;
        public string DocCode;
        public string DocName;
        public string MedicalInfo;
        public string accnttime;
        public string denpyono;
        public int PatSeq;
        public string InsuConbiNo;
        public string InsuProvideClass;
        public string InsuProvideNumber;
        public string InsuProvideName;
        public string InsuPersonSymbl;
        public string InsuPersonNumber;
        public string InsuPersonContinu;
        public string InsuPersonAssist;
        public string InsuRelation;
        public string InsuPersonName;
        public string InsuCertStart;
        public string InsuCertExpire;
        /// <summary>
        /// Reset gives it PbInsuMax (4) null slots.
        /// </summary>
        public PatientPublicInsuInfo[] PtPbInsu;

        // PatIdはnullのまま（未使用の行の印）
        public void Reset()
        {
            PatName = ""; PatKana = ""; PatBirth = ""; PatSex = "";
            PatZipCode = ""; PatAddress1 = ""; PatAddress2 = ""; PatTel1 = ""; PatTel2 = "";
            AcceptTime = ""; AcceptId = ""; DepCode = ""; DepName = ""; DocCode = ""; DocName = "";
            MedicalInfo = ""; accnttime = ""; denpyono = ""; PatSeq = 0; InsuConbiNo = "";
            InsuProvideClass = ""; InsuProvideNumber = ""; InsuProvideName = "";
            InsuPersonSymbl = ""; InsuPersonNumber = ""; InsuPersonContinu = ""; InsuPersonAssist = "";
            InsuRelation = ""; InsuPersonName = ""; InsuCertStart = ""; InsuCertExpire = "";
            // A new array is made here, so public insurance entries from the previous patient do
            // not carry over.
            PtPbInsu = new PatientPublicInsuInfo[PbInsuMax];
        }
    }

    // 公費
    public class PatientPublicInsuInfo
    {
        /// <summary>
        /// The field initializers make every string empty on construction, so this class needs no
        /// Reset.
        /// </summary>
        public string PublicInsuClass = "";
        public string PublicInsuName = "";
        public string PublicInsurerNum = "";
        public string PublicInsuredPersonNum = "";
        public string RateAdmit = "";
        public string MoneyAdmit = "";
        public string RateOutPt = "";
        public string MoneyOutPt = "";
        public string CertStarDatet = "";
        public string CerEndDate = "";
    }

    // 新規・更新患者一覧
    public class PatientListInfo
    {
        public string InfoDate;
        public string InfoTime;
        public string ResultCode;
        public string ResultMessage;
        /// <summary>
        /// Uses the reception-list limit (AceeptInfo.PtMax, 500), so both lists share one capacity.
        /// </summary>
        public PatientListPtInfo[] PtListInfo = new PatientListPtInfo[AceeptInfo.PtMax];

        /// <summary>
        /// Fills all 500 slots with instances at once, so slots are never null. Neither the slot
        /// strings nor the header strings get initializers, so they stay null until set. With no
        /// Reset method, reuse means building a new object.
        /// </summary>
        public PatientListInfo()
        {
            for (int i = 0; i < PtListInfo.Length; i++)
            {
                PtListInfo[i] = new PatientListPtInfo();
            }
        }
    }

    public class PatientListPtInfo
    {
        public string PatId;
        public string PatName;
        public string PatKana;
        public string PatBirth;
        public string PatSex;
        public string CreateDate;
        public string UpdateDate;
        public string TestPatientFlg;
    }

    // 患者病名
    public class PatientDiseaseInfo
    {
        // 1患者の病名の上限
        public const int DiseaseMax = 100;

        public string InfoDate;
        public string InfoTime;
        public string ResultCode;
        public string ResultMessage;
        public string PatId;
        public string PatName;
        public string PatKana;
        public string PatBirth;
        public string PatSex;
        public string BaseDate;
        /// <summary>
        /// Reset gives it DiseaseMax (100) null slots, and each disease read needs its own
        /// DiseaseInfo that has been Reset.
        /// </summary>
        public DiseaseInfo[] diseaseinfo;

        public void Reset()
        {
            InfoDate = ""; InfoTime = ""; ResultCode = ""; ResultMessage = "";
            PatId = ""; PatName = ""; PatKana = ""; PatBirth = ""; PatSex = ""; BaseDate = "";
            diseaseinfo = new DiseaseInfo[DiseaseMax];
        }
    }

    /// <summary>
    /// One disease of a patient, made up of up to SingleMax component entries.
    /// </summary>
    public class DiseaseInfo
    {
        // 単独病名の上限
        public const int SingleMax = 6;

        public string DiseInOut;
        public string DiseDepCode;
        public string InsuCombiNum;
        public string DiseName;
        public string DiseCategory;
        public string DiseStartDate;
        public string DiseEndDate;
        public string DiseOutCome;
        public string DiseClass;
        public string DiseRecePrint;
        public string DiseRecePrintPeriod;
        public string InsuDiseFlag;
        public DiseaseSingleInfo[] combibyomei;

        /// <summary>
        /// Unlike the other Reset methods, this one also creates all six DiseaseSingleInfo objects,
        /// so combibyomei slots are never null. Their three strings stay null until set.
        /// </summary>
        public void Reset()
        {
            DiseInOut = ""; DiseDepCode = ""; InsuCombiNum = ""; DiseName = ""; DiseCategory = "";
            DiseStartDate = ""; DiseEndDate = ""; DiseOutCome = ""; DiseClass = "";
            DiseRecePrint = ""; DiseRecePrintPeriod = ""; InsuDiseFlag = "";
            combibyomei = new DiseaseSingleInfo[SingleMax];
            for (int i = 0; i < combibyomei.Length; i++)
            {
                combibyomei[i] = new DiseaseSingleInfo();
            }
        }
    }

    // 単独病名
    public class DiseaseSingleInfo
    {
        public string DiseSingleCode;
        public string DiseSingleName;
        public string DiseSingleCondition;
    }

    // 受診者の診療行為
    public class JyusinPatientInfo
    {
        // 保険組合せの上限
        public const int JyusinMax = 5;

        public string InfoDate;
        public string InfoTime;
        public string ResultCode;
        public string ResultMessage;
        public string PatId;
        public string PatName;
        public string PatKana;
        public string PatBirth;
        public string PatSex;
        public string PerformDate;
        public string DeptCode;
        public string DeptName;
        public string SeqNum;
        /// <summary>
        /// Reset gives it JyusinMax (5) null slots.
        /// </summary>
        public MedicalListInfo[] jyusininfo;

        public void Reset()
        {
            InfoDate = ""; InfoTime = ""; ResultCode = ""; ResultMessage = "";
            PatId = ""; PatName = ""; PatKana = ""; PatBirth = ""; PatSex = "";
            PerformDate = ""; DeptCode = ""; DeptName = ""; SeqNum = "";
            // A fresh array, so medical lists from a previous patient are not kept.
            jyusininfo = new MedicalListInfo[JyusinMax];
        }
    }

    /// <summary>
    /// One insurance combination within a visit, with its public insurance entries and its medical
    /// classes.
    /// </summary>
    public class MedicalListInfo
    {
        // 診療区分の上限
        public const int MedicalMax = 50;

        public string InsuCombiNum;
        public string InsuProvideClass;
        public string InsuProvideName;
        public string InsuPersonSymbol;
        public string InsuPersonNum;
        public PublicInsurance[] pubInsu;
        public MedicalInfo[] medicalinfo;

        public void Reset()
        {
            InsuCombiNum = ""; InsuProvideClass = ""; InsuProvideName = ""; InsuPersonSymbol = ""; InsuPersonNum = "";
            // Borrows the public-insurance limit from PatientAceptInfo (4), so both places allow
            // the same count.
            pubInsu = new PublicInsurance[PatientAceptInfo.PbInsuMax];
            // Each of the 50 slots starts null and needs a MedicalInfo that has been Reset.
            medicalinfo = new MedicalInfo[MedicalMax];
        }
    }

    public class PublicInsurance
    {
        public string pubInsuClass;
        public string pubInsuName;
        public string pubInsuNum;
        public string pubInsuPersonNum;
    }

    // 診療区分
    public class MedicalInfo
    {
        // 1区分の薬剤・診療行為の上限
        public const int MedicationMax = 20;

        public string MedicalClass;
        public string MedicalClassName;
        public string MedicalClassNum;
        public string MedicalClassPoint;
        public string MedicalClassMoney;
        public string MedicalClassCode;
        public MedicationInfo[] medicationinfo;

        public void Reset()
        {
            MedicalClass = ""; MedicalClassName = ""; MedicalClassNum = ""; MedicalClassPoint = "";
            MedicalClassMoney = ""; MedicalClassCode = "";
            // Twenty null slots per class. One visit can therefore hold at most 5 combinations ×
            // 50 classes × 20 = 5000 medication entries.
            medicationinfo = new MedicationInfo[MedicationMax];
        }
    }

    public class MedicationInfo
    {
        /// <summary>
        /// Unlike PatientPublicInsuInfo, these strings have no initializers, so they stay null
        /// until set.
        /// </summary>
        public string MedicationCode;
        public string MedicationName;
        public string MedicationNum;
        public string UnitCode;
        public string UnitName;
    }
}
