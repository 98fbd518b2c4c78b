/*
 * Takes an amount and a bank, asks that bank for a payment QR code, logs it as a NEW row of
 * dtTransaction and sends it to the display over the serial port. The QR click converts the amount
 * to kopecks and lets a per-bank method return the payload and id joined by spaces. It then writes
 * the payload's UTF-8 bytes followed by a CRC-16 checksum. The Status click asks the bank of the
 * last row about its id and stores the answer as that row's status. TinkoffQr, RaifQr, GpbQr and
 * their status calls share Request; the port opens on Load and closes on FormClosed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ComWriter
{
    public partial class mainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared with TransactionForm, which receives this same table when the Transactions button
        /// opens it. Columns are read by index: 2 is the bank's id, 4 the status and 5 the bank's
        /// display name. The amount column keeps the text as typed, not kopecks.
        /// </summary>
        public DataTable dtTransaction = new DataTable();
        private ComPort comPort = new ComPort();
        private Crc16Ccitt crc16 = new Crc16Ccitt();
        // Russian Standard asks for a code's status with the operation and source ids it gave.
        private string rusOperationId;
        /// <summary>
        /// Both are set only when a RusStandart code is issued and read only when the last row is a
        /// RusStandart row, which is then the code they came with; a newer code of that bank
        /// overwrites them.
        /// </summary>
        private string rusSourceId;

        public mainForm()
        {
            InitializeComponent();
            // Starts on the first bank; with no selection the Text is empty and the QR click's
            // switch would fall to the default RusStandart branch.
            comboBoxBank.SelectedIndex = 0;
            // TransactionForm's column order: number, date/time, transaction, amount, status, bank.
            foreach (string column in new[] { "Номер", "Дата/Время", "Транзакция", "Сумма", "Статус", "Банк" })
            {
                // Columns added by name alone hold strings, so the row number added as an int
                // comes back as "1", "2" and so on.
                dtTransaction.Columns.Add(column);
            }
        }

        private static string Setting(string key)
        {
            // A key missing from appSettings gives null, and Convert.ToInt32(null) yields 0, so a
            // missing comPort setting asks for port 0.
            return ConfigurationManager.AppSettings[key];
        }

        private void mainForm_Load(object sender, EventArgs e)
        {
            // StartComPort returns 0 when the port could not be opened (the tests see 1 on
            // success); the line is 115200 baud, 8 data bits, no parity, one stop bit, and the
            // window stays open either way.
            if (comPort.StartComPort(Convert.ToInt32(Setting("comPort")), 115200, 8, Parity.None, StopBits.One) == 0)
            {
                MessageBox.Show("Порт дисплея COM" + Setting("comPort") + " не открылся.");
            }
        }

        private void mainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            comPort.StopComPort();
        }

        private void buttonQR_Click(object sender, EventArgs e)
        {
            // Only an empty box is stopped here; text that is not a number reaches
            // Convert.ToDecimal inside the try and is reported with the exception's message.
            if (textBoxAmount.Text == "")
            {
                MessageBox.Show("Введите сумму.");
                return;
            }
            string amount = textBoxAmount.Text;
            string bank = comboBoxBank.Text;
            try
            {
                // Each answer is the code and its id joined by spaces, or "" when the bank refused.
                string reply;
                // A comma becomes a dot and parsing uses the invariant culture, so "150,50" and
                // "150.50" both give 150.50 × 100 = 15050.00, printed as "15050". The "0.##"
                // format keeps up to two fractional digits, so "1.005" gives "100.5". Text with
                // grouping such as "1,000.50" fails to parse.
                string kopecks = (Convert.ToDecimal(amount.Replace(",", "."), CultureInfo.InvariantCulture) * 100).ToString("0.##", CultureInfo.InvariantCulture);
                switch (bank)
                {
                    case "Тинькофф": reply = TinkoffQr(kopecks); break;
                    case "Райффайзен": reply = RaifQr(kopecks); break;
                    case "ГазПромБанк": reply = GpbQr(kopecks); break;
                    case "Сбербанк": reply = Sberbank.OrderCreateQr(Setting("sberClientId"), Setting("sberClientSecret"), kopecks); break;
                    default: reply = RusStandart.getQrCode(Setting("rusLogin"), kopecks, Setting("rusMerchantId"), Setting("rusAccount")); break;
                }
                // Each bank method returns "" on refusal, so no row is added and nothing is sent.
                if (reply == "")
                {
                    MessageBox.Show("Банк не выдал QR-код.");
                    return;
                }
                // Parts by position are 0, the payload for the display; 1, the bank's id stored in
                // the row; and for RusStandart also 2, the operation id, and 3, the source id. The
                // payload must hold no space or the parts shift.
                string[] qr = reply.Split(' ');
                if (bank == "Русский Стандарт")
                {
                    rusOperationId = qr[2];
                    rusSourceId = qr[3];
                }
                // The row is added before the port write, so a failing write still leaves a NEW
                // row; its number is the row count plus one and its time is DateTime.Now in the
                // current culture.
                dtTransaction.Rows.Add(dtTransaction.Rows.Count + 1, DateTime.Now.ToString(), qr[1], amount, "NEW", bank);
                byte[] bytes = Encoding.UTF8.GetBytes(qr[0]);
                // The frame is the payload's UTF-8 bytes followed by the checksum of exactly those
                // bytes, which is how the tests find the end of a frame.
                comPort.Write(bytes.Concat(crc16.ComputeChecksumBytes(bytes)).ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void buttonStatus_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the newest row is refreshed; with no rows the index is -1, the lookup
                // throws and the catch shows the message.
                DataRow row = dtTransaction.Rows[dtTransaction.Rows.Count - 1];
                string id = row[2].ToString();
                switch (row[5].ToString())
                {
                    case "Тинькофф": row[4] = GetState(id); break;
                    case "Райффайзен": row[4] = payment_info_raif(id); break;
                    case "ГазПромБанк": row[4] = qrc_status(id); break;
                    // The reply is not stored, so a Sberbank row keeps the status it was added
                    // with.
                    case "Сбербанк": Sberbank.OrderStatusRequestQr(Setting("sberClientId"), Setting("sberClientSecret"), id); break;
                    // Uses the ids saved when the RusStandart code was issued, with the row's id
                    // as the third argument.
                    default: row[4] = RusStandart.getQrdStatus(Setting("rusLogin"), rusOperationId, id, rusSourceId); break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void buttonTransactions_Click(object sender, EventArgs e)
        {
            new TransactionForm(dtTransaction, this).Show();
        }

        /// <summary>
        /// Sends body as JSON (none when null) and returns the bank's parsed answer.
        /// </summary>
        private static dynamic Request(string method, string url, object body, string authorization)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = method;
            httpWebRequest.ContentType = "application/json";
            if (authorization != null)
            {
                httpWebRequest.Headers.Add("Authorization", authorization);
            }
            if (body != null)
            {
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(body));
                }
            }
            // GetResponse throws WebException for an error status, so an HTTP failure reaches the
            // click handler's catch instead of returning a value. A property missing from the
            // parsed JObject reads as null through dynamic, which the callers turn into "" or a
            // refusal.
            using (StreamReader streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
            {
                return JsonConvert.DeserializeObject(streamReader.ReadToEnd());
            }
        }

        /// <summary>
        /// Tinkoff's token: SHA-256 of the request's values and the terminal password, in key order.
        /// </summary>
        private static string TinkoffToken(SortedDictionary<string, string> values)
        {
            // Adds the password into the caller's dictionary before hashing. The ordinal
            // SortedDictionary makes the concatenation follow key order, so for Init the hashed
            // text is the Amount, OrderId, Password and TerminalKey values in that order.
            values["Password"] = Setting("tinkoffPassword");
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(values.Values)));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        private static GetQRData TinkoffQRData(string paymentId)
        {
            string terminalKey = Setting("tinkoffTerminalKey");
            return new GetQRData
            {
                TerminalKey = terminalKey,
                PaymentId = paymentId,
                Token = TinkoffToken(new SortedDictionary<string, string>(StringComparer.Ordinal) { { "PaymentId", paymentId }, { "TerminalKey", terminalKey } })
            };
        }

        private string TinkoffQr(string kopecks)
        {
            string terminalKey = Setting("tinkoffTerminalKey");
            string orderId = DateTime.Now.Ticks.ToString();
            // The token covers exactly the fields sent next except Token itself, so a field added
            // to that body must be added here too.
            string token = TinkoffToken(new SortedDictionary<string, string>(StringComparer.Ordinal) { { "Amount", kopecks }, { "OrderId", orderId }, { "TerminalKey", terminalKey } });
            dynamic init = Request("POST", Setting("tinkoffUrl") + "/v2/Init", new { TerminalKey = terminalKey, Amount = kopecks, OrderId = orderId, Token = token }, null);
            // A missing or false Success counts as refusal.
            if (init.Success != true)
            {
                return "";
            }
            dynamic qr = Request("POST", Setting("tinkoffUrl") + "/v2/GetQr", TinkoffQRData((string)init.PaymentId), null);
            return qr.Success == true ? qr.Data + " " + init.PaymentId : "";
        }

        public string GetState(string paymentId)
        {
            dynamic state = Request("POST", Setting("tinkoffUrl") + "/v2/GetState", TinkoffQRData(paymentId), null);
            return (string)state.Status ?? "";
        }

        private string RaifQr(string kopecks)
        {
            dynamic reply = Request("POST", Setting("raifUrl") + "/api/sbp/v1/qr/register", new register_raif
            {
                account = Setting("raifAccount"),
                amount = kopecks,
                currency = "RUB",
                order = DateTime.Now.Ticks.ToString(),
                qrType = "QRDynamic",
                sbpMerchantId = Setting("sbpMerchantId")
            }, null);
            return reply.code == "SUCCESS" ? reply.payload + " " + reply.qrId : "";
        }

        public string payment_info_raif(string qrId)
        {
            dynamic reply = Request("GET", Setting("raifUrl") + "/api/sbp/v1/qr/" + qrId + "/payment-info", null, "Bearer " + Setting("raifSecretKey"));
            return (string)reply.paymentStatus ?? "";
        }

        private string GpbQr(string kopecks)
        {
            dynamic reply = Request("POST", Setting("gpbUrl") + "/qrc-data", new qrc_data
            {
                account = Setting("gpbAccount"),
                merchantId = Setting("gpbMerchantId"),
                templateVersion = "01",
                qrcType = "02",
                amount = kopecks,
                currency = "RUB",
                paymentPurpose = "Оплата покупки"
            }, null);
            // Success here is judged only by the presence of qrcId.
            return reply.qrcId != null ? reply.payload + " " + reply.qrcId : "";
        }

        public string qrc_status(string qrcId)
        {
            dynamic reply = Request("GET", Setting("gpbUrl") + "/qrc-status/" + qrcId, null, null);
            return (string)reply.status ?? "";
        }
    }
}
