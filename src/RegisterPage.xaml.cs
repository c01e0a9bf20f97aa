/*
 * Collects registration details on a Xamarin.Forms page, checks them locally and posts them as
 * JSON to a remote service. The button and the phone field's Completed event both call Register.
 * Register validates the fields, shows a loading indicator, sends the request through a shared
 * HttpClient and reacts to the returned error code. Completed handlers move focus through the
 * fields in a fixed order, and a text-change handler caps entry length.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace DemoMobileApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterPage : ContentPage
	{
		/// <summary>
		/// Read from the environment with a fallback; the action name is appended directly, so the
		/// value must end with a slash.
		/// </summary>
		private string Url = Environment.GetEnvironmentVariable("MOBILE_SERVICE_URL") ?? "http://mobile.example/MobileService.svc/";
		private HttpClient _client = new HttpClient();

		public RegisterPage()
		{
			InitializeComponent();
		}

		void btnRegisterClick(object sender, EventArgs e)
		{
			Register();
		}

		async void Register()
		{
			// Requires a lowercase letter, an uppercase letter and a digit in 8 to 15 characters,
			// so "Abcdefg1" passes and "abcdefg1" fails.
			Regex regex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d).{8,15}$");
            var match = regex.Match(txtConfirmPassword.Text ?? string.Empty);

			if (string.IsNullOrWhiteSpace(txtEmail.Text) || string.IsNullOrWhiteSpace(txtConfirmPassword.Text) || string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(txtPhoneNo.Text))
			{
				await DisplayAlert ("Error", "Please fill in all the field.", "OK");
                return;
			}		
			else if (!match.Success)
			{
				await DisplayAlert ("Error", "Password is not complex enough.", "OK");
				return;
			}
			else if (txtPassword.Text != txtConfirmPassword.Text)
			{
				await DisplayAlert ("Error", "2 Password not same.", "OK");
                txtPassword.Text = string.Empty;
                txtConfirmPassword.Text = string.Empty;
                return;
			}

			// Hides the button while the request runs so it cannot be tapped again; the finally
			// block restores it on every path.
			btnRegister.IsVisible = false;
			boxLoad.IsVisible = true;
			activityLoad.IsVisible = true;

			try
			{
				string restAction = "UserRegister";
				var json = JsonConvert.SerializeObject(new RegReq { Email = txtEmail.Text, Name = txtName.Text, PhoneNo = txtPhoneNo.Text, Username = txtEmail.Text, Password = txtPassword.Text});
				var content = new StringContent(json, Encoding.UTF8, "application/json");
				var response = await _client.PostAsync(Url + restAction, content);
				string respJson = await response.Content.ReadAsStringAsync();

				// The body is a JSON string whose value is itself JSON, so it is decoded twice.
				var jsonResult = JsonConvert.DeserializeObject<string>(respJson); 				
				var regResp = JsonConvert.DeserializeObject<RegResp>(jsonResult);

				// "000" shows success, pops this page and pushes LoginPage; "001" reports an
				// existing email and refocuses that field.
				if(regResp.ErrCode == "000")
				{
					await DisplayAlert ("Success", ".", "OK");
					await Navigation.PopAsync();

			        Navigation.PushAsync (new LoginPage());
				}
				else if(regResp.ErrCode == "001")
				{
					await DisplayAlert ("Failed", "Email Exist.", "OK");
					txtEmail.Focus();
				}
				else
				{
					await DisplayAlert ("Failed", "Server Error.", "OK");
				}
			}
			catch(Exception e)
			{
				await DisplayAlert ("Error", "Error Encounter.", "OK");
			}
			finally
			{
				btnRegister.IsVisible = true;
				boxLoad.IsVisible = false;
				activityLoad.IsVisible = false;
			}
		}

		private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;

            // Text longer than six characters is reverted to the previous value; the handler is
            // detached meanwhile so the reset does not re-enter it.
            if (entry.Text.Length > 6)
            {
                entry.TextChanged -= OnEntryTextChanged;
                entry.Text = e.OldTextValue;
                entry.TextChanged += OnEntryTextChanged;
            }
        }

		/// <summary>
		/// Each Completed handler focuses the next field, and the last one submits.
		/// </summary>
		void txtEmail_Completed(object sender, System.EventArgs e)
		{
			txtPassword.Focus();
		}

		void txtPassword_Completed(object sender, System.EventArgs e)
		{
			txtConfirmPassword.Focus();
		}

		void txtConfirmPassword_Completed(object sender, System.EventArgs e)
		{
			txtName.Focus();
		}

		void txtName_Completed(object sender, System.EventArgs e)
		{
			txtPhoneNo.Focus();
		}

		void txtPhoneNo_Completed(object sender, System.EventArgs e)
		{
			Register();
		}
	}
}
