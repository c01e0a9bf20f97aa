/*
 * Data contracts for a registration exchange: a request carrying account and contact fields, and a
 * response holding only an error code; every property is a serializable data member.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DemoMobileApp
{
    [DataContract]
    public class RegReq
    {        
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string PhoneNo { get; set; }
    }

    [DataContract]
    public class RegResp
    {
        [DataMember]
        public string ErrCode { get; set; }
    }
}
