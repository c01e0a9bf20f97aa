/*
 * These xUnit tests run the service and the phone as separate dotnet processes, drive the phone by
 * writing commands to its standard input, and assert on what it prints. Each test gets its own
 * service on a free loopback port, backed by a fresh users file. The constructor waits for the
 * service's first output line before any test runs, and Dispose kills the service afterwards.
 * Phone feeds one whole session, requires exit code zero and returns the full output, and Alerts
 * keeps only the lines that begin with "Alert: ".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DemoMobileApp;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    // Each test types a session into the phone stand-in, against the service stand-in on a free loopback port.
    public class PhoneTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a new temporary directory, so users.json does not exist unless
        /// the service or the test writes it.
        /// </summary>
        readonly string usersFile = Path.Combine(Directory.CreateTempSubdirectory().FullName, "users.json");
        readonly string url;
        readonly Process service;

        public PhoneTests()
        {
            // Port 0 makes the system pick an unused port. The listener is stopped again so the
            // service can bind that port itself.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/MobileService.svc/";
            free.Stop();
            service = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "MobileService.dll"), url, usersFile }) { RedirectStandardOutput = true });
            // This blocks until the service prints a line, which serves as a ready signal so the
            // phone never connects before the service listens.
            service.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            service.Kill();
            service.WaitForExit();
        }

        string Phone(params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["MOBILE_SERVICE_URL"] = url;
            using (var phone = Process.Start(start))
            {
                // The trailing newline completes the last command. Closing input then ends the
                // session, so the phone can exit.
                phone.StandardInput.Write(string.Join("\n", lines) + "\n");
                phone.StandardInput.Close();
                // Output is read to the end before waiting, so the phone cannot block on a full
                // output pipe.
                var output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                Assert.Equal(0, phone.ExitCode);
                return output;
            }
        }

        static string[] Alerts(string output)
        {
            return output.Split('\n').Where(line => line.StartsWith("Alert: ")).ToArray();
        }

        [Fact]
        public void StartsOnLoginPageWhereEmptyFieldsTurnRed()
        {
            var output = Phone("btnLogin", "show");

            Assert.StartsWith("Page: LoginPage\n", output);
            Assert.Contains("borderUsername: box #FFFF0000", output);
            Assert.Contains("borderPassword: box #FFFF0000", output);
        }

        [Fact]
        public void RegisterPageChecksThePasswords()
        {
            var output = Phone("btnRegister", "btnRegister", "txtEmail=ann@example.com", "txtName=Ann", "txtPhoneNo=555", "txtConfirmPassword=weak", "btnRegister",
                "txtPassword=Secret123", "txtConfirmPassword=Secret124", "btnRegister", "show",
                "txtEmail=", "txtPassword=Secret123", "txtConfirmPassword=Secret123", "btnRegister");

            Assert.Contains("Page: RegisterPage\n", output);
            Assert.Equal(new[] { "Alert: Error: Please fill in all the field. [OK]", "Alert: Error: Password is not complex enough. [OK]", "Alert: Error: 2 Password not same. [OK]", "Alert: Error: Please fill in all the field. [OK]" }, Alerts(output));
            Assert.Contains("txtPassword: entry \"\"", output);
            Assert.Contains("txtConfirmPassword: entry \"\"", output);
        }

        [Fact]
        public async Task RegistersOnceThenLogsInToMainPage()
        {
            string[] register(string email) => new[] { "btnRegister", "txtEmail=" + email, "txtPassword=Secret123", "txtConfirmPassword=Secret123", "txtName=Ann", "txtPhoneNo=555", "btnRegister" };
            // The two emails differ only in case, and the second registration is expected to fail
            // as an existing email.
            var output = Phone(register("Ann@Example.com").Concat(register("ann@example.com")).ToArray());
            Assert.Contains("Alert: Success: . [OK]\nPage: LoginPage\n", output);
            Assert.Equal("Alert: Failed: Email Exist. [OK]", Alerts(output).Last());

            output = Phone("txtUsername=Ann@Example.com", "txtPassword=wrong", "btnLogin", "show", "txtPassword=Secret123", "txtPassword", "show");
            Assert.Contains("txtPassword: entry \"\"", output);
            Assert.Contains("Page: MainPage\n", output);
            Assert.Contains("ImgPic: image http://images.example/wp-content/uploads/2017/08/cropped-pic08.jpg", output);

            // Single() requires exactly one stored user, which proves the duplicate registration
            // wrote nothing.
            var user = (JObject)JArray.Parse(File.ReadAllText(usersFile)).Single();
            Assert.Equal("Ann", (string)user["Name"]);
            Assert.Equal(32, ((string)user["DeviceToken"]).Length);
            Assert.Equal("Android", (string)user["Platform"]);
            // This reads, through Cache in the test process, the login response that the phone
            // stored.
            Assert.Equal("555", (await new Cache().GetObject<LoginResp>("LoginResp")).PhoneNo);
        }

        [Fact]
        public void MainPageShowsTheUsersPicture()
        {
            File.WriteAllText(usersFile, "[{ \"Username\": \"bob\", \"Password\": \"Secret123\", \"Picture\": \"AQID\" }]");

            // The stored username is lowercase while the login uses "Bob", so the login is
            // expected to match regardless of case.
            var output = Phone("txtUsername=Bob", "txtPassword=Secret123", "btnLogin", "show");

            Assert.Contains("ImgPic: image stream of 3 bytes", output);
        }

        [Fact]
        public void WithoutServiceLoginAndRegistrationFail()
        {
            // The service is stopped before the phone runs, so both the login and the registration
            // requests get no connection.
            Dispose();

            var output = Phone("txtUsername=bob", "txtPassword=Secret123", "btnLogin",
                "btnRegister", "txtEmail=bob@example.com", "txtPassword=Secret123", "txtConfirmPassword=Secret123", "txtName=Bob", "txtPhoneNo=555", "btnRegister");

            // Only the prefix is compared, because the rest of the connection error text is not
            // fixed.
            Assert.StartsWith("Alert: Error: Connection refused", Alerts(output)[0]);
            Assert.Equal("Alert: Error: Error Encounter. [OK]", Alerts(output)[1]);
        }
    }
}
