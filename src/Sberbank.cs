/*
 * Gets an OAuth token with a client certificate and uses it to create QR payment orders and query
 * their status over HTTPS JSON calls. Each order call first calls oauth for a fresh token, then
 * posts a JSON body whose rq_uid matches the RqUID header. Endpoints and the certificate password
 * come from app settings, and oauth changes process-wide ServicePointManager settings that later
 * requests also use. Replies and failures are shown in message boxes.
 */
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System;
using System.Windows.Forms;
using System.Configuration;

namespace ComWriter
{
    /// <summary>
    /// Holds no instance state; all members are static.
    /// </summary>
    public class Sberbank
    {
        /// <summary>
        /// Builds a 32-character request id from decimal digits.
        /// </summary>
        private static string GetRqUID()
        {
            string auid = "";
            Random rnd = new Random();
            for (int i = 0; i < 32; i++)
            {
                string curchar = rnd.Next(0, 10).ToString();
                auid += curchar;
            }
            return auid;
        }

        private static string getBase64(string s)
        {
            byte[] byteArray = Encoding.ASCII.GetBytes(s);
            return Convert.ToBase64String(byteArray);
        }

        public static string oauth(string clientId, string clientSecret)
        {
            string path = @"D:\Sber\sbercert.pfx";
            // The certificate is read from a fixed file path each call, so a missing file or wrong
            // password throws before any request is made.
            X509Certificate2 certificate = new X509Certificate2(path, ConfigurationManager.AppSettings["sberCertPassword"]);

            System.Net.ServicePointManager.Expect100Continue = true;
            // The handler accepts a server certificate only when there are no policy errors, and
            // each oauth call adds one more handler to the shared callback.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certific, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The token request sends this fixed id, while the order calls generate one with
            // GetRqUID.
            string rqUID = "25Ec70328e2CE4DF39e828E1dF48EFa0";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["sberOauthUrl"] + "/prod/tokens/v2/oauth");
            request.ClientCertificates.Add(certificate);

            // Basic credentials are the ASCII bytes of "id:secret" in Base64; for id "a" and
            // secret "b" the header is "Basic YTpi". Non-ASCII characters become '?' before
            // encoding.
            string token = "Basic " + getBase64(clientId + ":" + clientSecret);
            request.Headers.Add("Authorization", token);
            request.Headers.Add("RqUID", rqUID);
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "application/json";
            request.Method = "POST";

            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                // The scope is percent-encoded because the body is form-urlencoded.
                streamWriter.Write("grant_type=client_credentials&scope=" + Uri.EscapeDataString("https://api.sberbank.ru/qr/order.create"));
            }

            // GetResponse throws WebException on an error status, so the code below only sees
            // successful HTTP replies.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
            {
                var resultString = streamReader.ReadToEnd();

                // The raw reply is shown before parsing, so a successful token is also displayed.
                MessageBox.Show(resultString);
                dynamic js = JsonConvert.DeserializeObject(resultString);

                // On success the result is the reply's access token. An empty string means failure.
                if (js.access_token != null)
                {
                    return js.access_token;
                }

                MessageBox.Show(resultString);
            }

            return "";
        }

        /// <summary>
        /// Creates a QR order. Value is the amount in minor currency units (kopecks).
        /// </summary>
        public static string OrderCreateQr(string clientId, string clientSecret, string value)
        {
            var RqUID = GetRqUID();
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["sberUrl"] + "/qr/order.create");
            // If oauth fails it returns an empty string, and the header becomes just "Bearer ".
            var token = oauth(clientId, clientSecret);
            httpRequest.Headers.Add("Authorization", "Bearer " + token);
            httpRequest.Headers.Add("RqUID", RqUID);
            httpRequest.ContentType = "application/json";
            httpRequest.Accept = "application/json";
            httpRequest.Method = "POST";

            // Formats UTC time to whole seconds; T and Z are copied literally. The same value
            // fills rq_tm and order_create_date.
            var rqTM = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

            using (var streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
            {
                // order_number comes from local-time ticks, so calls at different moments get
                // different numbers; value is passed through unchanged as the order sum.
                string json = JsonConvert.SerializeObject(new CreateOrderQrRq { rq_uid = RqUID, rq_tm = rqTM, member_id = "000001", order_number = DateTime.Now.Ticks.ToString(), order_create_date = rqTM, id_qr = "20306", order_sum = value, currency = "643", description = "Sample_Shop" });

                streamWriter.Write(json);
            }

            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();

            using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                var resultString = streamReader.ReadToEnd();

                dynamic js = JsonConvert.DeserializeObject(resultString);
                // If Success is missing it reads as null, which does not equal true, so the reply
                // is shown and an empty string returned.
                if (js.Success == true)
                {
                    // The result is the form URL, a space, then the order id; a caller must split
                    // on the space to get both.
                    return js.Data.order_form_url + " " + js.Data.order_id;
                }

                MessageBox.Show(resultString);
            }

            return "";
        }

        public static string OrderStatusRequestQr(string clientId, string clientSecret, string orderid)
        {
            var RqUID = GetRqUID();
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["sberUrl"] + "/qr/order.status");
            var token = oauth(clientId, clientSecret);
            httpRequest.Headers.Add("Authorization", "Bearer " + token);
            httpRequest.Headers.Add("RqUID", RqUID);
            httpRequest.ContentType = "application/json";
            httpRequest.Accept = "application/json";
            httpRequest.Method = "POST";

            var rqTM = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

            using (var streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
            {
                // Only order_id carries a value; tid and partner_order_number are sent empty.
                string json = JsonConvert.SerializeObject(new OrderStatusRequestQr { rq_uid = RqUID, rq_tm = rqTM, order_id = orderid, tid = "", partner_order_number = "" });

                streamWriter.Write(json);
            }

            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();

            using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                var resultString = streamReader.ReadToEnd();
                dynamic js = JsonConvert.DeserializeObject(resultString);
                // Both branches show the raw reply.
                if (js.Success == true)
                {
                    MessageBox.Show(resultString);
                }
                else
                {
                    MessageBox.Show(resultString);
                }
            }
            // The method returns an empty string in every case, so the status reaches the user
            // only through the message box.
            return "";
        }
    }
}
