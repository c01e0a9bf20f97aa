/*
 * An Entry subclass with no added behavior or state.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DemoMobileApp
{
    public class RegisterEntry : Entry
    {
        public RegisterEntry()
        {

        }
    }
}
