/*
 * Fetches one patient's medical details for a date and turns the reply into a JyusinPatientInfo.
 * GetData builds the request from a PatientAceptInfo, echoing back its department, sequence
 * number, insurance combination and insurance fields. On success, the reply is saved to Sinryo.xml
 * in the working directory. SyohoXMLRead streams a named file into nested preallocated arrays
 * (list entries, their public insurances and medical classes, and each class's medications) and
 * deletes the file. Reading therefore follows fetching, and each file is read once.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;

namespace OrcaToCSV
{
    public class SyohoMain
    {
        /// <summary>
        /// pt supplies every request value except the date, and all values are inserted without XML
        /// escaping. WebExceptions, whether an HTTP error status or a failed connection, are
        /// written to the console, and in those cases no file is written.
        /// </summary>
        public static void GetData(OrcaToCSV.ConnfigInfo con, PatientAceptInfo pt, String date)
        {
            String serverIp = con.OrcaSVIPAddress;
            String serverPort = con.OrcaSVPort;
            String id = con.OrcaUser;
            String passward = con.OrcaPassword;

            String contenttype = "application/xml"; 

            // URL 
            String host = "http://" + serverIp + ":" + serverPort + "/api01rv2/medicalgetv2?class=02";

            // Sequential_Number is sent empty when PatSeq is 0 and as its decimal text otherwise,
            // so PatSeq 3 gives 3.
            String no;
            if (pt.PatSeq == 0) no = "";
            else no = pt.PatSeq.ToString();
            String publicinfo = "";
            // Walks PtPbInsu until the first entry with an empty PublicInsuClass. publicinfo is
            // replaced, not appended, on each pass, so with entries A, B and then an empty one,
            // only B's four fields are sent. With the first entry empty, publicinfo stays empty.
            foreach (PatientPublicInsuInfo pt2 in pt.PtPbInsu)
            {
                //空の場合
                if (pt2.PublicInsuClass == "")
                {
                    break;
                }

                // Only class, name, insurer number and insured person number are sent for a public
                // insurance; the rates, amounts and dates held in PatientPublicInsuInfo are left
                // out.
                publicinfo = "<PublicInsurance_Class type=\"string\">" + pt2.PublicInsuClass + "</PublicInsurance_Class>\r\n                    " +
         "<PublicInsurance_Name type=\"string\">" + pt2.PublicInsuName + "</PublicInsurance_Name>\r\n                    " +
         "<PublicInsurer_Number type=\"string\">" + pt2.PublicInsurerNum + "</PublicInsurer_Number>\r\n                    " +
         "<PublicInsuredPerson_Number type=\"string\">" + pt2.PublicInsuredPersonNum + "</PublicInsuredPerson_Number>";
            }

                // The request nests the medical record inside medicalgetreq and holds exactly one
                // PublicInsurance_Information_child, which is empty when publicinfo is empty. The
                // leading CRLF and trailing spaces count toward ContentLength.
                String sendtext = "\r\n" + "<data>\r\n" +
                    "        <medicalgetreq type=\"record\">\r\n" +
                    "                <Patient_ID type=\"string\">" + pt.PatId + "</Patient_ID>\r\n" +
                    "                <Perform_Date type=\"string\">" + date + "</Perform_Date>\r\n" +
                    "                <Medical_Information type=\"record\">\r\n" +
                    "                        <Department_Code type=\"string\">" + pt.DepCode + "</Department_Code>\r\n" +
                    "                        <Sequential_Number type=\"string\">" + no + "</Sequential_Number>\r\n" +
                    "                        <Insurance_Combination_Number type=\"string\">" + pt.InsuConbiNo + "</Insurance_Combination_Number>\r\n" +
                    "                        <HealthInsurance_Information type=\"record\">\r\n" +
                    "                                <InsuranceProvider_Class type=\"string\">" + pt.InsuProvideClass + "</InsuranceProvider_Class>\r\n" +
                    "                                <InsuranceProvider_WholeName type=\"string\">" + pt.InsuProvideName + "</InsuranceProvider_WholeName>\r\n" +
                    "                                <InsuranceProvider_Number type=\"string\">" + pt.InsuProvideNumber + "</InsuranceProvider_Number>\r\n" +
                    "                                <HealthInsuredPerson_Symbol type=\"string\">" + pt.InsuPersonSymbl + "</HealthInsuredPerson_Symbol>\r\n" +
                    "                                <HealthInsuredPerson_Number type=\"string\">" + pt.InsuPersonNumber + "</HealthInsuredPerson_Number>\r\n" +
                    "                                <PublicInsurance_Information type=\"array\">\r\n" +
                    "                                        <PublicInsurance_Information_child type=\"record\">" + publicinfo + "</PublicInsurance_Information_child>\r\n" +
                    "                                </PublicInsurance_Information>\r\n" +
                    "                        </HealthInsurance_Information>\r\n" +
                    "                </Medical_Information>\r\n" +
                    "        </medicalgetreq>\r\n" +
                    "</data>\r\n      ";
                /* 送信するXMLデータ作成 */

                Byte[] sendbytes = System.Text.Encoding.UTF8.GetBytes(sendtext);

                //HttpWebRequestの作成 
                HttpWebRequest req = 
                    (HttpWebRequest)WebRequest.Create(host);

                //メソッドをPOSTに設定 
                req.Method = "POST";

                //ContentTypeを設定
                req.ContentType = contenttype;

                //POST送信するデータの長さを指定 
                req.ContentLength = sendbytes.Length;

                //主認証情報とユーザー名、パスワードを設定する
                req.Credentials = new NetworkCredential(id, passward);

                // Stays null on any WebException, which skips the save below.
                HttpWebResponse res = null;

                try
                {
                    /* リクエスト送信 */

                    //データをPOST送信するためのStreamを取得 
                    Stream reqStream = req.GetRequestStream();

                    //送信するデータを書き込む 
                    reqStream.Write(sendbytes, 0, sendbytes.Length);
                    // The body is complete once the stream is closed; the reply is requested only
                    // after that, following a one-second pause.
                    reqStream.Close();

                    System.Threading.Thread.Sleep(1000);

                    //サーバーからの応答を受信するためのHttpWebResponseを取得 
                    res = (HttpWebResponse)req.GetResponse();


                    /* レスポンス受信（以下） */
                }
                catch (WebException e)
                {
                    // ProtocolError means e.Response holds the server's error reply. Its URI, and
                    // then the code and status text (for status 500, the line starts with 500 and
                    // a colon), go to the console before the reply is closed.
                    if (e.Status == WebExceptionStatus.ProtocolError)
                    {
                        //エラーレスポンスを取得します
                        HttpWebResponse errRes = (HttpWebResponse)e.Response;

                        //HTTPのステータスコードを取得
                        int status = (int)errRes.StatusCode;
                        Console.WriteLine(errRes.ResponseUri);
                        Console.WriteLine("{0}:{1}", status, errRes.StatusDescription);
                        errRes.Close();
                    }
                    else
                    {
                        //Windowsのエラーコードなどを表示
                        Console.WriteLine(e.Message);
                    }
                }

                // Only a successful reply is saved, as Sinryo.xml in the working directory,
                // replacing any earlier one.
                if (res != null)
                {
  
                    //HttpWebResponseからレスポンスデータを取得する
                    Stream resStream = res.GetResponseStream();
                     StreamReader readerStream = new StreamReader(resStream);
                     String body = readerStream.ReadToEnd();
                     String filename = "Sinryo.xml";
                     System.IO.File.WriteAllText(filename, body);

                    readerStream.Close();
                    resStream.Close();
                    res.Close(); //レスポンスを閉じる 
                }
                /* レスポンス受信（以上） */



        }
        /// <summary>
        /// Parses the medical reply in filename into a JyusinPatientInfo and deletes the file
        /// afterwards, even when parsing throws. Patient and visit header fields sit on the result
        /// itself. Each Medical_List_Information_child fills the next jyusininfo entry, whose
        /// public insurances, medical classes and each class's medications fill nested arrays
        /// through their own counters.
        /// </summary>
        public static JyusinPatientInfo SyohoXMLRead(String filename)
        {

            XmlTextReader reader = null;
            String xmlName = "";
            JyusinPatientInfo jyusinpat = new JyusinPatientInfo();
            jyusinpat.Reset();

            // All four array levels are created before parsing, so any index within the lengths
            // can be written directly. The lengths come from the info classes and bound how many
            // entries of each kind can be read; one more throws IndexOutOfRangeException when a
            // field is written.
            for (int i = 0; i < jyusinpat.jyusininfo.Length; i++)
            {
                jyusinpat.jyusininfo[i] = new MedicalListInfo();
                jyusinpat.jyusininfo[i].Reset();
                for (int j = 0; j < jyusinpat.jyusininfo[i].pubInsu.Length; j++)
                {
                    jyusinpat.jyusininfo[i].pubInsu[j] = new PublicInsurance();
                }
                for (int k = 0; k < jyusinpat.jyusininfo[i].medicalinfo.Length; k++)
                {
                    jyusinpat.jyusininfo[i].medicalinfo[k] = new MedicalInfo();
                    jyusinpat.jyusininfo[i].medicalinfo[k].Reset();
                    for (int l = 0; l < jyusinpat.jyusininfo[i].medicalinfo[k].medicationinfo.Length; l++)
                    {
                        jyusinpat.jyusininfo[i].medicalinfo[k].medicationinfo[l] = new MedicationInfo();
                    }
                }
            }
            // Counters into the four levels: jyusinseq for the list entry, pubinsuseq and
            // medicalinfoseq within it, and medicationinfoseq within the current medical class.
            int jyusinseq = 0;
            int pubinsuseq = 0;
            int medicalinfoseq = 0;
            int medicationinfoseq = 0;

            try
            {

                reader = new XmlTextReader(filename);
                // With no resolver, DTDs or entities the file refers to are not fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;


                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Text nodes are routed by this last start-element name, which relies
                            // on WhitespaceHandling.None dropping the whitespace between tags.
                            xmlName = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            switch (xmlName)
                            {
                                case "Information_Date":
                                    jyusinpat.InfoDate = reader.Value;
                                    break;
                                case "Information_Time":
                                    jyusinpat.InfoTime = reader.Value;
                                    break;
                                case "Api_Result":
                                    jyusinpat.ResultCode = reader.Value;
                                    break;
                                case "Api_Result_Message":
                                    jyusinpat.ResultMessage = reader.Value;
                                    break;
                                // Patient_ID through Sequential_Number are single values on the
                                // result, so if the reply repeats one, the last value wins. SeqNum
                                // is kept as text here, whereas the acceptance list parses its
                                // sequence number to int.
                                case "Patient_ID":
                                    jyusinpat.PatId = reader.Value;
                                    break;
                                case "WholeName":
                                    jyusinpat.PatName = reader.Value;
                                    break;
                                case "WholeName_inKana":
                                    jyusinpat.PatKana = reader.Value;
                                    break;
                                case "BirthDate":
                                    jyusinpat.PatBirth = reader.Value;
                                    break;
                                case "Sex":
                                    jyusinpat.PatSex = reader.Value;
                                    break;
                                case "Perform_Date":
                                    jyusinpat.PerformDate = reader.Value;
                                    break;
                                case "Department_Code":
                                    jyusinpat.DeptCode = reader.Value;
                                    break;
                                case "Department_Name":
                                    jyusinpat.DeptName = reader.Value;
                                    break;
                                case "Sequential_Number":
                                    jyusinpat.SeqNum = reader.Value;
                                    break;
                                // Insurance fields belong to the current list entry.
                                case "Insurance_Combination_Number":
                                    jyusinpat.jyusininfo[jyusinseq].InsuCombiNum = reader.Value;
                                    break;
                                case "InsuranceProvider_Class":
                                    jyusinpat.jyusininfo[jyusinseq].InsuProvideClass = reader.Value;
                                    break;
                                case "InsuranceProvider_WholeName":
                                    jyusinpat.jyusininfo[jyusinseq].InsuProvideName = reader.Value;
                                    break;
                                case "HealthInsuredPerson_Symbol":
                                    jyusinpat.jyusininfo[jyusinseq].InsuPersonSymbol = reader.Value;
                                    break;
                                case "HealthInsuredPerson_Number":
                                    jyusinpat.jyusininfo[jyusinseq].InsuPersonNum = reader.Value;
                                    break;
                                // Public insurance fields go to entry pubinsuseq of the current
                                // list entry.
                                case "PublicInsurance_Class":
                                    jyusinpat.jyusininfo[jyusinseq].pubInsu[pubinsuseq].pubInsuClass = reader.Value;
                                    break;
                                case "PublicInsurance_Name":
                                    jyusinpat.jyusininfo[jyusinseq].pubInsu[pubinsuseq].pubInsuName = reader.Value;
                                    break;
                                case "PublicInsurer_Number":
                                    jyusinpat.jyusininfo[jyusinseq].pubInsu[pubinsuseq].pubInsuNum = reader.Value;
                                    break;
                                case "PublicInsuredPerson_Number":
                                    jyusinpat.jyusininfo[jyusinseq].pubInsu[pubinsuseq].pubInsuPersonNum = reader.Value;
                                    break;
                                // Medical class fields go to entry medicalinfoseq, and the
                                // medication fields below go to entry medicationinfoseq within
                                // that class.
                                case "Medical_Class":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].MedicalClass = reader.Value;
                                    break;
                                case "Medical_Class_Name":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].MedicalClassName = reader.Value;
                                    break;
                                case "Medical_Class_Number":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].MedicalClassNum = reader.Value;
                                    break;
                                case "Medical_Class_Point":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].MedicalClassPoint = reader.Value;
                                    break;
                                case "Medical_Class_Money":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].MedicalClassMoney = reader.Value;
                                    break;
                                case "Medical_Class_Code":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].MedicalClassCode = reader.Value;
                                    break;
                                case "Medication_Code":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].medicationinfo[medicationinfoseq].MedicationCode = reader.Value;
                                    break;
                                case "Medication_Name":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].medicationinfo[medicationinfoseq].MedicationName = reader.Value;
                                    break;
                                case "Medication_Number":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].medicationinfo[medicationinfoseq].MedicationNum = reader.Value;
                                    break;
                                case "Unit_Code":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].medicationinfo[medicationinfoseq].UnitCode = reader.Value;
                                    break;
                                case "Unit_Code_Name":
                                    jyusinpat.jyusininfo[jyusinseq].medicalinfo[medicalinfoseq].medicationinfo[medicationinfoseq].UnitName = reader.Value;
                                    break;

                            }
                            // Every text value, stored or not, is echoed to the console.
                            Console.Write(reader.Value);
                            break;
                        case XmlNodeType.DocumentType:
                            Console.Write("<!DOCTYPE {0} [{1}]", reader.Name, reader.Value);
                            break;
                        case XmlNodeType.EntityReference:
                            Console.Write(reader.Name);
                            break;

                        case XmlNodeType.EndElement:
                            // Child end tags advance their counter and list end tags reset it to
                            // 0. With two Medical_Information_child elements, the second writes to
                            // medicalinfo[1], and after Medical_Information closes, the next list
                            // starts again at 0. jyusinseq is never reset.
                            if (reader.Name == "Medical_List_Information_child")
                            {
                                jyusinseq++;
                            } else if (reader.Name == "PublicInsurance_Information_child")
                                pubinsuseq++;
                            else if (reader.Name == "PublicInsurance_Information")
                                pubinsuseq = 0;
                            else if (reader.Name == "Medical_Information_child")
                                medicalinfoseq++;
                            else if (reader.Name == "Medical_Information")
                                medicalinfoseq = 0;
                            else if (reader.Name == "Medication_info_child")
                            {
                                medicationinfoseq++;
                            }
                            else if (reader.Name == "Medication_info")
                                medicationinfoseq = 0;
                            break;
                        case XmlNodeType.EndEntity:
                            break;
                        case XmlNodeType.XmlDeclaration:
                            break;
                    }
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                // The reader is closed first so the file can be deleted. File.Delete does nothing
                // if the file is missing.
                System.IO.File.Delete(filename);
            }
            // The count of filled entries is not returned; unused entries keep their constructed
            // or Reset values.
            return jyusinpat;
        }

    }
}
