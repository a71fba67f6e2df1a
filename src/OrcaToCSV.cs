/*
 * Exports data from a remote XML API into CSV files from a Windows Forms screen. Each button
 * copies the connection text boxes into the shared con object, has a helper POST a request and
 * save the reply as an XML file in the working directory, checks with Answered that the file
 * arrived, parses it into info objects, and hands the rows to WriteCsv, which writes into the
 * chosen output folder. PatientMain builds the request bodies and saves a response file only when
 * a response actually comes back. Its two readers delete the file they parse, so Answered never
 * finds a stale copy of it on a later call. con.AceptTime keeps the latest accept or accounting
 * time between presses of the accept button.
 */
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
            /// <summary>
            /// The four connection fields are copied from the text boxes by ReadConnfig before
            /// every request, and PatientMain pastes address and port straight into the URL, so the
            /// port stays a string.
            /// </summary>
            public string OrcaSVIPAddress;
            public string OrcaSVPort;
            public string OrcaUser;
            public string OrcaPassword;
            // 前回出力した最後の受付・会計時刻（空はすべて）
            public string AceptTime = "";
        }

        /// <summary>
        /// One instance for the whole form, so AceptTime set by one accept export is still there on
        /// the next press; it is not written to the saved settings.
        /// </summary>
        ConnfigInfo con = new ConnfigInfo();

        /// <summary>
        /// Restores the connection values and output folder saved at the last close; the date
        /// pickers are not restored and start at their designer defaults.
        /// </summary>
        public OrcaToCSV()
        {
            InitializeComponent();
            txtServer.Text = Properties.Settings.Default.OrcaSVIPAddress;
            txtPort.Text = Properties.Settings.Default.OrcaSVPort;
            txtUser.Text = Properties.Settings.Default.OrcaUser;
            txtPassword.Text = Properties.Settings.Default.OrcaPassword;
            txtOutputFolder.Text = Properties.Settings.Default.OutputFolder;
        }

        /// <summary>
        /// Only the text boxes are persisted; AceptTime and the date pickers are lost when the form
        /// closes.
        /// </summary>
        private void OrcaToCSV_FormClosing(object sender, FormClosingEventArgs e)
        {
            Properties.Settings.Default.OrcaSVIPAddress = txtServer.Text;
            Properties.Settings.Default.OrcaSVPort = txtPort.Text;
            Properties.Settings.Default.OrcaUser = txtUser.Text;
            Properties.Settings.Default.OrcaPassword = txtPassword.Text;
            Properties.Settings.Default.OutputFolder = txtOutputFolder.Text;
            // Without Save the assignments above would last only for this run, and the next
            // start's constructor would show the old values.
            Properties.Settings.Default.Save();
        }

        // 日付を変えたら、その日の受付はすべて出力し直す
        private void dtpDate_ValueChanged(object sender, EventArgs e)
        {
            con.AceptTime = "";
        }

        // 画面の接続情報を読む
        private void ReadConnfig()
        {
            // Runs at the start of every button handler, so an edit to the text boxes takes effect
            // on the next click without reopening the form.
            con.OrcaSVIPAddress = txtServer.Text;
            con.OrcaSVPort = txtPort.Text;
            con.OrcaUser = txtUser.Text;
            con.OrcaPassword = txtPassword.Text;
        }

        // 受付一覧・患者情報・病名・診療行為
        private void btnUketuke_Click(object sender, EventArgs e)
        {
            // The whole export runs synchronously on the UI thread, including the one-second
            // pauses inside the request helpers.
            ReadConnfig();
            // The API takes the day as yyyy-MM-dd; the disease request below uses only the yyyy-MM
            // month of the same picker.
            string date = dtpDate.Value.ToString("yyyy-MM-dd");
            List<string> status = new List<string>();
            // try/finally with no catch: an early return or an exception from a request, parser or
            // file write still puts the steps reached so far into the status label, and the
            // exception then leaves the handler.
            try
            {
                AcceptlstMain.GetData(con, date);
                if (!Answered("Uketuke.xml", status))
                    return;
                // The accept list is read from the response file; the Patient.xml request below is
                // built from the same info object.
                AceeptInfo info = AcceptlstMain.UketukeXMLRead(con, "Uketuke.xml");
                status.Add("受付 " + info.ResultCode + " " + info.ResultMessage);
                // Trims the fixed-size PtInfo array to the rows that have a patient ID; these pts
                // entries are the ones written to Uketuke.csv.
                List<PatientAceptInfo> pts = Patients(info);
                // With no patients the patient request is skipped, and Uketuke.csv is still
                // written with only its header so the output folder does not keep the previous
                // day's rows.
                if (pts.Count > 0)
                {
                    // Sends the patient IDs of info.PtInfo; PatientXMLRead then writes the nth
                    // patient of the reply into PtInfo[n], which supplies the address and phone
                    // columns of AcceptRow.
                    PatientMain.GetData(con, info);
                    if (!Answered("Patient.xml", status))
                        return;
                    PatientMain.PatientXMLRead("Patient.xml", info);
                    status.Add("患者 " + info.ResultCode + " " + info.ResultMessage);
                }
                // Written before the per-patient requests, so if a later response file is missing
                // Uketuke.csv is already updated while Disease.csv and Syoho.csv keep their
                // previous contents.
                status.Add("Uketuke.csv " + WriteCsv("Uketuke.csv", AcceptHeader(true), pts.ConvertAll(pt => AcceptRow(pt, true))) + "件");
                if (pts.Count == 0)
                    return;

                // The disease and practice rows are gathered for all patients first and written
                // once after the loop, so one missing response leaves both files unchanged.
                List<string[]> diseases = new List<string[]>();
                List<string[]> syoho = new List<string[]>();
                // One result string per patient request, condensed by Summary into a single status
                // entry.
                List<string> diseaseResults = new List<string>();
                List<string> syohoResults = new List<string>();
                foreach (PatientAceptInfo pt in pts)
                {
                    // One disease request and one practice request per patient, each followed by a
                    // check for its response file.
                    DiseaseMain.GetData(con, pt.PatId, dtpDate.Value.ToString("yyyy-MM"));
                    if (!Answered("Disease.xml", status))
                        return;
                    PatientDiseaseInfo dis = DiseaseMain.DiseaseXMLRead("Disease.xml");
                    diseaseResults.Add(dis.ResultCode + " " + dis.ResultMessage);
                    foreach (DiseaseInfo d in dis.diseaseinfo)
                    {
                        // The first entry with an empty name ends the disease list; entries after
                        // it are not read.
                        if (d.DiseName == "")
                            break;
                        List<string> row = new List<string> { pt.PatId, d.DiseInOut, d.DiseDepCode, d.InsuCombiNum, d.DiseName };
                        // Adds one code/name/condition triplet per combibyomei entry; the header
                        // built below has DiseaseInfo.SingleMax triplets, so columns line up only
                        // when combibyomei holds that many entries.
                        foreach (DiseaseSingleInfo single in d.combibyomei)
                            row.AddRange(new[] { single.DiseSingleCode, single.DiseSingleName, single.DiseSingleCondition });
                        row.AddRange(new[] { d.DiseCategory, d.DiseStartDate, d.DiseEndDate, d.DiseOutCome, d.DiseClass,
                            d.DiseRecePrint, d.DiseRecePrintPeriod, d.InsuDiseFlag });
                        diseases.Add(row.ToArray());
                    }

                    SyohoMain.GetData(con, pt, date);
                    if (!Answered("Sinryo.xml", status))
                        return;
                    // A patient's practice reply nests practices (medicalinfo) inside visit lists,
                    // with the medications inside each practice; one CSV row is written per
                    // medication.
                    JyusinPatientInfo jyusin = SyohoMain.SyohoXMLRead("Sinryo.xml");
                    syohoResults.Add(jyusin.ResultCode + " " + jyusin.ResultMessage);
                    foreach (MedicalListInfo ml in jyusin.jyusininfo)
                    {
                        foreach (MedicalInfo mi in ml.medicalinfo)
                        {
                            // An empty MedicalClass marks the end of the practices in this list.
                            if (mi.MedicalClass == "")
                                break;
                            foreach (MedicationInfo m in mi.medicationinfo)
                            {
                                // An empty or null medication code marks the end of this
                                // practice's medications.
                                if (string.IsNullOrEmpty(m.MedicationCode))
                                    break;
                                // The patient ID, date and department columns come from the
                                // response (jyusin), not from the accept entry pt.
                                syoho.Add(new[] { jyusin.PatId, jyusin.PerformDate, jyusin.DeptCode, jyusin.DeptName,
                                    mi.MedicalClass, mi.MedicalClassName, mi.MedicalClassNum, mi.MedicalClassPoint, mi.MedicalClassMoney, mi.MedicalClassCode,
                                    m.MedicationCode, m.MedicationName, m.MedicationNum, m.UnitCode, m.UnitName });
                            }
                        }
                    }
                }
                // Example: three patients answered "00 ok", "00 ok" and "10 none" give "00 ok×2,
                // 10 none×1".
                status.Add("病名 " + Summary(diseaseResults));
                List<string> diseaseHeader = new List<string> { "PatId", "DiseInOut", "DiseDepCode", "InsuCombiNum", "DiseName" };
                // The header must have the same number of columns per row as the loop above
                // builds: five leading, three per single disease, then eight trailing.
                for (int i = 1; i <= DiseaseInfo.SingleMax; i++)
                    diseaseHeader.AddRange(new[] { "DiseSingleCode" + i, "DiseSingleName" + i, "DiseSingleCondition" + i });
                diseaseHeader.AddRange(new[] { "DiseCategory", "DiseStartDate", "DiseEndDate", "DiseOutCome", "DiseClass",
                    "DiseRecePrint", "DiseRecePrintPeriod", "InsuDiseFlag" });
                status.Add("Disease.csv " + WriteCsv("Disease.csv", diseaseHeader.ToArray(), diseases) + "件");
                status.Add("診療行為 " + Summary(syohoResults));
                status.Add("Syoho.csv " + WriteCsv("Syoho.csv", new[] { "PatId", "PerformDate", "DeptCode", "DeptName",
                    "MedicalClass", "MedicalClassName", "MedicalClassNum", "MedicalClassPoint", "MedicalClassMoney", "MedicalClassCode",
                    "MedicationCode", "MedicationName", "MedicationNum", "UnitCode", "UnitName" }, syoho) + "件");

                // 次に押したときは、これより後の受付・会計だけを出力する
                foreach (PatientAceptInfo pt in pts)
                {
                    // Both the accept time and the accounting time count, so a patient who paid
                    // after the last export moves the mark too.
                    foreach (string t in new[] { pt.AcceptTime, pt.accnttime })
                    {
                        // Culture-aware string comparison of the time strings; any non-empty time
                        // beats the empty start value. Example: with con.AceptTime "09:30:00", t
                        // "10:05:12" compares greater and becomes the new mark, while an empty
                        // accnttime compares below it and changes nothing.
                        if (t.CompareTo(con.AceptTime) > 0)
                            con.AceptTime = t;
                    }
                }
            }
            finally
            {
                // Steps are joined in the order they ran, ending at the step where the export
                // stopped.
                lblStatus.Text = string.Join(" / ", status);
            }
        }

        // 来院患者一覧
        private void btnJyusin_Click(object sender, EventArgs e)
        {
            // This button does not touch con.AceptTime; it lists visitors for the picked date and
            // department code.
            ReadConnfig();
            List<string> status = new List<string>();
            // The request number "01" is passed through as the Request_Number element of the body.
            PatientMain.GetJyusinPtList(con, "01", dtpDate.Value.ToString("yyyy-MM-dd"), txtDeptCode.Text);
            if (Answered("PatientList.xml", status))
            {
                // The visitor list is parsed with the accept-list reader, so it shares the accept
                // columns but has no address, which only the patient request supplies.
                AceeptInfo info = AcceptlstMain.UketukeXMLRead(con, "PatientList.xml");
                status.Add("来院患者 " + info.ResultCode + " " + info.ResultMessage);
                // Jyusin.csv uses the accept columns without the five address and phone columns.
                status.Add("Jyusin.csv " + WriteCsv("Jyusin.csv", AcceptHeader(false), Patients(info).ConvertAll(pt => AcceptRow(pt, false))) + "件");
            }
            lblStatus.Text = string.Join(" / ", status);
        }

        // 新規・更新患者一覧
        private void btnPatientList_Click(object sender, EventArgs e)
        {
            // Lists patients created or updated between the two pickers; the test-patient box
            // becomes "1" or "0" for the request.
            ReadConnfig();
            List<string> status = new List<string>();
            PatientMain.GetPtList(con, dtpDate.Value.ToString("yyyy-MM-dd"), dtpEndDate.Value.ToString("yyyy-MM-dd"), chkTestPatient.Checked ? "1" : "0");
            if (Answered("PatientList.xml", status))
            {
                PatientListInfo list = new PatientListInfo();
                // The list object is created empty here and filled in place by the reader, which
                // also deletes PatientList.xml.
                PatientMain.PatientListXMLRead("PatientList.xml", list);
                status.Add("患者一覧 " + list.ResultCode + " " + list.ResultMessage);
                List<string[]> rows = new List<string[]>();
                foreach (PatientListPtInfo pt in list.PtListInfo)
                {
                    // The first row with an empty or null patient ID ends the list.
                    if (string.IsNullOrEmpty(pt.PatId))
                        break;
                    rows.Add(new[] { pt.PatId, pt.PatName, pt.PatKana, pt.PatBirth, pt.PatSex, pt.CreateDate, pt.UpdateDate, pt.TestPatientFlg });
                }
                status.Add("PatientList.csv " + WriteCsv("PatientList.csv", new[] { "PatId", "PatName", "PatKana", "PatBirth", "PatSex",
                    "CreateDate", "UpdateDate", "TestPatientFlg" }, rows) + "件");
            }
            lblStatus.Text = string.Join(" / ", status);
        }

        // 応答ファイルがなければ（呼び出しが失敗して理由はもう出ている）出力をやめる
        private static bool Answered(string filename, List<string> status)
        {
            // A request helper writes its file only when a response arrives, and each reader
            // deletes the file after parsing, so a missing file means this call got no response.
            if (File.Exists(filename))
                return true;
            // The caller returns or skips writing on false, so that step's CSV keeps its previous
            // contents.
            status.Add(filename + " がありません");
            return false;
        }

        // PatIdが空の行で一覧は終わる
        private static List<PatientAceptInfo> Patients(AceeptInfo info)
        {
            // Returns entries from the start of PtInfo up to the first empty or null PatId; with
            // an empty first entry the list is empty.
            List<PatientAceptInfo> pts = new List<PatientAceptInfo>();
            foreach (PatientAceptInfo pt in info.PtInfo)
            {
                if (string.IsNullOrEmpty(pt.PatId))
                    break;
                pts.Add(pt);
            }
            return pts;
        }

        // 同じ結果の数をまとめる（例: 00 処理終了×3）
        private static string Summary(List<string> results)
        {
            List<string> parts = new List<string>();
            // Each distinct result is counted once against the full list; the order of the groups
            // follows the HashSet and is not the order of the patients.
            foreach (string r in new HashSet<string>(results))
                parts.Add(r + "×" + results.FindAll(x => x == r).Count);
            return string.Join(", ", parts);
        }

        // 受付の列（UketukeXMLReadの順、住所・電話はPatientXMLReadのもの）
        private static string[] AcceptHeader(bool address)
        {
            // This order must match AcceptRow field for field; changing one without the other
            // shifts every later column.
            List<string> h = new List<string> { "AcceptTime", "AcceptId", "DepCode", "DepName", "DocCode", "DocName", "MedicalInfo", "accnttime",
                "PatId", "PatName", "PatKana", "PatBirth", "PatSex", "denpyono", "PatSeq", "InsuConbiNo",
                "InsuProvideClass", "InsuProvideNumber", "InsuProvideName", "InsuPersonSymbl", "InsuPersonNumber", "InsuPersonAssist",
                "InsuPersonContinu", "InsuRelation", "InsuPersonName", "InsuCertStart", "InsuCertExpire" };
            // Ten columns per public insurance slot, numbered from 1 up to
            // PatientAceptInfo.PbInsuMax.
            for (int i = 1; i <= PatientAceptInfo.PbInsuMax; i++)
                h.AddRange(new[] { "PublicInsuClass" + i, "PublicInsuName" + i, "PublicInsurerNum" + i, "PublicInsuredPersonNum" + i,
                    "RateAdmit" + i, "MoneyAdmit" + i, "RateOutPt" + i, "MoneyOutPt" + i, "CertStarDatet" + i, "CerEndDate" + i });
            // The address and phone columns are appended last so the no-address form is the same
            // list with its tail removed.
            if (address)
                h.AddRange(new[] { "PatZipCode", "PatAddress1", "PatAddress2", "PatTel1", "PatTel2" });
            return h.ToArray();
        }

        private static string[] AcceptRow(PatientAceptInfo pt, bool address)
        {
            // PatSeq is converted with ToString, the other values are written as they are, and
            // CsvLine turns null into an empty field.
            List<string> r = new List<string> { pt.AcceptTime, pt.AcceptId, pt.DepCode, pt.DepName, pt.DocCode, pt.DocName, pt.MedicalInfo, pt.accnttime,
                pt.PatId, pt.PatName, pt.PatKana, pt.PatBirth, pt.PatSex, pt.denpyono, pt.PatSeq.ToString(), pt.InsuConbiNo,
                pt.InsuProvideClass, pt.InsuProvideNumber, pt.InsuProvideName, pt.InsuPersonSymbl, pt.InsuPersonNumber, pt.InsuPersonAssist,
                pt.InsuPersonContinu, pt.InsuRelation, pt.InsuPersonName, pt.InsuCertStart, pt.InsuCertExpire };
            // Adds ten values per PtPbInsu entry; rows match the header only when PtPbInsu has
            // PbInsuMax entries.
            foreach (PatientPublicInsuInfo pb in pt.PtPbInsu)
                r.AddRange(new[] { pb.PublicInsuClass, pb.PublicInsuName, pb.PublicInsurerNum, pb.PublicInsuredPersonNum,
                    pb.RateAdmit, pb.MoneyAdmit, pb.RateOutPt, pb.MoneyOutPt, pb.CertStarDatet, pb.CerEndDate });
            if (address)
                r.AddRange(new[] { pt.PatZipCode, pt.PatAddress1, pt.PatAddress2, pt.PatTel1, pt.PatTel2 });
            return r.ToArray();
        }

        // CSV（UTF-8 BOM付き、見出し行、各項目を""で囲み中の"は""に）を出力先に書き、データ行の数を返す
        private int WriteCsv(string filename, string[] header, List<string[]> rows)
        {
            // Overwrites any existing file (append is false) and writes UTF-8 with a byte order
            // mark; with an empty output folder Path.Combine leaves the bare file name, so the
            // file lands in the working directory.
            using (StreamWriter sw = new StreamWriter(Path.Combine(txtOutputFolder.Text, filename), false, new UTF8Encoding(true)))
            {
                // CRLF line ends are set explicitly for each line of the file.
                sw.NewLine = "\r\n";
                sw.WriteLine(CsvLine(header));
                foreach (string[] row in rows)
                    sw.WriteLine(CsvLine(row));
            }
            // The count excludes the header line, so an empty export reports 0.
            return rows.Count;
        }

        private static string CsvLine(string[] fields)
        {
            List<string> quoted = new List<string>();
            foreach (string f in fields)
                quoted.Add("\"" + (f ?? "").Replace("\"", "\"\"") + "\"");
            return string.Join(",", quoted);
        }
    }

    public class PatientMain
    {
        /// <summary>
        /// Asks the patient-information endpoint for every patient in the accept list and saves the
        /// reply as Patient.xml for PatientXMLRead.
        /// </summary>
        public static void GetData(OrcaToCSV.ConnfigInfo con,AceeptInfo List)
        {

            string APIAddress = con.OrcaSVIPAddress;
            string port = con.OrcaSVPort;
            string user = con.OrcaUser;
            string password = con.OrcaPassword;

            string contentType = @"application/xml";
            // The query class=01 is part of the URL; the body below carries the IDs.
            string url = "http://" + APIAddress + ":" + port + "/api01rv2/patientlst2v2?class=01";

            string data = "";

            int i = 0;
            foreach (PatientAceptInfo pt in List.PtInfo)
            {                
                // Stops at the first null ID or once i passes 100; since i counts IDs already
                // added, at most 101 IDs (i from 0 to 100) go into one request.
                if(pt.PatId==null || i > 100)
                {
                    break;
                }

                // Each ID becomes one record child of the Patient_ID_Information array.
                data = data + (@"
                         <Patient_ID_Information_child type=""record"">
                                <Patient_ID type=""string"">" + pt.PatId + @"</Patient_ID>                        </Patient_ID_Information_child>");
                i = i + 1;
            }

            // The IDs are inserted as text without escaping, so the body is well-formed XML only
            // while they contain no markup characters.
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

            // Stays null when the request fails, which skips saving the file and makes Answered
            // report it missing.
            HttpWebResponse webRes = null;

            try
            {
                {
                    // データをPOST送信するためのStreamを取得
                    System.IO.Stream reqStream = webRequest.GetRequestStream();

                    // ポストデータを書き込む
                    reqStream.Write(byteArray, 0, byteArray.Length);
                    // The body must be fully written and the stream closed before GetResponse, or
                    // the request is not complete.
                    reqStream.Close();
                    // Pauses the calling thread for one second before asking for the response;
                    // from the button handlers this is the UI thread.
                    System.Threading.Thread.Sleep(1000);


                    // サーバからの応答を受信するためのHttpWebResponseオブジェクトを取得
                    webRes = (System.Net.HttpWebResponse)webRequest.GetResponse();
                }

            }
            catch (System.Net.WebException we)
            {
                // ProtocolError means the server answered with an error status; the response
                // carried by the exception is logged to the console and closed.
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
                    // Network failures such as a refused connection are shown in a message box;
                    // exceptions other than WebException are not caught here.
                    MessageBox.Show(we.Message);
                }
            }

            // 内容をファイルに保存
            if (webRes != null)
            {
                // The reader's default encoding handling decodes the body, and File.WriteAllText
                // saves it as UTF-8 in the working directory.
                System.IO.Stream resStream = webRes.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream);
                var responseText = sr.ReadToEnd();
                // A fixed name, so a second call overwrites the first reply if it was not read in
                // between.
                string writeFile = "Patient.xml";

                System.IO.File.WriteAllText(writeFile, responseText);

                // Closing the response releases the connection for the next request to the same
                // server.
                sr.Close();
                resStream.Close();
                webRes.Close();
            }
        }

        /// <summary>
        /// Fills the patients of ptinfo from Patient.xml in reply order, then deletes the file.
        /// </summary>
        public static void PatientXMLRead(string filename, AceeptInfo ptinfo)
        {
            // Declared outside try so the finally block can close it when the constructor or a
            // read throws.
            XmlTextReader reader = null;
            // Holds the name of the last opened element; each text node is stored by that name, so
            // an empty element leaves the field with its earlier value.
            string node = "";
            // Index into PtInfo; it advances at each closing Patient_Information_child, so the
            // first patient of the reply fills PtInfo[0] and the second PtInfo[1].
            int row = 0;
            try
            {
                reader = new XmlTextReader(filename);

                // 外部エンティティを解決しない
                reader.XmlResolver = null;

                // 空白文字を無視するように指定
                reader.WhitespaceHandling = WhitespaceHandling.None;

                // Reads node by node; whitespace is dropped, so text nodes hold only element
                // content.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            node = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            switch (node)
                            {
                                // The information date, time and API result are kept on the list
                                // object, not on a patient.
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
                                    // The reply's ID overwrites the one sent, so the row keeps the
                                    // ID of the patient the server returned at that position.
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
                            // Echoes every text value to the console for tracing.
                            Console.Write(reader.Value);

                            break;
                        case XmlNodeType.DocumentType:
                            Console.Write("<!DOCTYPE {0} [{1}]", reader.Name, reader.Value);
                            break;
                        case XmlNodeType.EntityReference:
                            Console.Write(reader.Name);
                            break;
                        case XmlNodeType.EndElement:
                            // Only the end of a whole patient record moves to the next row; nested
                            // records inside it do not.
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

                // Runs even when parsing throws, so the next Answered check for this name sees
                // only a newly saved reply.
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Asks the visit-list endpoint for the patients seen on one date in one department and
        /// saves the reply as PatientList.xml.
        /// </summary>
        public static void GetJyusinPtList(OrcaToCSV.ConnfigInfo con, string ReqCd, string VisitDate, string DeptCd)
        {

            string APIAddress = con.OrcaSVIPAddress;
            string port = con.OrcaSVPort;
            string user = con.OrcaUser;
            string password = con.OrcaPassword;

            string contentType = @"application/xml";


            // Unlike the two other requests, this URL has no class query.
            string url = "http://" + APIAddress + ":" + port + "/api01rv2/visitptlstv2";




            // Request number, date and department code go into the body unescaped.
            string xmlData = @"
<data>
        <visitptlstreq type=""record"">
                <Request_Number type=""string"">" + ReqCd + @"</Request_Number>
                <Visit_Date type=""string"">" + VisitDate + @"</Visit_Date>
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

            // Logs the request body to the console before sending.
            Console.WriteLine(xmlData);

            // Stays null on failure, so no file is written and the caller sees PatientList.xml
            // missing.
            HttpWebResponse webRes = null;

            try
            {
                // データをPOST送信するためのStreamを取得
                System.IO.Stream reqStream = webRequest.GetRequestStream();
                // ポストデータを書き込む
                reqStream.Write(byteArray, 0, byteArray.Length);
                reqStream.Close();

                // The same one-second pause as in GetData, on the calling thread.
                System.Threading.Thread.Sleep(1000);
                // サーバからの応答を受信するためのHttpWebResponseオブジェクトを取得
                webRes = (System.Net.HttpWebResponse)webRequest.GetResponse();
                // Logs the address and status line of a successful response.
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
                    // Here a network failure goes only to the console; the status label shows just
                    // the missing file.
                    Console.WriteLine(we.Message);
                }
            }

            // 内容をファイルに保存
            if (webRes != null)
            {
                System.IO.Stream resStream = webRes.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream);
                var responseText = sr.ReadToEnd();
                // The same file name as GetPtList; each button reads the file right after its own
                // request writes it.
                string writeFile = "PatientList.xml";

                System.IO.File.WriteAllText(writeFile, responseText);


                sr.Close();
                resStream.Close();
                webRes.Close();
            }
        }

        /// <summary>
        /// Asks for patients created or updated between two dates, optionally including test
        /// patients, and saves the reply as PatientList.xml.
        /// </summary>
        public static void GetPtList(OrcaToCSV.ConnfigInfo con, string StartDate, string EndDate, string TestPtFlg)
        {

            string APIAddress = con.OrcaSVIPAddress;
            string port = con.OrcaSVPort;
            string user = con.OrcaUser;
            string password = con.OrcaPassword;

            string contentType = @"application/xml";


            // The query class=01 selects the list request; the date range and test flag go in the
            // body.
            string url = "http://" + APIAddress + ":" + port + "/api01rv2/patientlst1v2?class=01";



            // The dates come in as yyyy-MM-dd from the pickers and the flag as "1" or "0",
            // inserted unescaped.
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

                // The same one-second pause as the other requests before the response is read.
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
                // Overwrites any earlier PatientList.xml, including a visit-list reply not read
                // yet.
                string writeFile = "PatientList.xml";

                System.IO.File.WriteAllText(writeFile, responseText);


                sr.Close();
                resStream.Close();
                webRes.Close();
            }
        }

        /// <summary>
        /// Fills PtListInfo of the passed object from the list reply in order, then deletes the
        /// file; the caller stops at the first row with an empty ID.
        /// </summary>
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
                            node = reader.Name;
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
                                    // Fields are stored into PtListInfo[row]; the array must
                                    // already have an element for each patient in the reply.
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
                            // As in PatientXMLRead, a closing Patient_Information_child moves to
                            // the next list row.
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

                // Deleted even when parsing fails, so a later Answered check cannot pick up this
                // reply again.
                File.Delete(filename);
            }
        }
    }
}
