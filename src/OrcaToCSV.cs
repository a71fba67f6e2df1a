using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Dynamic;
using System.Xml;
using System.Net;
using System.Text;
using System.CodeDom.Compiler;
using System.Resources;
using System.Data;
namespace OrcaToCSV
{
            public enum AcceptStatus
        {
            受付中 = 1,
            会計済 = 2,
            すべて = 3
        }
		        public enum SyohoGetKubun
        {
            受信履歴 = 1,
            診療詳細 = 2,
            診療月情報 = 3,
            診療点数情報 = 4
        }
}
namespace OrcaToCSV
{
    public partial class OrcaToCSV : Form
    {
        // ORCAサーバーへの接続情報
        public class ConnfigInfo
        {
            public string OrcaSVIPAddress;
            public string OrcaSVPort;
            public string OrcaUser;
            public string OrcaPassword;
            // 前回出力した最後の受付・会計時刻（空はすべて）
            public string AceptTime = "";
        }

        public OrcaToCSV()
        {
            InitializeComponent();
        }
    }

    public class PatientMain
    {
        public static void GetData(OrcaToCSV.ConnfigInfo con,AceeptInfo List)
        {

            string APIAddress = con.OrcaSVIPAddress;
            string port = con.OrcaSVPort;
            string user = con.OrcaUser;
            string password = con.OrcaPassword;

            string contentType = @"application/xml";
            string url = "http://" + APIAddress + ":" + port + "/api01rv2/patientlst2v2?class=01";

            string data = "";

            int i = 0;
            foreach (PatientAceptInfo pt in List.PtInfo)
            {                
                if(pt.PatId==null || i > 100)
                {
                    break;
                }

                data = data + (@"
                         <Patient_ID_Information_child type=""record"">
                                <Patient_ID type=""string"">" + pt.PatId + @"</Patient_ID>                        </Patient_ID_Information_child>");
                i = i + 1;
            }

            string xmlData = @"
<data>
        <patientlst2req type=""record"">
                <Patient_ID_Information type=""array"">
                        " + data + @"                </Patient_ID_Information>
        </patientlst2req>
</data>
      ";

            // stringデータをバイナリに変換
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(xmlData);

            // HttpWebRequestオブジェクトの作成
            System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

            // POSTメソッドとして要求
            webRequest.Method = "POST";

            // ContentTypeを設定
            webRequest.ContentType = contentType;

            // POST送信するデータの長さを指定
            webRequest.ContentLength = byteArray.Length;

            // 認証情報の設定
            webRequest.Credentials = new NetworkCredential(user, password);

            HttpWebResponse webRes = null;

            try
            {
                {
                    // データをPOST送信するためのStreamを取得
                    System.IO.Stream reqStream = webRequest.GetRequestStream();

                    // ポストデータを書き込む
                    reqStream.Write(byteArray, 0, byteArray.Length);
                    reqStream.Close();
                    System.Threading.Thread.Sleep(1000);


                    // サーバからの応答を受信するためのHttpWebResponseオブジェクトを取得
                    webRes = (System.Net.HttpWebResponse)webRequest.GetResponse();
                }

            }
            catch (System.Net.WebException we)
            {
                if (we.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    System.Net.HttpWebResponse err_response = (System.Net.HttpWebResponse)we.Response;
                    int code = (int)err_response.StatusCode;

                    Console.WriteLine(err_response.ResponseUri);
                    Console.WriteLine("{0}:{1}", code, err_response.StatusDescription);
                    err_response.Close();
                }
                else
                {
                    MessageBox.Show(we.Message);
                }
            }

            // 内容をファイルに保存
            if (webRes != null)
            {
                System.IO.Stream resStream = webRes.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream);
                var responseText = sr.ReadToEnd();
                string writeFile = "Patient.xml";

                System.IO.File.WriteAllText(writeFile, responseText);

                sr.Close();
                resStream.Close();
                webRes.Close();
            }
        }

