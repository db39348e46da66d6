// A plain stand-in for the tournament portal's sign-in: POST /api/auth/login with the accounts
// given on the command line as user:password.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

public static class Portal
{
    /// <summary>
    /// A known account gets a new random token; anything else a message, with status 200 both.
    /// </summary>
    public static HttpListener Serve(string prefix, IDictionary<string, string> accounts) =>
        HttpStub.Serve(prefix, (request, body) =>
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/api/auth/login")
                return (404, "{\"message\": \"Not found\"}");
            JObject login = JObject.Parse(body);
            if (accounts.TryGetValue((string)login["username"] ?? "", out string password) && password == (string)login["password"])
                return (200, new JObject { ["token"] = Guid.NewGuid().ToString("N") }.ToString());
            return (200, new JObject { ["message"] = "Invalid username or password." }.ToString());
        });

    /// <summary>
    /// Portal.exe PREFIX USER:PASSWORD..., for example http://localhost:5080/ operator:secret
    /// </summary>
    static void Main(string[] args)
    {
        Serve(args[0], args.Skip(1).Select(a => a.Split(new[] { ':' }, 2)).ToDictionary(a => a[0], a => a[1]));
        Thread.Sleep(Timeout.Infinite);
    }
}
