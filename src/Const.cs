namespace ComWriter
{
    /// <summary>
    /// Request body for the QR code API. Every field, the amount included, is a string, so the
    /// caller must format numbers and the expiry time before sending.
    /// </summary>
    public class getQrCode
    {
            // cài đặt api để lấy qrCode
            public string sourceId { get; set; }               // mã nguồn thong tin vd '0001022'
            public string terminalId { get; set; }             // mã máy tính/thiết bị thực hiện
            public string merchantId { get; set; }             // mã doanh nghiệp
            public string account { get; set; }                // số tài khoản nguồn
            public string templateVersion { get; set; }        // version cấu hình QrCode
            /// <summary>
            /// The type codes are kept as text: "1" is a static code and "2" is a dynamic code.
            /// </summary>
            public string qrcType { get; set; }                // 1: qrCode tĩnh; 2: qrCode động
            public string qrcExpire { get; set; }              // thời gian hết hạn của mã qrCode
            public string amount { get; set; }                 // VND, số tiền nếu mã động
            public string currency { get; set; }               // loại tiền được chỉ định
    }

    /// <summary>
    /// Request body for querying the status of a transaction made through a QR code.
    /// </summary>
    public class getQrdStatus
    {
        // cài đặt api truy vấn trạng thái giao dịch
        public string sourceId { get; set; }               // mã nguồn thong tin vd '0001022'
        public string operationId { get; set; }            // mã thao tác cho mỗi transaction trong bankSystem
        public string qrcId { get; set; }                  // mã qrCode của giao dịch

    }
}
