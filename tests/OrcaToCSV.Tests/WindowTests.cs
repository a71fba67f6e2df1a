/*
 * Drives the OrcaToCSV form against a local OrcaServer stub loaded from OrcaTestData.xml, then
 * checks the CSV files its buttons write. StubFixture starts one stub on a free loopback port for
 * the whole test class and stops it on dispose. Each WindowTests instance gets its own temp output
 * folder. Open fills the connection fields, folder and date on a shown form; Click presses a named
 * button; Rows reads a CSV back without its header. The Uketuke test depends on call order: a
 * repeat click on the same date gives no rows until the date changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using OrcaStub;
using Xunit;

namespace OrcaToCSV.Tests
{
    // テスト用データで答えるスタンドインのORCAを空いたポートで動かす
    public class StubFixture : IDisposable
    {
        public int Port;
        OrcaServer server;

        public StubFixture()
        {
            // Binding to port 0 lets the OS choose an unused port. The listener stops at once so
            // the stub can bind that same number.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // These credentials must match the user and password that Open types into the form.
            server = new OrcaServer(Port, "ormaster", "secret", "OrcaTestData.xml");
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }
    }

    // Program.Mainと同じ画面を作り、ボタンを押してCSVを読む
    public class WindowTests : IClassFixture<StubFixture>
    {
        StubFixture stub;
        /// <summary>
        /// xUnit builds a new instance for each test, and the "N" Guid format adds 32 hex digits
        /// without hyphens, so each test writes into a separate folder.
        /// </summary>
        string folder = Path.Combine(Path.GetTempPath(), "OrcaToCSV.Tests." + Guid.NewGuid().ToString("N"));

        public WindowTests(StubFixture stub)
        {
            this.stub = stub;
            Directory.CreateDirectory(folder);
        }

        OrcaToCSV Open(DateTime date)
        {
            OrcaToCSV form = new OrcaToCSV();
            // The form is shown first because Button.PerformClick does nothing while the button
            // cannot be selected.
            form.Show();
            Get<TextBox>(form, "txtServer").Text = "localhost";
            Get<TextBox>(form, "txtPort").Text = stub.Port.ToString();
            Get<TextBox>(form, "txtUser").Text = "ormaster";
            Get<TextBox>(form, "txtPassword").Text = "secret";
            Get<TextBox>(form, "txtOutputFolder").Text = folder;
            Get<DateTimePicker>(form, "dtpDate").Value = date;
            return form;
        }

        static T Get<T>(Form form, string name) where T : Control
        {
            // With searchAllChildren set to true, Find also looks inside nested containers.
            // Indexing [0] throws if no control has that name, and the cast throws if the control
            // is of another type.
            return (T)form.Controls.Find(name, true)[0];
        }

        static void Click(Form form, string name)
        {
            Get<Button>(form, name).PerformClick();
        }

        // 見出しを除いたデータ行
        string[] Rows(string csv)
        {
            // Skip(1) drops the header line, so a file holding only a header gives an empty array,
            // which the Assert.Empty checks rely on.
            return File.ReadAllLines(Path.Combine(folder, csv), Encoding.UTF8).Skip(1).ToArray();
        }

        [Fact]
        public void Uketuke_WritesAcceptsDiseasesAndMedicationsThenOnlyNewAccepts()
        {
            using (OrcaToCSV form = Open(new DateTime(2026, 12, 10)))
            {
                Click(form, "btnUketuke");

                string[] accepts = Rows("Uketuke.csv");
                Assert.Equal(2, accepts.Length);
                Assert.StartsWith("\"09:00:00\",", accepts[0]);
                Assert.Contains("\"00001\",\"山田 太郎\"", accepts[0]);
                Assert.Contains("\"9999-12-31\",\"054\",\"難病\"", accepts[0]);
                Assert.EndsWith("\"1130021\",\"東京都文京区\",\"\",\"03-0000-0001\",\"\"", accepts[0]);
                Assert.Contains("\"00002\",\"佐藤 花子\"", accepts[1]);

                string[] diseases = Rows("Disease.csv");
                Assert.Single(diseases);
                Assert.StartsWith("\"00001\",\"\",\"01\",\"\",\"右変形性膝関節症\",\"2056\",\"右\",\"\",\"7153013\",\"変形性膝関節症\",", diseases[0]);

                byte[] syoho = File.ReadAllBytes(Path.Combine(folder, "Syoho.csv"));
                // Syoho.csv must begin with the UTF-8 byte order mark EF BB BF.
                Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, syoho.Take(3).ToArray());
                // The quotes inside the drug name appear doubled, the CSV way of escaping a quote
                // inside a quoted field.
                Assert.Equal(new[] {
                    "\"00001\",\"2026-12-10\",\"01\",\"内科\",\"21\",\"内服薬剤\",\"14\",\"\",\"\",\"\",\"610422068\",\"アムロジピン錠\"\"５ｍｇ\"\"\",\"1\",\"\",\"錠\"",
                    "\"00001\",\"2026-12-10\",\"01\",\"内科\",\"21\",\"内服薬剤\",\"14\",\"\",\"\",\"\",\"620004859\",\"カルボシステイン錠\",\"3\",\"\",\"錠\"" },
                    Rows("Syoho.csv"));
                // The status label reports the 2 medication rows written to Syoho.csv.
                Assert.Contains("Syoho.csv 2件", Get<Label>(form, "lblStatus").Text);

                // 同じ日付でもう一度: サーバーに新しい受付・会計がなければデータ行はない
                Click(form, "btnUketuke");
                Assert.Empty(Rows("Uketuke.csv"));

                // 日付を変えると、その日の受付はまたすべて出る
                Get<DateTimePicker>(form, "dtpDate").Value = new DateTime(2026, 12, 11);
                // Moving to 2026-12-11 and back to 2026-12-10 is expected to bring back both
                // accepts, so a date change must reset what the form remembers from earlier runs.
                Get<DateTimePicker>(form, "dtpDate").Value = new DateTime(2026, 12, 10);
                Click(form, "btnUketuke");
                Assert.Equal(2, Rows("Uketuke.csv").Length);
                form.Close();
            }
        }

        [Fact]
        public void Uketuke_DateWithoutAcceptsShowsTheResultAndWritesNoRow()
        {
            using (OrcaToCSV form = Open(new DateTime(2026, 12, 11)))
            {
                Click(form, "btnUketuke");

                // With no accepts, Uketuke.csv is still written with its header alone, while
                // Disease.csv is never created.
                Assert.Contains("受付 21 対象の受付はありません", Get<Label>(form, "lblStatus").Text);
                Assert.Empty(Rows("Uketuke.csv"));
                Assert.False(File.Exists(Path.Combine(folder, "Disease.csv")));
                form.Close();
            }
        }

        [Fact]
        public void Jyusin_WritesTheDepartmentsVisitors()
        {
            using (OrcaToCSV form = Open(new DateTime(2026, 12, 10)))
            {
                // Department code 01 narrows the output to patient 00001.
                Get<TextBox>(form, "txtDeptCode").Text = "01";
                Click(form, "btnJyusin");

                string[] rows = Rows("Jyusin.csv");
                Assert.Single(rows);
                Assert.Contains("\"00001\",\"山田 太郎\"", rows[0]);
                form.Close();
            }
        }

        [Fact]
        public void PatientList_WritesPatientsCreatedOrUpdatedInTheRangeWithTestPatients()
        {
            using (OrcaToCSV form = Open(new DateTime(2026, 12, 1)))
            {
                Get<DateTimePicker>(form, "dtpEndDate").Value = new DateTime(2026, 12, 10);
                // Checking chkTestPatient lets patient 00003 appear, whose last field is "1" where
                // 00001's is "0".
                Get<CheckBox>(form, "chkTestPatient").Checked = true;
                Click(form, "btnPatientList");

                Assert.Equal(new[] {
                    "\"00001\",\"山田 太郎\",\"ヤマダ タロウ\",\"1960-04-01\",\"1\",\"2020-05-10\",\"2026-12-10\",\"0\"",
                    "\"00003\",\"テスト 患者\",\"\",\"\",\"\",\"2026-12-05\",\"2026-12-05\",\"1\"" },
                    Rows("PatientList.csv"));
                form.Close();
            }
        }
    }
}