        public static void PatientXMLRead(string filename, AceeptInfo ptinfo)
        {
            XmlTextReader reader = null;
            string node = "";
            int row = 0;
            try
            {
                reader = new XmlTextReader(filename);

                // 外部エンティティを解決しない
                reader.XmlResolver = null;

                // 空白文字を無視するように指定
                reader.WhitespaceHandling = WhitespaceHandling.None;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            node = reader.Name.ToString();
                            break;
                        case XmlNodeType.Text:
                            switch (node)
                            {
                                case ("Information_Date"):
                                    ptinfo.InfoDate = reader.Value;
                                    break;
                                case ("Information_Time"):
                                    ptinfo.InfoTime = reader.Value;
                                    break;
                                case ("Api_Result"):
                                    ptinfo.ResultCode = reader.Value;
                                    break;
                                case ("Api_Result_Message"):
                                    ptinfo.ResultMessage = reader.Value;
                                    break;
                                case ("Patient_ID"):
                                    ptinfo.PtInfo[row].PatId = reader.Value;
                                    break;
                                case ("WholeName"):
                                    ptinfo.PtInfo[row].PatName = reader.Value;
                                    break;
                                case ("WholeName_inKana"):
                                    ptinfo.PtInfo[row].PatKana = reader.Value;
                                    break;
                                case ("BirthDate"):
                                    ptinfo.PtInfo[row].PatBirth = reader.Value;
                                    break;
                                case ("Sex"):
                                    ptinfo.PtInfo[row].PatSex = reader.Value;
                                    break;
                                case ("Address_ZipCode"):
                                    ptinfo.PtInfo[row].PatZipCode = reader.Value;
                                    break;
                                case ("WholeAddress1"):
                                    ptinfo.PtInfo[row].PatAddress1 = reader.Value;
                                    break;
                                case ("WholeAddress2"):
                                    ptinfo.PtInfo[row].PatAddress2 = reader.Value;
                                    break;
                                case ("PhoneNumber1"):
                                    ptinfo.PtInfo[row].PatTel1 = reader.Value;
                                    break;
                                case ("PhoneNumber"):
                                    ptinfo.PtInfo[row].PatTel2 = reader.Value;
                                    break;
                                case ("InsuranceProvider_Class"):
                                    ptinfo.PtInfo[row].InsuProvideClass = reader.Value;
                                    break;
                                case ("InsuranceProvider_Number"):
                                    ptinfo.PtInfo[row].InsuProvideNumber = reader.Value;
                                    break;
                                case ("InsuranceProvider_WholeName"):
                                    ptinfo.PtInfo[row].InsuProvideName = reader.Value;
                                    break;
                                case ("HealthInsuredPerson_Symbol"):
                                    ptinfo.PtInfo[row].InsuPersonSymbl = reader.Value;
                                    break;
                                case ("HealthInsuredPerson_Number"):
                                    ptinfo.PtInfo[row].InsuPersonNumber = reader.Value;
                                    break;
                                case ("HealthInsuredPerson_Continuation"):
                                    ptinfo.PtInfo[row].InsuPersonContinu = reader.Value;
                                    break;
                                case ("HealthInsuredPerson_Assistance"):
                                    ptinfo.PtInfo[row].InsuPersonAssist = reader.Value;
                                    break;
                                case ("RelationToInsuredPerson"):
                                    ptinfo.PtInfo[row].InsuRelation = reader.Value;
                                    break;
                                case ("HealthInsuredPerson_WholeName"):
                                    ptinfo.PtInfo[row].InsuPersonName = reader.Value;
                                    break;
                                case ("Certificate_StartDate"):
                                    ptinfo.PtInfo[row].InsuCertStart = reader.Value;
                                    break;
                                case ("Certificate_ExpiredDate"):
                                    ptinfo.PtInfo[row].InsuCertExpire = reader.Value;
                                    break;
                            }
                            Console.Write(reader.Value);

                            break;
                        case XmlNodeType.DocumentType:
                            Console.Write("<!DOCTYPE {0} [{1}]", reader.Name, reader.Value);
                            break;
                        case XmlNodeType.EntityReference:
                            Console.Write(reader.Name);
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "Patient_Information_child")
                            {
                                row = row + 1;
                            }
                            break;
                        case XmlNodeType.EndEntity:
                            // 何もしない
                            break;
                        case XmlNodeType.XmlDeclaration:
                            // 何もしない
                            break;

                    }
                }
            }

            finally
            {
                //Closeに失敗すると、次回ファイルが開けない
                if (reader != null)
                {
                    reader.Close();
                }

                File.Delete(filename);
            }
        }

        public static void GetJyusinPtList(OrcaToCSV.ConnfigInfo con, string ReqCd, string d, string DeptCd)
        {

            string APIAddress = con.OrcaSVIPAddress;
            string port = con.OrcaSVPort;
            string user = con.OrcaUser;
            string password = con.OrcaPassword;

            string contentType = @"application/xml";


            string url = "http://" + APIAddress + ":" + port + "/api01rv2/visitptlstv2";




            string xmlData = @"
<data>
        <visitptlstreq type=""record"">
                <Request_Number type=""string"">" + ReqCd + @"</Request_Number>
                <Visit_Date type=""string"">" + d + @"</Visit_Date>
                <Department_Code type=""string"">" + DeptCd + @"</Department_Code>
        </visitptlstreq>
</data>
      ";

            // stringデータをバイナリに変換
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(xmlData);

            // HttpWebRequestオブジェクトの作成
            System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

            // POSTメソッドとして要求
            webRequest.Method = "POST";

            // ContentTypeを設定
            webRequest.ContentType = contentType;

            // POST送信するデータの長さを指定
            webRequest.ContentLength = byteArray.Length;

            // 認証情報の設定
            webRequest.Credentials = new NetworkCredential(user, password);

            Console.WriteLine(xmlData);

            HttpWebResponse webRes = null;

            try
            {
                // データをPOST送信するためのStreamを取得
                System.IO.Stream reqStream = webRequest.GetRequestStream();
                // ポストデータを書き込む
                reqStream.Write(byteArray, 0, byteArray.Length);
                reqStream.Close();

                System.Threading.Thread.Sleep(1000);
                // サーバからの応答を受信するためのHttpWebResponseオブジェクトを取得
                webRes = (System.Net.HttpWebResponse)webRequest.GetResponse();
                Console.WriteLine(webRes.ResponseUri);
                Console.WriteLine(webRes.StatusDescription);

            }
            catch (System.Net.WebException we)
            {
                if (we.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    System.Net.HttpWebResponse err_response = (System.Net.HttpWebResponse)we.Response;
                    int code = (int)err_response.StatusCode;

                    Console.WriteLine(err_response.ResponseUri);
                    Console.WriteLine("{0}:{1}", code, err_response.StatusDescription);
                    err_response.Close();
                }
                else
                {
                    Console.WriteLine(we.Message);
                }
            }

            // 内容をファイルに保存
            if (webRes != null)
            {
                System.IO.Stream resStream = webRes.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream);
                var responseText = sr.ReadToEnd();
                string writeFile = "PatientList.xml";

                System.IO.File.WriteAllText(writeFile, responseText);


                sr.Close();
                resStream.Close();
                webRes.Close();
            }
        }

        public static void GetPtList(OrcaToCSV.ConnfigInfo con, string StartDate, string EndDate, string TestPtFlg)
        {

            string APIAddress = con.OrcaSVIPAddress;
            string port = con.OrcaSVPort;
            string user = con.OrcaUser;
            string password = con.OrcaPassword;

            string contentType = @"application/xml";


            string url = "http://" + APIAddress + ":" + port + "/api01rv2/patientlst1v2?class=01";



            string xmlData = @"
<data>
        <patientlst1req type=""record"">
                <Base_StartDate type=""string"">" + StartDate + @"</Base_StartDate>
                <Base_EndDate type=""string"">" + EndDate + @"</Base_EndDate>
                <Contain_TestPatient_Flag type=""string"">" + TestPtFlg + @"</Contain_TestPatient_Flag>
        </patientlst1req>
</data>
      ";

            // stringデータをバイナリに変換
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(xmlData);

            // HttpWebRequestオブジェクトの作成
            System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

            // POSTメソッドとして要求
            webRequest.Method = "POST";

            // ContentTypeを設定
            webRequest.ContentType = contentType;

            // POST送信するデータの長さを指定
            webRequest.ContentLength = byteArray.Length;

            // 認証情報の設定
            webRequest.Credentials = new NetworkCredential(user, password);

            Console.WriteLine(xmlData);

            HttpWebResponse webRes = null;

            try
            {
                // データをPOST送信するためのStreamを取得
                System.IO.Stream reqStream = webRequest.GetRequestStream();
                // ポストデータを書き込む
                reqStream.Write(byteArray, 0, byteArray.Length);
                reqStream.Close();

                System.Threading.Thread.Sleep(1000);
                // サーバからの応答を受信するためのHttpWebResponseオブジェクトを取得
                webRes = (System.Net.HttpWebResponse)webRequest.GetResponse();
                Console.WriteLine(webRes.ResponseUri);
                Console.WriteLine(webRes.StatusDescription);

            }
            catch (System.Net.WebException we)
            {
                if (we.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    System.Net.HttpWebResponse err_response = (System.Net.HttpWebResponse)we.Response;
                    int code = (int)err_response.StatusCode;

                    Console.WriteLine(err_response.ResponseUri);
                    Console.WriteLine("{0}:{1}", code, err_response.StatusDescription);
                    err_response.Close();
                }
                else
                {
                    Console.WriteLine(we.Message);
                }
            }

            // 内容をファイルに保存
            if (webRes != null)
            {
                System.IO.Stream resStream = webRes.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream);
                var responseText = sr.ReadToEnd();
                string writeFile = "PatientList.xml";

                System.IO.File.WriteAllText(writeFile, responseText);


                sr.Close();
                resStream.Close();
                webRes.Close();
            }
        }

        public static void PatientListXMLRead(string filename, PatientListInfo ptinfo)
        {
            XmlTextReader reader = null;
            string node = "";
            int row = 0;
            try
            {
                reader = new XmlTextReader(filename);

                // 外部エンティティを解決しない
                reader.XmlResolver = null;

                // 空白文字を無視するように指定
                reader.WhitespaceHandling = WhitespaceHandling.None;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            node = reader.Name.ToString();
                            break;
                        case XmlNodeType.Text:
                            switch (node)
                            {
                                case ("Information_Date"):
                                    ptinfo.InfoDate = reader.Value;
                                    break;
                                case ("Information_Time"):
                                    ptinfo.InfoTime = reader.Value;
                                    break;
                                case ("Api_Result"):
                                    ptinfo.ResultCode = reader.Value;
                                    break;
                                case ("Api_Result_Message"):
                                    ptinfo.ResultMessage = reader.Value;
                                    break;
                                case ("Patient_ID"):
                                    ptinfo.PtListInfo[row].PatId = reader.Value;
                                    break;
                                case ("WholeName"):
                                    ptinfo.PtListInfo[row].PatName = reader.Value;
                                    break;
                                case ("WholeName_inKana"):
                                    ptinfo.PtListInfo[row].PatKana = reader.Value;
                                    break;
                                case ("BirthDate"):
                                    ptinfo.PtListInfo[row].PatBirth = reader.Value;
                                    break;
                                case ("Sex"):
                                    ptinfo.PtListInfo[row].PatSex = reader.Value;
                                    break;
                                case ("CreateDate"):
                                    ptinfo.PtListInfo[row].CreateDate = reader.Value;
                                    break;
                                case ("UpdateDate"):
                                    ptinfo.PtListInfo[row].UpdateDate = reader.Value;
                                    break;
                                case ("TestPatient_Flag"):
                                    ptinfo.PtListInfo[row].TestPatientFlg = reader.Value;
                                    break;
                            }
                            Console.Write(reader.Value);

                            break;
                        case XmlNodeType.DocumentType:
                            Console.Write("<!DOCTYPE {0} [{1}]", reader.Name, reader.Value);
                            break;
                        case XmlNodeType.EntityReference:
                            Console.Write(reader.Name);
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "Patient_Information_child")
                            {
                                row = row + 1;
                            }
                            break;
                        case XmlNodeType.EndEntity:
                            // 何もしない
                            break;
                        case XmlNodeType.XmlDeclaration:
                            // 何もしない
                            break;

                    }
                }
            }

            finally
            {
                //Closeに失敗すると、次回ファイルが開けない
                if (reader != null)
                {
                    reader.Close();
                }

                File.Delete(filename);
            }
        }
    }
}
