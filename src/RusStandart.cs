/*
 * Requests a payment QR code from a remote HTTPS service and later queries that code's status,
 * authenticating each call with a client certificate read from a .pfx file beside the executable.
 * Both public methods repeat the same setup: load the certificate, set process-wide
 * ServicePointManager options, send a JSON POST to a path under the rusUrl app setting, and pass
 * the login in an x-User-login header. getQrCode returns the payload and identifiers joined by
 * spaces, and its last three tokens match the parameters getQrdStatus takes. Either method returns
 * an empty string when the response's code field is not 0.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.Configuration;

namespace ComWriter
{
    public class RusStandart
    {
        /// <summary>
        /// Builds a 12-character string of random decimal digits, one digit per loop pass, so
        /// leading zeros are kept, e.g. "004731925860"; the loop stops exactly at 12 because each
        /// pass adds one character.
        /// </summary>
        private static string GetSourceId()
        {
            Random rnd = new Random();
            string number = string.Empty;

            while (number.Length != 12)
            {
                number += rnd.Next(0, 10).ToString();
            }

            return number;
        }

        public static string getQrCode(string login, string value, string merchantId, string account)
        {
            string certPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + "rusCert.pfx";

            // The password comes from the rusCertPassword app setting; the constructor throws if
            // the file is missing or the password does not open it.
            X509Certificate2 certificate = new X509Certificate2(certPath, ConfigurationManager.AppSettings["rusCertPassword"]);

            System.Net.ServicePointManager.Expect100Continue = true;
            // These ServicePointManager settings are static and affect every later request in the
            // process, and the callback accepts the server certificate only when TLS validation
            // reported no errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    new System.Net.Security.RemoteCertificateValidationCallback(
                        delegate (Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certific, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                        {
                            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                        }
                    );

            //Задаем протокол запроса
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            //Создаем http запрос по заданному адресу
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["rusUrl"] + "/eis-app/eis-rs/businessPaymentService/getQrCode");

            // The attached client certificate is what lets the server authenticate this caller
            // during the TLS handshake.
            httpWebRequest.ClientCertificates.Add(certificate);

            httpWebRequest.ContentType = "application/json";

            httpWebRequest.Method = "POST";

            httpWebRequest.Headers.Add("x-User-login", login);

            // Authority gives the host name of rusUrl, plus its port only when that port is not
            // the scheme's default.
            httpWebRequest.Host = new Uri(ConfigurationManager.AppSettings["rusUrl"]).Authority;

            // Disposing the writer flushes the JSON body and closes the request stream, which has
            // to happen before GetResponse sends the request.
            using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // Only merchantId, account and amount come from the caller; sourceId is generated
                // anew on each call.
                string jsonParam = JsonConvert.SerializeObject(new getQrCode
                {
                    sourceId = RusStandart.GetSourceId(),
                    terminalId = "111111111111",
                    merchantId = merchantId,
                    account = account,
                    templateVersion = "01",
                    qrcType = "02",
                    qrcExpire = "3",
                    amount = value,
                    currency = "RUB"
                });

                streamWriter.Write(jsonParam);
            }


            // GetResponse throws WebException for non-success HTTP statuses, so the empty-string
            // fallback below covers only replies whose JSON code is not 0.
            HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();

            using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
            {
                string result = streamReader.ReadToEnd();

                dynamic jsonResult = JsonConvert.DeserializeObject(result);

                // On success the four fields are joined in this order with single spaces, e.g.
                // payload P, qrcId Q, operationId 7 and sourceId 012345678901 give "P Q 7
                // 012345678901".
                return jsonResult.code == 0 ? jsonResult.data.payload + " " + jsonResult.data.qrcId + " " + jsonResult.operationId + " " + jsonResult.sourceId : "";
            }
        }

        /// <summary>
        /// Queries an operation by the three ids taken from a getQrCode result, repeating
        /// getQrCode's certificate, TLS and header setup against the getQrdStatus path.
        /// </summary>
        public static string getQrdStatus(string login, string operationid, string qrcid, string sourceid)
        {
            
            string certPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + "rusCert.pfx";
            X509Certificate2 certificate = new X509Certificate2(certPath, ConfigurationManager.AppSettings["rusCertPassword"]);
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    new System.Net.Security.RemoteCertificateValidationCallback(
                        delegate (Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certific, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                        {
                            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                        }
                    );
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["rusUrl"] + "/eis-app/eis-rs/businessPaymentService/getQrdStatus");
            httpWebRequest.ClientCertificates.Add(certificate);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            httpWebRequest.Headers.Add("x-User-login", login);
            httpWebRequest.Host = new Uri(ConfigurationManager.AppSettings["rusUrl"]).Authority;

            using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // The three ids are sent unchanged, and the login travels separately in the header
                // set above.
                string jsonParam = JsonConvert.SerializeObject(new getQrdStatus
                {
                    sourceId = sourceid,
                    operationId = operationid,
                    qrcId = qrcid
                });
                streamWriter.Write(jsonParam);
            }
            HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
            using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
            {
                string result = streamReader.ReadToEnd();
                dynamic jsonResult = JsonConvert.DeserializeObject(result);
                // Returns data.status as text when code is 0, otherwise an empty string.
                return jsonResult.code == 0 ? jsonResult.data.status : "";
            }
        }

    }
}
