/*
 * Runs the sign-in screen. The login button and the password field's Completed event both go
 * through Login, which checks the two fields and builds a request that LoginUser posts as JSON.
 * The reply's error code picks one of three outcomes: cache the request and response and open the
 * main page, shake the password field, or show an alert. The buttons stay disabled while a request
 * is in flight, and the finally block restores them and the screen's opacity whatever the outcome.
 */
using Akavache;
using Newtonsoft.Json;
using PushNotification.Plugin;
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DemoMobileApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// The environment variable overrides the built-in service address. The address must end
        /// with a slash, because action names are appended to it directly.
        /// </summary>
        string Url = Environment.GetEnvironmentVariable("MOBILE_SERVICE_URL") ?? "https://mobile.example/MobileService.svc/";
        HttpClient _client = new HttpClient();
        Cache _cache = new Cache();

        public LoginPage()
        {
            InitializeComponent();
        }
        
        void Login_Clicked(object sender, EventArgs e)
        {
            Login();
        }

        void Login()
        {
            // Empty or whitespace-only fields stop the request here, and FillBlank marks them red.
            if (string.IsNullOrWhiteSpace(txtUsername.Text) || string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                FillBlank();
                return;
            }

            LoginReq req = new LoginReq();
            // The username is lowercased and trimmed before sending. The password is sent exactly
            // as typed.
            req.Username = txtUsername.Text.ToLower().Trim();
            req.Password = txtPassword.Text;
            req.DeviceToken = CrossPushNotification.Current.Token;
            req.Platform = Device.OS.ToString();
            LoginUser(req);
        }

        async void LoginUser(LoginReq entity)
        {
            try
            {
                btnLogin.IsEnabled = false;
                btnRegister.IsEnabled = false;
                await loadingIndicate.FadeTo(1, 325);


                string restAction = "UserLogin";
                var content = new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8, "application/json");
                var httpResponse = await _client.PostAsync(Url + restAction, content);
                var respJson = await httpResponse.Content.ReadAsStringAsync();
                // The body is parsed twice: once to get a JSON string, then again to get the
                // LoginResp inside that string.
                var response = JsonConvert.DeserializeObject<LoginResp>(JsonConvert.DeserializeObject<string>(respJson));

                // "000" means success and "001" means wrong credentials. Any other code shows the
                // generic failure alert.
                if (response.ErrCode == "000")
                {


                    // The whole request, password included, is stored under "LOGIN", and the
                    // server reply is stored under "LoginResp".
                    await _cache.InsertObject("LOGIN", entity);
                    await _cache.InsertObject("LoginResp", response);

                    await screen.FadeTo(0, 500);
                    Navigation.PushModalAsync(new MainPage());
                }
                else if (response.ErrCode == "001")
                {
                    WrongLogin();
                }
                else
                {
                    await DisplayAlert("Failed", "Invalid login.", "OK");
                }
            }
            catch (Exception ex)
            {
                // Network, parsing and cache failures all end up here, and the exception message
                // is shown to the user.
                await DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                btnLogin.IsEnabled = true;
                btnRegister.IsEnabled = true;
                loadingIndicate.Opacity = 0;
                screen.Opacity = 1;
            }
        }

        async void WrongLogin()
        {
            // The password is cleared first, so the condition below holds and the shake runs.
            txtPassword.Text = string.Empty;
            if (string.IsNullOrWhiteSpace(txtPassword.Text) || string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                await layoutPassword.TranslateTo(-5, 0, 100);
                await layoutPassword.TranslateTo(10, 0, 100);
                await layoutPassword.TranslateTo(-5, 0, 100);
            }
        }

        void FillBlank()
        {
            // Each border is set on every call, so a field that was fixed since the last attempt
            // turns white again.
            if (string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                borderUsername.Color = Color.Red;
            }
            else
            {
                borderUsername.Color = Color.White;
            }

            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                borderPassword.Color = Color.Red;
            }
            else
            {
                borderPassword.Color = Color.White;
            }
        }

        async void AutoLogin()
        {
            try
            {

            }
            finally
            {
                btnLogin.IsEnabled = true;
                btnRegister.IsEnabled = true;
                loadingIndicate.Opacity = 0;
                screen.Opacity = 1;
            }
        }

        void Register_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RegisterPage());
        }
        void UsernameCompleted(object sender, EventArgs e)
        {
            // Pressing return in the username field moves focus to the password field instead of
            // submitting.
            txtPassword.Focus();
        }

        void txtPassword_Completed(object sender, EventArgs e)
        {
            Login();
        }
    }
}
