/*
 * Fetches one patient's disease list from the server for a base date and turns the reply into a
 * PatientDiseaseInfo. GetData posts the request and saves a successful reply to Disease.xml in the
 * current working directory, writing the request, reply status and errors to the console.
 * DiseaseXMLRead then streams a named file into preallocated disease slots and deletes it
 * afterwards. The two share nothing but the file, so reading has to follow fetching, and each file
 * can be read once.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;


namespace OrcaToCSV
{
    public class DiseaseMain
    {
        /// <summary>
        /// patientId and baseDate go into the request as is, without XML escaping, so they must
        /// hold no markup characters. Unlike the acceptance-list fetch, WebExceptions are reported
        /// on the console rather than in a message box.
        /// </summary>
        public static void GetData(OrcaToCSV.ConnfigInfo con, String patientId, String baseDate)
        {
            String serverIp = con.OrcaSVIPAddress;
            String serverPort = con.OrcaSVPort;
            String id = con.OrcaUser;
            String passward = con.OrcaPassword;

            String contenttype = "application/xml";

            // URL 
            String host = "http://" + serverIp + ":" + serverPort + "/api01rv2/diseasegetv2?class=01";


                // The leading CRLF and trailing spaces are part of the body and are counted in
                // ContentLength as UTF-8 bytes.
                String sendtext = "\r\n" + "<data>\r\n" +
                    "        <disease_inforeq type=\"record\">\r\n" +
                    "                <Patient_ID type=\"string\">" + patientId + "</Patient_ID>\r\n" +
                    "                <Base_Date type=\"string\">" + baseDate + "</Base_Date>\r\n" +
                    "        </disease_inforeq>\r\n" +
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

                                // Echoes the request body to the console before it is sent.
                                Console.WriteLine(sendtext);
                // Stays null on any WebException, which is what skips the save below.
                HttpWebResponse res = null;

                try
                {
                    /* リクエスト送信 */

                    //データをPOST送信するためのStreamを取得 
                    Stream reqStream = req.GetRequestStream();

                    //送信するデータを書き込む 
                    reqStream.Write(sendbytes, 0, sendbytes.Length);
                    reqStream.Close();

                    // A fixed one-second pause sits between uploading the body and requesting the
                    // reply.
                    System.Threading.Thread.Sleep(1000);

                    //サーバーからの応答を受信するためのHttpWebResponseを取得 
                    res = (HttpWebResponse)req.GetResponse();

                    // On success, the reply URI and status text go to the console before the body
                    // is read.
                    Console.WriteLine(res.ResponseUri);
                    Console.WriteLine(res.StatusDescription);

                    /* レスポンス受信（以下） */
                }
                catch (WebException e)
                {
                    // ProtocolError means the server answered with an error status, so e.Response
                    // holds that reply. For status 404, the second console line reads 404, a colon
                    // and the server's status text.
                    if (e.Status == WebExceptionStatus.ProtocolError)
                    {
                        //エラーレスポンスを取得します
                        HttpWebResponse errRes = (HttpWebResponse)e.Response;

                        //HTTPのステータスコードを取得
                        int status = (int)errRes.StatusCode;
                        Console.WriteLine(errRes.ResponseUri);
                        Console.WriteLine("{0}:{1}", status, errRes.StatusDescription);
                    }
                    else
                    {
                        //Windowsのエラーコードなどを表示
                        Console.WriteLine(e.Message);
                    }
                }

                // Saves only a successful reply, overwriting any Disease.xml in the working
                // directory.
                if (res != null)
                {
                    //HttpWebResponseからレスポンスデータを取得する
                    Stream resStream = res.GetResponseStream();
                    StreamReader readerStream = new StreamReader(resStream);
                    String body = readerStream.ReadToEnd();
                    String filename = "Disease.xml";
                    System.IO.File.WriteAllText(filename, body);

                    readerStream.Close();
                    resStream.Close();
                    res.Close(); //レスポンスを閉じる 
                }
                /* レスポンス受信（以上） */
            



        }
        /// <summary>
        /// Reads the disease-list XML in filename into a PatientDiseaseInfo and deletes the file
        /// afterwards, even if parsing throws. Patient fields are stored once on the result. Each
        /// Disease_Information_child fills the next diseaseinfo slot, and each Disease_Single_child
        /// inside it fills the next combibyomei entry of that slot.
        /// </summary>
        public static PatientDiseaseInfo DiseaseXMLRead(String filename)
        {

            XmlTextReader reader = null;
            // Name of the last start element. Text nodes are routed by it, which relies on
            // WhitespaceHandling.None dropping the whitespace between tags.
            String xmlName = "";

            PatientDiseaseInfo result = new PatientDiseaseInfo();
            result.Reset();

            // Every diseaseinfo slot is created and reset before parsing, so the array length
            // bounds how many diseases can be read. A disease past the last slot throws
            // IndexOutOfRangeException once one of its fields is written.
            for (int i = 0; i < result.diseaseinfo.Length; i++)
            {
                result.diseaseinfo[i] = new DiseaseInfo();
                result.diseaseinfo[i].Reset();
            }


            // Slot for the current Disease_Information_child, advanced at its end tag.
            int diseaseseq = 0;
            // Entry within combibyomei, advanced per Disease_Single_child and reset to 0 when a
            // Disease_Single list closes, so the next list starts at entry 0 again.
            int singleseq = 0;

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
                            xmlName = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            switch (xmlName)
                            {
                                case "Information_Date":
                                    result.InfoDate = reader.Value;
                                    break;
                                case "Information_Time":
                                    result.InfoTime = reader.Value;
                                    break;
                                case "Api_Result":
                                    result.ResultCode = reader.Value;
                                    break;
                                case "Api_Result_Message":
                                    result.ResultMessage = reader.Value;
                                    break;
                                // Patient_ID through BaseDate are single values on the result, so
                                // if a tag repeats, the last value wins.
                                case "Patient_ID":
                                    result.PatId = reader.Value;
                                    break;
                                case "WholeName":
                                    result.PatName = reader.Value;
                                    break;
                                case "WholeName_inKana":
                                    result.PatKana  = reader.Value;
                                    break;
                                case "BirthDate":
                                    result.PatBirth = reader.Value;
                                    break;
                                case "Sex":
                                    result.PatSex = reader.Value;
                                    break;
                                case "BaseDate":
                                    result.BaseDate = reader.Value;
                                    break;
                                // From here on, values go to the current disease slot.
                                case "Disease_InOut":
                                    result.diseaseinfo[diseaseseq].DiseInOut = reader.Value;
                                    break;

                                case "Department_Code":
                                    result.diseaseinfo[diseaseseq].DiseDepCode = reader.Value;
                                    break;

                                case "Insurance_Combination_Number":
                                    result.diseaseinfo[diseaseseq].InsuCombiNum = reader.Value;
                                    break;

                                case "Disease_Name":
                                    result.diseaseinfo[diseaseseq].DiseName = reader.Value;
                                    break;

                                case "Disease_Single_Code":
                                    // Single-name parts go to combibyomei[singleseq] of the
                                    // current disease.
                                    result.diseaseinfo[diseaseseq].combibyomei[singleseq].DiseSingleCode = reader.Value;
                                    break;
                                case "Disease_Single_Name":
                                    result.diseaseinfo[diseaseseq].combibyomei[singleseq].DiseSingleName = reader.Value;
                                    break;
                                case "Disease_Single_Condition":
                                    result.diseaseinfo[diseaseseq].combibyomei[singleseq].DiseSingleCondition = reader.Value;
                                    break;
                                case "Disease_Category":
                                    result.diseaseinfo[diseaseseq].DiseCategory = reader.Value;
                                    break;
                                case "Disease_StartDate":
                                    result.diseaseinfo[diseaseseq].DiseStartDate = reader.Value;
                                    break;
                                case "Disease_EndDate":
                                    result.diseaseinfo[diseaseseq].DiseEndDate= reader.Value;
                                    break;
                                case "Disease_OutCome":
                                    result.diseaseinfo[diseaseseq].DiseOutCome = reader.Value;
                                    break;
                                case "Disease_Class":
                                    result.diseaseinfo[diseaseseq].DiseClass = reader.Value;
                                    break;
                                case "Disease_Receipt_Print":
                                    result.diseaseinfo[diseaseseq].DiseRecePrint = reader.Value;
                                    break;
                                case "Disease_Receipt_Print_Period":
                                    result.diseaseinfo[diseaseseq].DiseRecePrintPeriod = reader.Value;
                                    break;
                                case "Insurance_Disease":
                                    result.diseaseinfo[diseaseseq].InsuDiseFlag = reader.Value;
                                    break;
                            }
                            // Every text value, stored or not, is echoed to the console.
                            Console.Write(reader.Value);
                            break;
                        // Document type and entity reference nodes are only echoed; nothing is
                        // stored from them.
                        case XmlNodeType.DocumentType:
                            Console.Write("<!DOCTYPE {0} [{1}]", reader.Name, reader.Value);
                            break;
                        case XmlNodeType.EntityReference:
                            Console.Write(reader.Name);
                            break;

                        case XmlNodeType.EndElement:
                            // With two Disease_Information_child elements, the second writes to
                            // diseaseinfo[1]; diseaseseq is never reset.
                            if (reader.Name == "Disease_Information_child")
                            {
                                diseaseseq ++;
                            }
                            else if (reader.Name == "Disease_Single_child")
                                singleseq++;
                            else if (reader.Name == "Disease_Single")
                                singleseq = 0;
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
                // The reader is closed before the delete so the file is not held open. File.Delete
                // does nothing when the file does not exist.
                System.IO.File.Delete(filename);
            }
            // The number of filled slots is not returned; unused slots keep the values Reset gave
            // them.
            return result;

        }
    }
}
