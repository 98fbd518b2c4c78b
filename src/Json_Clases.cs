using Newtonsoft.Json;

namespace ComWriter
{
    /// <summary>
    /// Account request body; property names are lower camel case so the JSON keys match the names
    /// exactly.
    /// </summary>
    public class legal_account
    {
        /// <summary>
        /// Идентификатор агента в СБП
        /// </summary>
        public string agentId { get; set; }
        /// <summary>
        /// Идентификатор юридического лица в СБП
        /// </summary>
        public string legalId { get; set; }
        /// <summary>
        /// Идентификатор участника в СБП
        /// </summary>
        public string memberId { get; set; }
        public string account { get; set; }

        public legal_account() {; }
    }
    /// <summary>
    /// QR request body. Every field is a string, so amount and currency are sent as JSON strings,
    /// not numbers.
    /// </summary>
    public class qrc_data
    {
        public string account { get; set; }
        public string merchantId { get; set; }
        public string templateVersion { get; set; }
        public string qrcType { get; set; }
        public string amount { get; set; }
        public string currency { get; set; }
        public string paymentPurpose { get; set; }
        public string callbackMerchantNotifications { get; set; }

        public qrc_data() { ; }
    }
    /// <summary>
    /// Key and token pair used to query QR data for a payment by its PaymentId.
    /// </summary>
    public class GetQRData
    {
        public string TerminalKey { get; set; }
        public string PaymentId { get; set; }
        public string Token { get; set; }
        public string Password { get; set; }
        public GetQRData() { ; }
    }
    /// <summary>
    /// Query for the QR state of an add-account request, identified by RequestKey.
    /// </summary>
    public class GetAddAccountQrStateData
    {
        public string RequestKey { get; set; }
        public string TerminalKey { get; set; }
        public string Token { get; set; }
        public GetAddAccountQrStateData() { ; }
    }
    /// <summary>
    /// Payment registration body. Amount is in kopecks as a string, e.g. 150 roubles is "15000".
    /// </summary>
    public class register_raif
    {
        /// <summary>
        /// Счёт юридического лица в Райффайзенбанке
        /// </summary>
        public string account { get; set; }
        /// <summary>
        /// JSON-объект, содержащий набор атрибутов платежа, передаваемых ТСП
        /// </summary>
        public string additionalInfo { get; set; }
        /// <summary>
        /// Приблизительная сумма платежа в копейках
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// Код валюты платежа
        /// </summary>
        public string currency { get; set; }
        /// <summary>
        /// Уникальный идентификатор заказа в системе расчетов
        /// </summary>
        public string order { get; set; }
        /// <summary>
        /// Назначение платежа проставит ТСП при составлении 
        /// поручения на перевод денежных средств 
        /// для выполнения операции оплаты товаров с использованием QR-кода
        /// </summary>
        public string paymentDetails { get; set; }
        /// <summary>
        /// Тип QR-кода
        /// </summary>
        public string qrType { get; set; }
        /// <summary>
        /// Дата истечения времени действия QR-кода
        /// </summary>
        public string qrExpirationDate { get; set; }
        /// <summary>
        /// Идентификатор ТСП в СБП
        /// </summary>
        public string sbpMerchantId { get; set; }

        public register_raif() { ; }

    }
    /// <summary>
    /// Sberbank QR order body. order_sum is in kopecks as a string.
    /// </summary>
    public class CreateOrderQrRq
    {
        public string rq_uid { get; set; }
        public string rq_tm { get; set; }
        public string member_id { get; set; }
        public string order_number { get; set; }
        public string order_create_date { get; set; }
        public string id_qr { get; set; }
        public string order_sum { get; set; }
        public string currency { get; set; }
        public string description { get; set; }

        public CreateOrderQrRq() { ; }
    }
    /// <summary>
    /// Sberbank order status query, identified by order_id.
    /// </summary>
    public class OrderStatusRequestQr
    {
        public string rq_uid { get; set; }
        public string rq_tm { get; set; }
        public string order_id { get; set; }
        public string tid { get; set; }
        public string partner_order_number { get; set; }

        public OrderStatusRequestQr() { ; }
    }
}
