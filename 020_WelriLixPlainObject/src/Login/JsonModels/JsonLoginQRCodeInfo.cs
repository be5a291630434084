/*
 * Models a JSON response whose result payload is a QRCodeInfo carrying opsid and qrcode strings.
 */
using Newtonsoft.Json;
using WelriLix.PlainObject.Common;

namespace WelriLix.PlainObject.Login.JsonModels
{
    public class JsonLoginQRCodeInfo : Json_ResposeResultBase<QRCodeInfo>
    {
    }

    public class QRCodeInfo
    {
        [JsonProperty("opsid")]
        public string OpsId { get; set; }

        [JsonProperty("qrcode")]
        public string QRcode { get; set; }

    }
}
