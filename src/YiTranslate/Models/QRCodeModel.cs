/*
 * Carries the qrCode string of a QR-code login response.
 */
namespace YiTranslate.Models
{
    public class QRCodeModel
    {
        public string qrCode { get; set; }
    }
}
