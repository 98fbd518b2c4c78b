using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComWriter.Tests
{
    /// <summary>
    /// Starts what the program needs on this machine: the banks' stand-in, the test certificates
    /// and the customer display's pty pair, whose display end it reads.
    /// </summary>
    public class Stands : IDisposable
    {
        /// <summary>
        /// Filled by the reader thread and cleared by each test's constructor; the reader, the
        /// constructor and the frame wait lock it.
        /// </summary>
        public static readonly List<byte> Received = new List<byte>();
        readonly Process socat;

        public Stands()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            // The stub reads the password from the same configuration the form uses, so the
            // Tinkoff tokens both sides compute agree.
            BankStub.BankStub.Start("http://127.0.0.1:8090/", ConfigurationManager.AppSettings["tinkoffPassword"]);
            Process.Start("bash", root + "/stubs/certs.sh '" + Path.GetDirectoryName(Application.ExecutablePath) + "' .").WaitForExit();
            File.Delete("display");
            // raw mode passes bytes unchanged and echo=0 keeps written bytes from coming back, so
            // the display end sees exactly what the form writes to COM5.
            socat = Process.Start("socat", "pty,link=COM5,raw,echo=0 pty,link=display,raw,echo=0");
            while (!File.Exists("display"))
            {
                Thread.Sleep(50);
            }
            // A one-byte buffer and FileShare.ReadWrite let a test open the same display end for
            // writing while this stream reads it.
            FileStream display = new FileStream("display", FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            new Thread(() =>
            {
                byte[] buffer = new byte[4096];
                for (int count; (count = display.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    lock (Received)
                    {
                        Received.AddRange(buffer.Take(count));
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            socat.Kill();
        }
    }

    public class ComWriterTests : IClassFixture<Stands>, IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh form and an empty
        /// table.
        /// </summary>
        readonly mainForm form = new mainForm();

        public ComWriterTests()
        {
            // Showing the form runs Load, which opens the configured port; Dispose closes the
            // form, and FormClosed then closes the port for the next test.
            form.Show();
            lock (Stands.Received)
            {
                Stands.Received.Clear();
            }
        }

        public void Dispose()
        {
            form.Close();
        }

        static void WaitFor(Func<bool> done)
        {
            DateTime until = DateTime.Now.AddSeconds(15);
            // DoEvents keeps this thread's message loop running so the form's windows and timers
            // act while the test waits; after 15 seconds the assert fails the test.
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        /// <summary>
        /// Runs action, closing each message box it shows and answering a Save dialog with
        /// saveAs; returns the messages shown.
        /// </summary>
        static List<string> Answering(Action action, string saveAs = null)
        {
            List<string> shown = new List<string>();
            // The timer still fires while action blocks inside a modal MessageBox.Show or save
            // dialog, because those run their own message loop on this thread.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // ToList takes a snapshot since closing boxes changes OpenForms; any open form
                // other than the two program windows is treated as a dialog.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is mainForm || f is TransactionForm)).ToList())
                {
                    // A save dialog is recognised by its editable file-name combo box; its text is
                    // set to saveAs and its accept button pressed.
                    ComboBox fileName = All(box).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (fileName != null)
                    {
                        fileName.Text = saveAs;
                        box.AcceptButton.PerformClick();
                        continue;
                    }
                    // The message text is read by reflection from the private field msgbox_text of
                    // the box's form.
                    shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
            return shown;
        }

        List<string> Click(string button, string bank = null, string amount = null)
        {
            // Bank and amount are set only when a bank is given, so Click("buttonStatus") keeps
            // the form's current inputs.
            if (bank != null)
            {
                ((ComboBox)form.Controls["comboBoxBank"]).SelectedItem = bank;
                form.Controls["textBoxAmount"].Text = amount;
            }
            return Answering(((Button)form.Controls[button]).PerformClick);
        }

        static void Pay(string id)
        {
            // Posts an empty body to the stub's pay route, which switches the id to its paid
            // status.
            new WebClient().UploadString("http://127.0.0.1:8090/pay/" + id, "");
        }

        DataRow LastRow()
        {
            return form.dtTransaction.Rows[form.dtTransaction.Rows.Count - 1];
        }

        [Theory]
        [InlineData("Тинькофф")]
        [InlineData("Райффайзен")]
        [InlineData("ГазПромБанк")]
        [InlineData("Сбербанк")]
        [InlineData("Русский Стандарт")]
        public void QrLandsInTheTableAndOnTheDisplay(string bank)
        {
            // Under a culture whose decimal separator is a dot the amount must still be 15050 kopecks.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Assert.DoesNotContain(Click("buttonQR", bank, "150.50"), message => message.StartsWith("Basic "));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            DataRow row = LastRow();
            // Row cells are strings: the number "1", the amount exactly as typed, status NEW and
            // the bank name.
            Assert.Equal(new object[] { "1", "150.50", "NEW", bank }, new[] { row[0], row[3], row[4], row[5] });
            Pay(row[2].ToString());
            Crc16Ccitt crc = new Crc16Ccitt();
            WaitFor(() =>
            {
                lock (Stands.Received)
                {
                    byte[] bytes = Stands.Received.ToArray();
                    // The wait ends once the received bytes end in a CRC of everything before
                    // them, that is, when a full frame has arrived.
                    return bytes.Length > 2 && crc.ComputeChecksumBytes(bytes.Take(bytes.Length - 2).ToArray()).SequenceEqual(bytes.Skip(bytes.Length - 2));
                }
            });
            string payload = Encoding.UTF8.GetString(Stands.Received.Take(Stands.Received.Count - 2).ToArray());
            Assert.Contains(row[2].ToString(), payload);
            // "150.50" × 100 reaches the stub as Amount "15050", which the stub puts after sum= in
            // the payload.
            Assert.Contains("sum=15050&", payload);
        }

        [Fact]
        public void TransactionsWindowRefreshesEachBanksStatus()
        {
            foreach (string bank in new[] { "Тинькофф", "Райффайзен", "ГазПромБанк" })
            {
                Click("buttonQR", bank, "10");
                Pay(LastRow()[2].ToString());
            }
            Click("buttonQR", "Райффайзен", "10");

            Click("buttonTransactions");
            TransactionForm transactions = Application.OpenForms.OfType<TransactionForm>().Single();
            WaitFor(() => LastRow()[4].ToString() != "NEW");
            transactions.Close();

            // CONFIRMED, SUCCESS and ACCEPTED are the stub's paid statuses for Init, register and
            // qrc-data, and IN_PROGRESS is register's unpaid one.
            Assert.Equal(new[] { "CONFIRMED", "SUCCESS", "ACCEPTED", "IN_PROGRESS" }, form.dtTransaction.Rows.Cast<DataRow>().Select(r => r[4]));
        }

        [Fact]
        public void ExportWritesTheRowsToXlsx()
        {
            Click("buttonQR", "Тинькофф", "150.50");
            Click("buttonQR", "Тинькофф", "20");
            Click("buttonTransactions");
            TransactionForm transactions = Application.OpenForms.OfType<TransactionForm>().Single();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");

            // The first context-menu item runs the export; Answering types path into the save
            // dialog it opens.
            Answering(transactions.dataGridView1.ContextMenuStrip.Items[0].PerformClick, path);
            transactions.Close();

            IXLWorksheet sheet = new XLWorkbook(path).Worksheet(1);
            // The sheet's column order differs from the table's: number, amount, time, id, bank,
            // status.
            Assert.Equal(new[] { "Номер", "Сумма", "Время", "Transaction_ID", "Банк", "Статус" }, Enumerable.Range(1, 6).Select(c => sheet.Cell(1, c).GetString()));
            for (int i = 0; i < 2; i++)
            {
                DataRow row = form.dtTransaction.Rows[i];
                Assert.Equal(new[] { (i + 1).ToString(), row[2], "Тинькофф", "NEW" }, new object[] { 1, 4, 5, 6 }.Select(c => sheet.Cell(i + 2, (int)c).GetString()));
                Assert.Equal(Convert.ToDateTime(row[1]), sheet.Cell(i + 2, 3).GetDateTime());
            }
            // Amounts come back as numbers, so "150.50" reads as 150.5.
            Assert.Equal(new[] { 150.5, 20 }, new[] { sheet.Cell(2, 2).GetDouble(), sheet.Cell(3, 2).GetDouble() });
            Assert.True(sheet.Cell(4, 1).IsEmpty());
        }

        [Theory]
        [InlineData("Тинькофф", "CONFIRMED")]
        [InlineData("Райффайзен", "SUCCESS")]
        [InlineData("ГазПромБанк", "ACCEPTED")]
        [InlineData("Русский Стандарт", "ACCEPTED")]
        public void StatusWritesThePaidStatusIntoTheLastRow(string bank, string paid)
        {
            Click("buttonQR", bank, "5");
            Click("buttonQR", bank, "7");
            Pay(LastRow()[2].ToString());

            Click("buttonStatus");

            Assert.Equal(new[] { "NEW", paid }, form.dtTransaction.Rows.Cast<DataRow>().Select(r => r[4]));
        }

        [Fact]
        public void SberStatusReplyReachesTheUser()
        {
            Click("buttonQR", "Сбербанк", "5");
            Click("buttonQR", "Сбербанк", "7");
            Assert.Equal(2, form.dtTransaction.Rows.Count);
            string orderId = LastRow()[2].ToString();
            Pay(orderId);

            // The Sberbank status reply is expected as the last message box shown.
            string reply = Click("buttonStatus").Last();

            Assert.Contains("\"order_id\":\"" + orderId + "\",\"order_state\":\"PAID\"", reply);
        }

        [Theory]
        [InlineData("Тинькофф", "", "Введите сумму.")]
        [InlineData("Тинькофф", "0", "Банк не выдал QR-код.")]
        [InlineData("Райффайзен", "0", "Банк не выдал QR-код.")]
        [InlineData("ГазПромБанк", "0", "Банк не выдал QR-код.")]
        [InlineData("Сбербанк", "0", "Банк не выдал QR-код.")]
        [InlineData("Русский Стандарт", "0", "Банк не выдал QR-код.")]
        public void EmptyAmountOrRefusedAnswerAddsNoRowAndSendsNothing(string bank, string amount, string message)
        {
            // An empty amount is stopped before any bank call. "0" reaches the stub, which refuses
            // amounts not above zero, so each bank method returns "".
            Assert.Equal(message, Click("buttonQR", bank, amount).Last());

            Thread.Sleep(300);
            Assert.Empty(form.dtTransaction.Rows);
            Assert.Empty(Stands.Received);
        }

        [Fact]
        public void StartComPortOnAMissingPortReturnsZero()
        {
            Assert.Equal(0, new ComPort().StartComPort(99, 115200, 8, Parity.None, StopBits.One));
        }

        [Fact]
        public void ReadReturnsHowManyBytesTheDisplaySent()
        {
            // The form's own port holds COM5, so the form is closed first, letting the new ComPort
            // open port 5.
            form.Close();
            ComPort port = new ComPort();
            Assert.Equal(1, port.StartComPort(5, 115200, 8, Parity.None, StopBits.One));
            using (FileStream display = new FileStream("display", FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                display.Write(new byte[] { 6, 65, 66 }, 0, 3);
            }
            Thread.Sleep(300);
            byte[] buffer = new byte[4];

            int count = port.Read(buffer);
            int none = port.Read(buffer);
            port.StopComPort();

            // The first Read returns the 3 bytes that arrived and leaves the fourth buffer byte 0;
            // the second finds nothing and returns 0.
            Assert.Equal(new[] { 3, 0 }, new[] { count, none });
            Assert.Equal(new byte[] { 6, 65, 66, 0 }, buffer);
        }

        [Fact]
        public void ChecksumOfTheCheckString()
        {
            // 0x29B1 is the known check value of CRC-16 with polynomial 0x1021 and start value
            // 0xFFFF over the ASCII digits 1 to 9.
            Assert.Equal(0x29B1, new Crc16Ccitt().ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
