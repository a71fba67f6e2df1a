/*
 * Fetches a day's acceptance list from the server over HTTP and turns the reply into an
 * AceeptInfo. GetData posts an XML request for the given date and, on success, writes the reply
 * body to Uketuke.xml in the current working directory; it returns nothing, so the reply can only
 * be reached through that file. UketukeXMLRead then streams a named file node by node into a
 * preallocated patient array, using the cutoff time held in the ConnfigInfo to decide which
 * records get their own slot, and deletes the file when done. Reading has to follow fetching, and
 * each file can be read only once.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;

namespace OrcaToCSV
{
    public class AcceptlstMain
    {
        /// <summary>
        /// Posts one acceptance-list request and saves the raw reply. dtime goes into
        /// Acceptance_Date as is, with no XML escaping, so it must hold no markup characters; the
        /// other three filter elements are sent empty. WebExceptions, whether an HTTP error status
        /// or a failed connection, are shown in a message box and not thrown, and in those cases no
        /// file is written.
        /// </summary>
        public static void GetData(OrcaToCSV.ConnfigInfo con,String dtime)
        {
            // Address, port and login all come from the ConnfigInfo. The address and port are
            // pasted straight into the URL, so together they must form a valid host and port;
            // otherwise WebRequest.Create throws before the try block is reached.
            String serverIp = con.OrcaSVIPAddress;
            String serverPort = con.OrcaSVPort;
            String id = con.OrcaUser;
            String passward = con.OrcaPassword;

            String contenttype = "application/xml";

            // URL 
            String host = "http://" + serverIp + ":" + serverPort + "/api01rv2/acceptlstv2?class=03";

            // The body is a small XML document whose record carries the date to list. The leading
            // CRLF and trailing spaces are part of it, and ContentLength below is its UTF-8 byte
            // count, which differs from its character count once dtime holds non-ASCII characters.
            String sendtext = "\r\n" + "<data>\r\n" +
                    "    <acceptlstreq type=\"record\">\r\n" +
                    "            <Acceptance_Date type=\"string\">" + dtime + "</Acceptance_Date>\r\n" +
                    "            <Department_Code type=\"string\"></Department_Code>\r\n" +
                    "            <Physician_Code type=\"string\"></Physician_Code>\r\n" +
                    "            <Medical_Information type=\"string\"></Medical_Information>\r\n" +
                    "    </acceptlstreq>\r\n" +
                    "</data>\r\n  ";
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

            // Stays null when the request fails, which is how the block after the try knows there
            // is no reply to save.
            HttpWebResponse res = null;

            // Only WebException is caught here; any other exception from sending or receiving goes
            // to the caller.
            try
            {
                /* リクエスト送信 */

                //データをPOST送信するためのStreamを取得 
                Stream reqStream = req.GetRequestStream();

                //送信するデータを書き込む 
                reqStream.Write(sendbytes, 0, sendbytes.Length);
                // Closing the request stream completes the body of exactly ContentLength bytes;
                // the reply is requested only after that.
                reqStream.Close();

                // Waits one second between sending the body and asking for the reply, so every
                // call to GetData that gets this far takes at least that long.
                System.Threading.Thread.Sleep(1000);

                //サーバーからの応答を受信するためのHttpWebResponseを取得 
                res = (HttpWebResponse)req.GetResponse();


                /* レスポンス受信（以下） */
            }
            catch (WebException e)
            {
                // ProtocolError means the server answered with an HTTP error status, so e.Response
                // holds that reply. Any other status, such as a failed connection, carries no
                // reply, and only the exception message is shown.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    //エラーレスポンスを取得します
                    HttpWebResponse errRes = (HttpWebResponse)e.Response;

                    //HTTPのステータスコードを取得
                    int status = (int)errRes.StatusCode;
                    // The box shows the reply URI directly followed by the numeric code, then a
                    // colon and the server's status text; for status 401 the text after the URI
                    // starts with 401 and a colon.
                    System.Windows.Forms.MessageBox.Show(errRes.ResponseUri + status.ToString() + ":" + errRes.StatusDescription);
                    // Closes the error reply, then falls through with res still null, so nothing
                    // is saved.
                    errRes.Close();
                }
                else
                {
                    //Windowsのエラーコードなどを表示
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }

            // Only a successful reply is saved. The file name is relative, so the file lands in
            // the process's current working directory and replaces any earlier Uketuke.xml there.
            if (res != null)
            {
                //HttpWebResponseからレスポンスデータを取得する
                Stream resStream = res.GetResponseStream();
                StreamReader readerStream = new StreamReader(resStream);
                // ReadToEnd holds the whole reply in memory before writing. StreamReader decodes
                // it as UTF-8 unless a byte order mark says otherwise.
                String body = readerStream.ReadToEnd();
                String filename = "Uketuke.xml";
                // WriteAllText writes UTF-8 without a byte order mark, which XmlTextReader reads
                // by default.
                System.IO.File.WriteAllText(filename, body);

                // Reader, stream and reply are closed in this order once the body is on disk.
                readerStream.Close();
                resStream.Close();
                res.Close(); //レスポンスを閉じる 
            }
            /* レスポンス受信（以上） */
        }
        /// <summary>
        /// Builds an AceeptInfo from the acceptance-list XML in filename, then deletes the file
        /// whether or not parsing succeeded. Values are taken from text nodes and routed by the
        /// name of the last start element seen. This works because WhitespaceHandling.None drops
        /// the whitespace between elements. An empty element yields no text node and leaves its
        /// field at the value Reset gave it. con is used only for its AceptTime cutoff.
        /// </summary>
        public static AceeptInfo UketukeXMLRead(OrcaToCSV.ConnfigInfo con,String filename)
        {

            // Declared outside the try so the finally block can close it even if parsing throws
            // midway.
            XmlTextReader reader = null;
            // Name of the most recent start element. It is not cleared at end tags, so each text
            // node is matched to the element opened just before it.
            String xmlName = "";
            AceeptInfo acceptinfo = new AceeptInfo();
            acceptinfo.Reset();

            // Every PtInfo slot and each of its PtPbInsu entries is created up front, so the
            // parser can write into any index without null checks. The array lengths come from
            // AceeptInfo and PatientAceptInfo and bound how many records, and public insurances
            // per record, can be read; one more throws IndexOutOfRangeException.
            for (int i = 0; i < acceptinfo.PtInfo.Length; i++)
            {
                acceptinfo.PtInfo[i] = new PatientAceptInfo();
                acceptinfo.PtInfo[i].Reset();
                for (int j = 0; j < acceptinfo.PtInfo[i].PtPbInsu.Length; j++)
                {
                    acceptinfo.PtInfo[i].PtPbInsu[j] = new PatientPublicInsuInfo();
                }
            }

            // Index of the PtInfo slot receiving the current record. It moves on only at a
            // record's end tag, so an old record's slot is filled again by the next record.
            int ptinfoseq = 0;
            // Index of the public insurance entry within the current record. It is advanced per
            // PublicInsurance_Information_child and reset to 0 when the
            // PublicInsurance_Information list closes.
            int publicinfoseq = 0;
            // Set at the PublicInsurance_Information start tag and cleared only at the end of
            // Acceptlst_Information_child or Visit_List_Information_child. It decides whether a
            // Certificate_ExpiredDate belongs to a public insurance entry or to the health
            // insurance.
            bool treatment = false;
            try
            {

                reader = new XmlTextReader(filename);
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;

                // Marks the current record as not later than the cutoff. While it is set, the
                // guarded fields below are skipped with continue, which also skips the console
                // echo for that text.
                bool oldRecord = false;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            xmlName = reader.Name;
                            if (reader.Name == "PublicInsurance_Information")
                                treatment = true;
                            break;
                        case XmlNodeType.Text:
                            switch (xmlName)
                            {
                                case "Information_Date":
                                    acceptinfo.InfoDate = reader.Value;
                                    break;
                                case "Information_Time":
                                    acceptinfo.InfoTime = reader.Value;
                                    break;
                                case "Api_Result":
                                    acceptinfo.ResultCode = reader.Value;
                                    break;
                                case "Api_Result_Message":
                                    acceptinfo.ResultMessage = reader.Value;
                                    break;
                                case "Acceptance_Time":
                                    // String.CompareTo is a culture-aware text comparison, so
                                    // times compare as strings. With cutoff 10:00:00, a record at
                                    // 10:30:00 is kept, while one at 09:30:00 or 10:00:00 is
                                    // marked old. An empty cutoff keeps every record. Keeping a
                                    // record here leaves oldRecord unchanged; only Account_Time
                                    // and the record's end tag clear it.
                                    if (con.AceptTime == "" || con.AceptTime.CompareTo(reader.Value) < 0)
                                    {
                                        acceptinfo.PtInfo[ptinfoseq].AcceptTime = reader.Value;
                                    }
                                    else
                                        oldRecord = true;
                                    break;
                                // Acceptance_Id through Medical_Information are stored without
                                // checking oldRecord.
                                case "Acceptance_Id":
                                    acceptinfo.PtInfo[ptinfoseq].AcceptId = reader.Value;
                                    break;
                                case "Department_Code":
                                    acceptinfo.PtInfo[ptinfoseq].DepCode = reader.Value;
                                    break;
                                case "Department_WholeName":
                                    acceptinfo.PtInfo[ptinfoseq].DepName = reader.Value;
                                    break;
                                case "Physician_Code":
                                    acceptinfo.PtInfo[ptinfoseq].DocCode = reader.Value;
                                    break;
                                case "Physician_WholeName":
                                    acceptinfo.PtInfo[ptinfoseq].DocName = reader.Value;
                                    break;
                                case "Medical_Information":
                                    acceptinfo.PtInfo[ptinfoseq].MedicalInfo = reader.Value;
                                    break;
                                case "Account_Time":
                                    // Uses the same cutoff test as Acceptance_Time, but a later
                                    // time also clears oldRecord. An earlier or equal time marks
                                    // the record old and moves straight to the next node, so that
                                    // account time is neither stored nor echoed.
                                    if (con.AceptTime == "" || con.AceptTime.CompareTo(reader.Value) < 0)
                                    {
                                        acceptinfo.PtInfo[ptinfoseq].accnttime = reader.Value;
                                        oldRecord = false;
                                    }
                                    else
                                    {
                                        oldRecord = true;
                                        continue;
                                    }
                                    break;
                                case "Patient_ID":
                                    // From here on, each patient and insurance field is skipped
                                    // while oldRecord is set. continue resumes the outer while
                                    // loop, not the switch.
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PatId = reader.Value;
                                    break;
                                case "WholeName":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PatName = reader.Value;
                                    break;
                                case "WholeName_inKana":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PatKana = reader.Value;
                                    break;
                                case "BirthDate":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PatBirth = reader.Value;
                                    break;
                                case "Sex":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PatSex = reader.Value;
                                    break;
                                case "Voucher_Number":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].denpyono = reader.Value;
                                    break;
                                case "Sequential_Number":
                                    if (oldRecord)
                                        continue;
                                    // int.Parse throws FormatException on non-numeric text, and
                                    // the exception leaves through finally, so the file is still
                                    // deleted. An empty element gives no text node and never
                                    // reaches this parse.
                                    acceptinfo.PtInfo[ptinfoseq].PatSeq = int.Parse(reader.Value);
                                    break;
                                case "Insurance_Combination_Number":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuConbiNo = reader.Value;
                                    break;
                                case "InsuranceProvider_Class":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuProvideClass = reader.Value;
                                    break;
                                case "InsuranceProvider_Number":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuProvideNumber = reader.Value;
                                    break;
                                case "InsuranceProvider_WholeName":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuProvideName = reader.Value;
                                    break;
                                case "HealthInsuredPerson_Symbol":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuPersonSymbl = reader.Value;
                                    break;
                                case "HealthInsuredPerson_Number":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuPersonNumber = reader.Value;
                                    break;
                                case "HealthInsuredPerson_Assistance":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuPersonAssist = reader.Value;
                                    break;
                                case "HealthInsuredPerson_Continuation":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuPersonContinu = reader.Value;
                                    break;
                                case "RelationToInsuredPerson":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuRelation = reader.Value;
                                    break;
                                case "HealthInsuredPerson_WholeName":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuPersonName = reader.Value;
                                    break;
                                case "Certificate_StartDate":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].InsuCertStart = reader.Value;
                                    break;
                                case "Certificate_ExpiredDate":
                                    if (oldRecord)
                                        continue;
                                    // Both the health insurance and each public insurance carry a
                                    // Certificate_ExpiredDate. treatment tells them apart by
                                    // whether a PublicInsurance_Information start tag has been
                                    // seen in this record.
                                    if (treatment)
                                        acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].CerEndDate = reader.Value;
                                    else
                                        acceptinfo.PtInfo[ptinfoseq].InsuCertExpire = reader.Value;
                                    break;
                                case "PublicInsurance_Class":
                                    if (oldRecord)
                                        continue;
                                    // Public insurance fields go to entry publicinfoseq of the
                                    // current slot.
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].PublicInsuClass = reader.Value;
                                    break;
                                case "PublicInsurance_Name":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].PublicInsuName = reader.Value;
                                    break;
                                case "PublicInsurer_Number":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].PublicInsurerNum = reader.Value;
                                    break;
                                case "PublicInsuredPerson_Number":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].PublicInsuredPersonNum = reader.Value;
                                    break;
                                case "Rate_Admission":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].RateAdmit = reader.Value;
                                    break;
                                case "Money_Admission":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].MoneyAdmit = reader.Value;
                                    break;
                                case "Rate_Outpatient":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].RateOutPt = reader.Value;
                                    break;
                                case "Money_Outpatient":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].MoneyOutPt = reader.Value;
                                    break;
                                case "Certificate_IssuedDate":
                                    if (oldRecord)
                                        continue;
                                    acceptinfo.PtInfo[ptinfoseq].PtPbInsu[publicinfoseq].CertStarDatet = reader.Value;
                                    break;
                             }
                            // Echoes each text value that was not skipped by continue, stored or
                            // not, to the console.
                            Console.Write(reader.Value);
                            break;


                        case XmlNodeType.EndElement:
                            // At a record's end, a kept record advances to a fresh slot, while an
                            // old one only clears the flag, so its slot is overwritten by the next
                            // record. Either way, treatment goes back to false.
                            if (reader.Name == "Acceptlst_Information_child")
                            {
                                if (!oldRecord)
                                    ptinfoseq++;
                                else
                                    oldRecord = false;
                                treatment = false;
                            } else if (reader.Name == "PublicInsurance_Information_child")
                                publicinfoseq++;
                            else if (reader.Name == "PublicInsurance_Information")
                                publicinfoseq = 0;
                            else if (reader.Name == "Visit_List_Information_child")
                            {
                                // A Visit_List_Information_child end advances the slot without
                                // looking at oldRecord.
                                ptinfoseq++;
                                treatment = false;
                            }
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
                // The reader is closed first so the file is not held open. The delete runs even
                // when parsing throws, so a failed read cannot be repeated from the same file.
                // File.Delete does nothing if the file is already gone.
                System.IO.File.Delete(filename);
            }
                // The number of filled slots is not returned; unused slots keep the values Reset
                // gave them.
                return acceptinfo;

        }
    }
}
