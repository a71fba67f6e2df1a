// ORCAサーバーの代わり（スタンドイン）: データファイルの患者・受付・病名・診療行為を
// api01rv2 の要求項目で絞り込み、OrcaToCSV のリーダーが読む要素名で答える
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OrcaStub
{
    /// <summary>
    /// Serves canned XML over HTTP on localhost from one data file that the constructor loads.
    /// Start runs Listen on a background thread. Listen passes each request to Answer until Stop
    /// closes the listener. Answer replies 401 unless the Basic credentials match, parses the body
    /// as XML, and lets Dispatch pick a handler by path (404 for any other path). Handlers filter
    /// the data's Patient and Accept elements by request values. S, Arr and Fields drop empty
    /// values and empty arrays, so missing data gives no element. Result adds date, time and
    /// Api_Result "00", or "21" with no body when nothing matched.
    /// </summary>
    public class OrcaServer
    {
        HttpListener listener = new HttpListener();
        Thread thread;
        string user;
        string password;
        XElement data;

        public OrcaServer(int port, string user, string password, string dataFile)
        {
            this.user = user;
            this.password = password;
            data = XElement.Load(dataFile);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // Stop()
                }
                Answer(ctx);
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            HttpListenerResponse res = ctx.Response;
            HttpListenerBasicIdentity id = ctx.User == null ? null : ctx.User.Identity as HttpListenerBasicIdentity;
            XElement answer = null;
            if (id == null || id.Name != user || id.Password != password)
            {
                res.StatusCode = 401;
                res.AddHeader("WWW-Authenticate", "Basic realm=\"ORCA\"");
            }
            else
            {
                XElement req;
                using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    req = XElement.Parse(sr.ReadToEnd());
                }
                answer = Dispatch(ctx.Request.Url.AbsolutePath, ctx.Request.QueryString["class"] ?? "", req);
                if (answer == null)
                    res.StatusCode = 404;
            }
            if (answer != null)
            {
                byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + new XElement("xmlio2", answer));
                res.ContentType = "application/xml; charset=UTF-8";
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
            }
            res.Close();
        }

        XElement Dispatch(string path, string cls, XElement req)
        {
            switch (path)
            {
                case "/api01rv2/acceptlstv2": return Acceptlst(cls, req);
                case "/api01rv2/patientlst2v2": return Patientlst2(req);
                case "/api01rv2/visitptlstv2": return Visitptlst(req);
                case "/api01rv2/patientlst1v2": return Patientlst1(req);
                case "/api01rv2/diseasegetv2": return Disease(req);
                case "/api01rv2/medicalgetv2": return Medical(req);
            }
            return null;
        }

        // 受付一覧: 01 会計前、02 会計済、03 すべて
        XElement Acceptlst(string cls, XElement req)
        {
            string date = Value(req, "Acceptance_Date"), dept = Value(req, "Department_Code"), doc = Value(req, "Physician_Code");
            List<XElement> list = Accepts(date, dept)
                .Where(a => doc == "" || Attr(a, "Physician_Code") == doc)
                .Where(a => cls == "03" || (cls == "02") == (Attr(a, "Account_Time") != ""))
                .Select(a => Rec("Acceptlst_Information_child",
                    Fields(a, "Acceptance_Time", "Acceptance_Id", "Department_Code", "Department_WholeName",
                        "Physician_Code", "Physician_WholeName", "Medical_Information", "Account_Time"),
                    Rec("Patient_Information", PatientFields(Patient(Attr(a, "Patient_ID")))),
                    Fields(a, "Voucher_Number", "Sequential_Number", "Insurance_Combination_Number"),
                    HealthInsurance(Patient(Attr(a, "Patient_ID")), true)))
                .ToList();
            return Result("acceptlstres", list.Count > 0, "対象の受付はありません",
                S("Acceptance_Date", date), S("Department_Code", dept), S("Physician_Code", doc),
                Arr("Acceptlst_Information", list));
        }

        // 患者情報（複数）: 要求の順に、知っている患者だけ
        XElement Patientlst2(XElement req)
        {
            List<XElement> list = req.Descendants("Patient_ID")
                .Select(p => data.Elements("Patient").FirstOrDefault(x => Attr(x, "Patient_ID") == p.Value))
                .Where(p => p != null)
                .Select(p => Rec("Patient_Information_child", PatientFields(p),
                    Rec("Home_Address_Information", Fields(p, "Address_ZipCode", "WholeAddress1", "WholeAddress2", "PhoneNumber1", "PhoneNumber")),
                    HealthInsurance(p, false)))
                .ToList();
            return Result("patientlst2res", list.Count > 0, "対象の患者はいません", Arr("Patient_Information", list));
        }

        // 来院患者一覧: その日に受付した患者（診療科が空ならすべて）
        XElement Visitptlst(XElement req)
        {
            string date = Value(req, "Visit_Date");
            List<XElement> list = Accepts(date, Value(req, "Department_Code"))
                .Select(a => Rec("Visit_List_Information_child",
                    Rec("Patient_Information", PatientFields(Patient(Attr(a, "Patient_ID")))),
                    Fields(a, "Department_Code", "Department_WholeName", "Physician_Code", "Physician_WholeName",
                        "Voucher_Number", "Sequential_Number", "Insurance_Combination_Number"),
                    HealthInsurance(Patient(Attr(a, "Patient_ID")), true)))
                .ToList();
            return Result("visitptlstres", list.Count > 0, "対象の来院患者はいません",
                S("Visit_Date", date), Arr("Visit_List_Information", list));
        }

        // 新規・更新患者一覧: 期間内に登録か更新した患者、テスト患者は Contain_TestPatient_Flag=1 のときだけ
        XElement Patientlst1(XElement req)
        {
            string start = Value(req, "Base_StartDate"), end = Value(req, "Base_EndDate");
            bool test = Value(req, "Contain_TestPatient_Flag") == "1";
            Func<string, bool> inRange = d => d != "" && string.CompareOrdinal(d, start) >= 0 && string.CompareOrdinal(d, end) <= 0;
            List<XElement> list = data.Elements("Patient")
                .Where(p => inRange(Attr(p, "CreateDate")) || inRange(Attr(p, "UpdateDate")))
                .Where(p => test || Attr(p, "TestPatient_Flag") != "1")
                .Select(p => Rec("Patient_Information_child", PatientFields(p), Fields(p, "CreateDate", "UpdateDate", "TestPatient_Flag")))
                .ToList();
            return Result("patientlst1res", list.Count > 0, "対象の患者はいません", Arr("Patient_Information", list));
        }

        // 病名: Base_Date（yyyy-MM）の月に開いている病名
        XElement Disease(XElement req)
        {
            XElement p = Patient(Value(req, "Patient_ID"));
            string month = Value(req, "Base_Date");
            List<XElement> list = p.Elements("Disease")
                .Where(d => string.CompareOrdinal(Month(Attr(d, "Disease_StartDate")), month) <= 0)
                .Where(d => Attr(d, "Disease_EndDate") == "" || string.CompareOrdinal(Month(Attr(d, "Disease_EndDate")), month) >= 0)
                .Select(d => Rec("Disease_Information_child",
                    Fields(d, "Department_Code", "Disease_InOut", "Insurance_Combination_Number", "Disease_Name"),
                    Arr("Disease_Single", d.Elements("Single").Select(s =>
                        Rec("Disease_Single_child", Fields(s, "Disease_Single_Code", "Disease_Single_Name", "Disease_Single_Condition")))),
                    Fields(d, "Disease_Category", "Disease_StartDate", "Disease_EndDate", "Disease_OutCome", "Disease_Class",
                        "Disease_Receipt_Print", "Disease_Receipt_Print_Period", "Insurance_Disease")))
                .ToList();
            return Result("disease_infores", list.Count > 0, "対象の病名はありません",
                Rec("Patient_Information", PatientFields(p)), S("BaseDate", month), Arr("Disease_Information", list));
        }

        // 診療行為: 患者・診療日・診療科（・連番）の記録を、要求の保険組合せで
        XElement Medical(XElement req)
        {
            XElement p = Patient(Value(req, "Patient_ID"));
            string date = Value(req, "Perform_Date"), dept = Value(req, "Department_Code"), seq = Value(req, "Sequential_Number");
            XElement m = p.Elements("Medical").FirstOrDefault(x => Attr(x, "Perform_Date") == date
                && (dept == "" || Attr(x, "Department_Code") == dept) && (seq == "" || Attr(x, "Sequential_Number") == seq));
            if (m == null)
                return Result("medicalgetres", false, "対象の診療行為はありません");
            return Result("medicalgetres", true, "",
                Rec("Patient_Information", PatientFields(p)),
                Fields(m, "Perform_Date", "Department_Code", "Department_Name", "Sequential_Number"),
                Arr("Medical_List_Information", new[] { Rec("Medical_List_Information_child",
                    S("Insurance_Combination_Number", Value(req, "Insurance_Combination_Number")),
                    HealthInsurance(p, true),
                    Arr("Medical_Information", m.Elements("Class").Select(c => Rec("Medical_Information_child",
                        Fields(c, "Medical_Class", "Medical_Class_Name", "Medical_Class_Number", "Medical_Class_Point", "Medical_Class_Money", "Medical_Class_Code"),
                        Arr("Medication_info", c.Elements("Medication").Select(d => Rec("Medication_info_child",
                            Fields(d, "Medication_Code", "Medication_Name", "Medication_Number", "Unit_Code", "Unit_Code_Name"))))))))
                }));
        }

        IEnumerable<XElement> Accepts(string date, string dept)
        {
            return data.Elements("Accept").Where(a => Attr(a, "Acceptance_Date") == date && (dept == "" || Attr(a, "Department_Code") == dept));
        }

        // 知らない患者は番号だけの空の患者
        XElement Patient(string id)
        {
            return data.Elements("Patient").FirstOrDefault(p => Attr(p, "Patient_ID") == id)
                ?? new XElement("Patient", new XAttribute("Patient_ID", id));
        }

        static IEnumerable<XElement> PatientFields(XElement p)
        {
            return Fields(p, "Patient_ID", "WholeName", "WholeName_inKana", "BirthDate", "Sex");
        }

        // 主保険（と公費）。有効期限は主保険のものを公費より前に置く
        static XElement HealthInsurance(XElement p, bool withPublic)
        {
            XElement h = p.Element("HealthInsurance");
            if (h == null)
                return null;
            return Rec("HealthInsurance_Information",
                Fields(h, "InsuranceProvider_Class", "InsuranceProvider_Number", "InsuranceProvider_WholeName",
                    "HealthInsuredPerson_Symbol", "HealthInsuredPerson_Number", "HealthInsuredPerson_Assistance",
                    "HealthInsuredPerson_Continuation", "RelationToInsuredPerson", "HealthInsuredPerson_WholeName",
                    "Certificate_StartDate", "Certificate_ExpiredDate"),
                withPublic ? Arr("PublicInsurance_Information", h.Elements("PublicInsurance").Select(pb =>
                    Rec("PublicInsurance_Information_child", Fields(pb, "PublicInsurance_Class", "PublicInsurance_Name",
                        "PublicInsurer_Number", "PublicInsuredPerson_Number", "Rate_Admission", "Money_Admission",
                        "Rate_Outpatient", "Money_Outpatient", "Certificate_IssuedDate", "Certificate_ExpiredDate")))) : null);
        }

        static XElement Result(string name, bool found, string notFound, params object[] body)
        {
            DateTime now = DateTime.Now;
            return Rec(name, S("Information_Date", now.ToString("yyyy-MM-dd")), S("Information_Time", now.ToString("HH:mm:ss")),
                S("Api_Result", found ? "00" : "21"), S("Api_Result_Message", found ? "処理終了" : notFound), found ? body : null);
        }

        // データの属性のうち値のあるものを、同じ名前の要素にする
        static IEnumerable<XElement> Fields(XElement src, params string[] names)
        {
            return names.Select(n => S(n, Attr(src, n))).Where(e => e != null).ToList();
        }

        static XElement S(string name, string value)
        {
            return value == "" ? null : new XElement(name, new XAttribute("type", "string"), value);
        }

        static XElement Rec(string name, params object[] content)
        {
            return new XElement(name, new XAttribute("type", "record"), content);
        }

        static XElement Arr(string name, IEnumerable<XElement> children)
        {
            List<XElement> list = children.ToList();
            return list.Count == 0 ? null : new XElement(name, new XAttribute("type", "array"), list);
        }

        static string Attr(XElement e, string name)
        {
            return (string)e.Attribute(name) ?? "";
        }

        static string Value(XElement req, string name)
        {
            XElement e = req.Descendants(name).FirstOrDefault();
            return e == null ? "" : e.Value.Trim();
        }

        static string Month(string date)
        {
            return date.Length >= 7 ? date.Substring(0, 7) : date;
        }
    }
}
