// Shared by the portal and observer stand-ins: a small HTTP server on this machine.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

static class HttpStub
{
    /// <summary>
    /// Answers each request with the status and body that answer gives, until the listener stops.
    /// </summary>
    public static HttpListener Serve(string prefix, Func<HttpListenerRequest, string, (int status, string body)> answer)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var (status, reply) = answer(context.Request, body);
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                }
            }
        }) { IsBackground = true }.Start();
        Console.WriteLine("Listening on " + prefix);
        return listener;
    }
}
