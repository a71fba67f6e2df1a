/*
 * Checks the XML readers of AcceptlstMain, DiseaseMain and SyohoMain against small files written
 * to the working directory. Write wraps a body in xmlio2 and res elements, and Accept and
 * MedicalList build the repeating record fragments. Each test traces which records land in which
 * slot of the result arrays, and what a slot past the last record holds, null or "" depending on
 * the field.
 */
using System.IO;
using Xunit;

namespace OrcaToCSV.Tests
{
    // XML読込の規則（各リーダーは読んだファイルを消す）
    public class ReaderTests
    {
        /// <summary>
        /// The name is a relative path, so the file goes to the current directory and replaces any
        /// file of that name. Returning the name lets a test pass it straight to the reader.
        /// </summary>
        static string Write(string name, string body)
        {
            File.WriteAllText(name, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<xmlio2><res>" + body + "</res></xmlio2>");
            return name;
        }

        /// <summary>
        /// A null accountTime leaves out Account_Time altogether, not an empty element. The
        /// insurance argument is raw XML placed right after Patient_Information.
        /// </summary>
        static string Accept(string acceptTime, string accountTime, string patId, string insurance = "")
        {
            return "<Acceptlst_Information_child><Acceptance_Time>" + acceptTime + "</Acceptance_Time>" +
                (accountTime == null ? "" : "<Account_Time>" + accountTime + "</Account_Time>") +
                "<Patient_Information><Patient_ID>" + patId + "</Patient_ID></Patient_Information>" + insurance +
                "</Acceptlst_Information_child>";
        }

        [Fact]
        public void UketukeXMLRead_KeepsOnlyRecordsAcceptedOrAccountedAfterAceptTime()
        {
            var con = new OrcaToCSV.ConnfigInfo { AceptTime = "10:00:00" };
            // With AceptTime 10:00:00: 00001 was accepted at 09:00 and accounted at 09:30, both
            // earlier, so it is dropped. 00002 was accepted at 09:10 but accounted at 10:30, so it
            // is kept. 00003 was accepted at 09:20 with no account time and is dropped. 00004 was
            // accepted at 10:20 and is kept.
            string file = Write("UketukeAceptTime.xml", "<Acceptlst_Information>" +
                Accept("09:00:00", "09:30:00", "00001") +
                Accept("09:10:00", "10:30:00", "00002") +
                Accept("09:20:00", null, "00003") +
                Accept("10:20:00", null, "00004") +
                "</Acceptlst_Information>");

            AceeptInfo info = AcceptlstMain.UketukeXMLRead(con, file);

            // Kept records are packed from index 0 in file order, so 00002 is slot 0, 00004 is
            // slot 1, and slot 2 has a null PatId.
            Assert.Equal("00002", info.PtInfo[0].PatId);
            Assert.Equal("10:30:00", info.PtInfo[0].accnttime);
            Assert.Equal("00004", info.PtInfo[1].PatId);
            Assert.Equal("10:20:00", info.PtInfo[1].AcceptTime);
            Assert.Null(info.PtInfo[2].PatId);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void UketukeXMLRead_CertificateExpiredDateGoesToHealthOrPublicInsurance()
        {
            // AceptTime is left unset here, and both patients are expected to be read.
            var con = new OrcaToCSV.ConnfigInfo();
            // Certificate_ExpiredDate appears at three levels for patient 00001. 2027-03-31 under
            // HealthInsurance_Information must go to InsuCertExpire. 2027-01-31 and 2027-02-28
            // must go to the CerEndDate of their own public insurance, in order. Patient 00002 has
            // no public insurance, so its slot 0 stays "".
            string file = Write("UketukeInsurance.xml", "<Acceptlst_Information>" +
                Accept("09:00:00", null, "00001",
                    "<HealthInsurance_Information><Certificate_ExpiredDate>2027-03-31</Certificate_ExpiredDate>" +
                    "<PublicInsurance_Information>" +
                    "<PublicInsurance_Information_child><PublicInsurance_Class>010</PublicInsurance_Class><Certificate_ExpiredDate>2027-01-31</Certificate_ExpiredDate></PublicInsurance_Information_child>" +
                    "<PublicInsurance_Information_child><PublicInsurance_Class>020</PublicInsurance_Class><Certificate_ExpiredDate>2027-02-28</Certificate_ExpiredDate></PublicInsurance_Information_child>" +
                    "</PublicInsurance_Information></HealthInsurance_Information>") +
                Accept("09:10:00", null, "00002",
                    "<HealthInsurance_Information><Certificate_ExpiredDate>2028-03-31</Certificate_ExpiredDate></HealthInsurance_Information>") +
                "</Acceptlst_Information>");

            AceeptInfo info = AcceptlstMain.UketukeXMLRead(con, file);

            Assert.Equal("2027-03-31", info.PtInfo[0].InsuCertExpire);
            Assert.Equal("2027-01-31", info.PtInfo[0].PtPbInsu[0].CerEndDate);
            Assert.Equal("020", info.PtInfo[0].PtPbInsu[1].PublicInsuClass);
            Assert.Equal("2027-02-28", info.PtInfo[0].PtPbInsu[1].CerEndDate);
            Assert.Equal("", info.PtInfo[0].PtPbInsu[2].PublicInsuClass);
            Assert.Equal("2028-03-31", info.PtInfo[1].InsuCertExpire);
            Assert.Equal("", info.PtInfo[1].PtPbInsu[0].CerEndDate);
        }

        [Fact]
        public void DiseaseXMLRead_SingleCodesStartAgainForEachDiseaseAndReceiptPrintIsRead()
        {
            // Disease A has single codes 1 and 2, and disease B has only 3. B's codes must restart
            // at combibyomei index 0, not continue at index 2, and B's slot 1 stays null.
            // Disease_Receipt_Print is read separately for each disease.
            string file = Write("DiseaseRules.xml", "<Disease_Information>" +
                "<Disease_Information_child><Disease_Name>A</Disease_Name><Disease_Single>" +
                "<Disease_Single_child><Disease_Single_Code>1</Disease_Single_Code></Disease_Single_child>" +
                "<Disease_Single_child><Disease_Single_Code>2</Disease_Single_Code></Disease_Single_child>" +
                "</Disease_Single><Disease_Receipt_Print>1</Disease_Receipt_Print></Disease_Information_child>" +
                "<Disease_Information_child><Disease_Name>B</Disease_Name><Disease_Single>" +
                "<Disease_Single_child><Disease_Single_Code>3</Disease_Single_Code></Disease_Single_child>" +
                "</Disease_Single><Disease_Receipt_Print>2</Disease_Receipt_Print></Disease_Information_child>" +
                "</Disease_Information>");

            PatientDiseaseInfo info = DiseaseMain.DiseaseXMLRead(file);

            Assert.Equal("2", info.diseaseinfo[0].combibyomei[1].DiseSingleCode);
            Assert.Equal("B", info.diseaseinfo[1].DiseName);
            Assert.Equal("3", info.diseaseinfo[1].combibyomei[0].DiseSingleCode);
            Assert.Null(info.diseaseinfo[1].combibyomei[1].DiseSingleCode);
            Assert.Equal("1", info.diseaseinfo[0].DiseRecePrint);
            Assert.Equal("2", info.diseaseinfo[1].DiseRecePrint);
        }

        /// <summary>
        /// Builds one Medical_List_Information_child holding a combination number, one public
        /// insurance class and one medical class with one medication.
        /// </summary>
        static string MedicalList(string combination, string publicClass, string medicalClass, string medication)
        {
            return "<Medical_List_Information_child><Insurance_Combination_Number>" + combination + "</Insurance_Combination_Number>" +
                "<HealthInsurance_Information><PublicInsurance_Information><PublicInsurance_Information_child><PublicInsurance_Class>" +
                publicClass + "</PublicInsurance_Class></PublicInsurance_Information_child></PublicInsurance_Information></HealthInsurance_Information>" +
                "<Medical_Information><Medical_Information_child><Medical_Class>" + medicalClass + "</Medical_Class><Medication_info>" +
                "<Medication_info_child><Medication_Code>" + medication + "</Medication_Code></Medication_info_child>" +
                "</Medication_info></Medical_Information_child></Medical_Information></Medical_List_Information_child>";
        }

        [Fact]
        public void SyohoXMLRead_EachMedicalListEntryGetsItsOwnInsuranceAndClasses()
        {
            // Two entries with different combination, public class, medical class and medication.
            // Entry 0001 must fill jyusininfo[0] and entry 0002 must fill jyusininfo[1], each with
            // its own values. The first entry's medicalinfo[1] stays "", so the second entry's
            // class is not added to the first.
            string file = Write("SyohoEntries.xml", "<Medical_List_Information>" +
                MedicalList("0001", "010", "11", "111000110") +
                MedicalList("0002", "020", "21", "620000001") +
                "</Medical_List_Information>");

            JyusinPatientInfo info = SyohoMain.SyohoXMLRead(file);

            Assert.Equal("0001", info.jyusininfo[0].InsuCombiNum);
            Assert.Equal("010", info.jyusininfo[0].pubInsu[0].pubInsuClass);
            Assert.Equal("111000110", info.jyusininfo[0].medicalinfo[0].medicationinfo[0].MedicationCode);
            Assert.Equal("", info.jyusininfo[0].medicalinfo[1].MedicalClass);
            Assert.Equal("0002", info.jyusininfo[1].InsuCombiNum);
            Assert.Equal("020", info.jyusininfo[1].pubInsu[0].pubInsuClass);
            Assert.Equal("21", info.jyusininfo[1].medicalinfo[0].MedicalClass);
            Assert.Equal("620000001", info.jyusininfo[1].medicalinfo[0].medicationinfo[0].MedicationCode);
        }
    }
}
