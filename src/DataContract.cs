/*
 * Data-contract shapes for a login request and its reply. Only properties marked DataMember take
 * part in data-contract serialization. The request carries the device token and platform along
 * with the credentials.
 */
using System.Runtime.Serialization;

namespace DemoMobileApp
{
    [DataContract()]
    public class LoginReq
    {
        [DataMember()]
        public string Username { get; set; }

        [DataMember()]
        public string Password { get; set; }

        [DataMember()]
        public string DeviceToken { get; set; }

        [DataMember()]
        public string Platform { get; set; }
    }

    [DataContract()]
    public class LoginResp
    {
        /// <summary>
        /// The error code is kept as a string, not a number.
        /// </summary>
        [DataMember()]
        public string ErrCode { get; set; }

        [DataMember()]
        public string Picture { get; set; }

        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string Email { get; set; }

        [DataMember()]
        public string PhoneNo { get; set; }

    }
}
