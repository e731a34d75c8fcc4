/*
 * Runs a local HTTP server that sets a session cookie on the first request and reports the Cookie
 * header of the second, proving that two clients sharing one CookieContainer keep the session.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace SystemHelper.Tests
{
    public class WebClientTests
    {
        [Fact]
        public async Task ClientsOnOneCookieContainerSendBackTheSessionCookie()
        {
            // Port 0 lets the OS pick a free port, which is released again for HttpListener, since
            // its prefix needs a fixed port.
            TcpListener Probe = new TcpListener(IPAddress.Loopback, 0);
            Probe.Start();
            int Port = ((IPEndPoint)Probe.LocalEndpoint).Port;
            Probe.Stop();
            string Url = $"http://127.0.0.1:{Port}/";
            using HttpListener Server = new HttpListener();
            Server.Prefixes.Add(Url);
            Server.Start();
            Task<string> Served = Task.Run(async () =>
            {
                HttpListenerContext Login = await Server.GetContextAsync();
                Login.Response.AppendHeader("Set-Cookie", "SID=abc123; Path=/");
                Login.Response.Close();
                // Requests are served strictly in order, so the second one must be the User call.
                HttpListenerContext Next = await Server.GetContextAsync();
                Next.Response.Close();
                return Next.Request.Headers["Cookie"];
            });

            CookieContainer Cookies = new CookieContainer();
            new Function.WebClient(Cookies).DownloadString(Url + "Login");
            new Function.WebClient(Cookies).DownloadString(Url + "User");

            Assert.Equal("SID=abc123", await Served);
        }
    }
}
