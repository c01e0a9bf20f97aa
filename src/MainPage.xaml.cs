/*
 * Shows a profile picture: after the XAML loads, the cached login response's Base64 picture is
 * decoded into the image, or a fixed web image is used when that text is null or empty.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DemoMobileApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {        
        Cache _cache = new Cache();
        
        public MainPage()
        {
            InitializeComponent();

            // Not awaited, so the constructor returns before the picture is set.
            BindPic();
        }  
        
        private async void BindPic()
        {
            var logResp = await _cache.GetObject<LoginResp>("LoginResp");

            if (logResp.Picture != null && logResp.Picture !="") 
            {
                ImgPic.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(logResp.Picture)));
            }
            else
            {
                ImgPic.Source = "http://images.example/wp-content/uploads/2017/08/cropped-pic08.jpg";
            }
        }
    }
}
