// Stand-in for the MobileService.svc web service, with only the two operations the app calls,
// UserRegister and UserLogin. Users are kept in a JSON file. As the WCF service does, each answer
// is a JSON string whose text is the JSON of the response.
// Usage: MobileService URL USERS_FILE, e.g. http://127.0.0.1:5080/MobileService.svc/ users.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

var listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine("Listening on " + args[0]);
while (true)
{
    var context = listener.GetContext();
    var request = JsonConvert.DeserializeObject<User>(new StreamReader(context.Request.InputStream).ReadToEnd());
    var users = File.Exists(args[1]) ? JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(args[1])) : new List<User>();
    // LoginPage lowercases the user name and RegisterPage does not, so names are compared without case.
    var user = users.FirstOrDefault(stored => string.Equals(stored.Username, request.Username, StringComparison.OrdinalIgnoreCase));
    object response;
    switch (context.Request.Url.Segments.Last())
    {
        case "UserRegister" when user == null:
            users.Add(new User { Username = request.Username, Password = request.Password, Name = request.Name, Email = request.Email, PhoneNo = request.PhoneNo });
            response = new { ErrCode = "000" };
            break;
        case "UserLogin" when user != null && user.Password == request.Password:
            user.DeviceToken = request.DeviceToken;
            user.Platform = request.Platform;
            response = new { ErrCode = "000", Picture = user.Picture ?? "", user.Name, user.Email, user.PhoneNo };
            break;
        case "UserRegister":
        case "UserLogin":
            response = new { ErrCode = "001" };
            break;
        default:
            context.Response.StatusCode = 404;
            context.Response.Close();
            continue;
    }
    File.WriteAllText(args[1], JsonConvert.SerializeObject(users, Formatting.Indented));
    var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(JsonConvert.SerializeObject(response)));
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
}

class User
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string PhoneNo { get; set; }
    public string Picture { get; set; }
    public string DeviceToken { get; set; }
    public string Platform { get; set; }
}
