// Stand-in for the QR payment services of Tinkoff, Raiffeisen, Gazprombank, Sberbank and Russian
// Standard, on one HttpListener address of this machine. It issues ids and payloads, keeps each
// payment with its amount and status, and marks one paid only on POST /pay/{id}.
// Usage: mono BankStub.exe http://127.0.0.1:8090/ <Tinkoff terminal password>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BankStub
{
    public static class BankStub
    {
        class Payment { public string Unpaid, Paid, Amount; public bool IsPaid; }

        static readonly Dictionary<string, Payment> payments = new Dictionary<string, Payment>();
        static readonly HashSet<string> sberTokens = new HashSet<string>();
        static readonly HashSet<string> sberOrderNumbers = new HashSet<string>();
        static string tinkoffPassword;
        const string Eis = "/eis-app/eis-rs/businessPaymentService/";

        public static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("Bank stand-in on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string prefix, string password)
        {
            tinkoffPassword = password;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    int code = 200;
                    object reply;
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        lock (payments)
                            reply = Answer(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath,
                                context.Request.ContentType == "application/x-www-form-urlencoded" ? Form(body) : body.StartsWith("{") ? JObject.Parse(body) : new JObject(),
                                context.Request.Headers["Authorization"]);
                    }
                    catch (ArgumentException e) { code = 400; reply = new { error = e.Message }; }
                    catch (UnauthorizedAccessException) { code = 401; reply = new { message = "unknown token" }; }
                    catch (Exception e) { code = 404; reply = new { message = e.Message }; }
                    byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
                    try
                    {
                        context.Response.StatusCode = code;
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                    catch (ObjectDisposedException) { } // Mono has already answered 411 to a POST without a length
                }
            }) { IsBackground = true }.Start();
        }

        static object Answer(string route, JObject body, string authorization)
        {
            string[] path = route.Split('/');
            string amount = (string)(body["Amount"] ?? body["amount"] ?? body["order_sum"]);
            if (amount != null && !(double.Parse(amount.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 0))
                return new { Success = false, code = "ERROR", message = "Сумма должна быть больше нуля" };
            if (route.StartsWith("POST /v2/") && (string)body["Token"] != TinkoffToken(body))
                return new { Success = false, ErrorCode = "204", Message = "Неверный токен" };
            if ((route.StartsWith("POST /qr/order.")) && !sberTokens.Contains((authorization ?? "").Replace("Bearer ", "")))
                throw new UnauthorizedAccessException();
            switch (route)
            {
                case "POST /v2/Init":
                    return new { Success = true, PaymentId = Issue(amount, "NEW", "CONFIRMED"), Status = "NEW" };
                case "POST /v2/GetQr":
                    return new { Success = true, Data = Payload((string)body["PaymentId"]) };
                case "POST /v2/GetState":
                    return new { Success = true, Status = Status((string)body["PaymentId"]) };
                case "POST /api/sbp/v1/qr/register":
                    string qrId = Issue(amount, "IN_PROGRESS", "SUCCESS");
                    return new { code = "SUCCESS", qrId, payload = Payload(qrId) };
                case "POST /qrc-data":
                    string qrcId = Issue(amount, "NOT_STARTED", "ACCEPTED");
                    return new { qrcId, payload = Payload(qrcId) };
                // Any client credentials get a token here, without the client check an OAuth 2.0
                // token endpoint makes for this grant. Tokens also stay valid for the whole run,
                // although expires_in says 60 seconds.
                case "POST /prod/tokens/v2/oauth":
                    if ((string)body["grant_type"] != "client_credentials")
                        throw new ArgumentException("unsupported_grant_type");
                    string token = Guid.NewGuid().ToString("N");
                    sberTokens.Add(token);
                    return new { access_token = token, token_type = "Bearer", expires_in = 60, scope = (string)body["scope"] };
                case "POST /qr/order.create":
                    if (!sberOrderNumbers.Add((string)body["order_number"] ?? ""))
                        return new { Success = false, code = "ERROR", message = "Номер заказа уже использован" };
                    string orderId = Issue(amount, "CREATED", "PAID");
                    return new { Success = true, Data = new { order_form_url = Payload(orderId), order_id = orderId } };
                case "POST /qr/order.status":
                    return new { Success = true, Data = new { order_id = (string)body["order_id"], order_state = Status((string)body["order_id"]) } };
                case "POST " + Eis + "getQrCode":
                    string rusId = Issue(amount, "NOT_STARTED", "ACCEPTED");
                    return new { code = 0, data = new { payload = Payload(rusId), qrcId = rusId }, operationId = Guid.NewGuid().ToString("N"), sourceId = (string)body["sourceId"] };
                case "POST " + Eis + "getQrdStatus":
                    return new { code = 0, data = new { status = Status((string)body["qrcId"]) } };
            }
            if (route.StartsWith("GET /api/sbp/v1/qr/") && route.EndsWith("/payment-info"))
                return new { code = "SUCCESS", paymentStatus = Status(path[5]) };
            if (route.StartsWith("GET /qrc-status/"))
                return new { status = Status(path[2]) };
            if (route.StartsWith("POST /pay/"))
                return new { paid = payments[path[2]].IsPaid = true };
            throw new Exception("no such call: " + route);
        }

        // A form-urlencoded body, as Sber's token endpoint reads it.
        static JObject Form(string body)
        {
            JObject form = new JObject();
            foreach (string[] pair in body.Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2))
                form[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair[1].Replace('+', ' '));
            return form;
        }

        static string Issue(string amount, string unpaid, string paid)
        {
            string id = "AS" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper();
            payments[id] = new Payment { Amount = amount, Unpaid = unpaid, Paid = paid };
            return id;
        }

        static string Payload(string id)
        {
            return "https://qr.nspk.ru/" + id + "?type=02&sum=" + payments[id].Amount + "&cur=RUB";
        }

        static string Status(string id)
        {
            Payment payment = payments[id];
            return payment.IsPaid ? payment.Paid : payment.Unpaid;
        }

        // Tinkoff's token: SHA-256 of the request's top-level values and the Password, in key order.
        static string TinkoffToken(JObject body)
        {
            SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal) { { "Password", tinkoffPassword } };
            // Nested objects and arrays enter the hash here as their JSON text, while Tinkoff's
            // token leaves them out and uses only top-level scalar values.
            foreach (JProperty property in body.Properties().Where(p => p.Name != "Token" && p.Value.Type != JTokenType.Null))
                values[property.Name] = property.Value.ToString();
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(values.Values))).Select(b => b.ToString("x2")));
        }
    }
}
