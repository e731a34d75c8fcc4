/*
 * Extends the framework web client so that every HTTP request it creates carries this instance's
 * cookie container and timeout, and accepts gzip or deflate responses. Both constructors set UTF-8
 * encoding and no proxy, and raise the process-wide connection limit; GetWebRequest reads TimeOut
 * and CookieContainer for each request.
 */
using System;
using System.Net;
using System.Text;

namespace SystemHelper.Function
{
    /// <summary>
    /// 下载类
    /// </summary>
    public class WebClient : System.Net.WebClient
    {
        /// <summary>
        /// 超时时间设置
        /// </summary>
        public int TimeOut { get; set; }

        /// <summary>
        /// cookie
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        public WebClient() {
            this.Proxy = null;
            // 1000 * 60 * 1 = 60000 ms, one minute, used for both the connect and read/write
            // timeouts.
            this.TimeOut = 1000 * 60 * 1;
            this.CookieContainer = new CookieContainer();
            this.Encoding = Encoding.UTF8;
            this.Proxy = null;
            
            // This is a static, process-wide setting, so it affects every HTTP connection, not
            // only this client's.
            System.Net.ServicePointManager.DefaultConnectionLimit = 500;
        }

        /// <summary>
        /// 带cookie的下载
        /// </summary>
        /// <param name="cookie"></param>
        public WebClient(CookieContainer cookie)
        {
            this.TimeOut = 1000 * 60 * 1;
            // The caller's container is shared by reference, so cookies received here are visible
            // to the caller.
            this.CookieContainer = cookie;
            this.Encoding = Encoding.UTF8;
            this.Proxy = null;
            
            System.Net.ServicePointManager.DefaultConnectionLimit = 500;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Requests that are not HttpWebRequest are returned unchanged.
            if (request is HttpWebRequest)
            {
                HttpWebRequest typeRequest = (HttpWebRequest) request;
                typeRequest.Headers.Add("Accept-Encoding", "gzip");
                typeRequest.CookieContainer = CookieContainer;
                typeRequest.Timeout = this.TimeOut;
                typeRequest.ReadWriteTimeout = this.TimeOut;
                typeRequest.AllowWriteStreamBuffering = true;
                // A static property, so this affects every HttpWebRequest in the process.
                HttpWebRequest.DefaultMaximumErrorResponseLength = int.MaxValue;
                typeRequest.MaximumResponseHeadersLength = int.MaxValue;
                typeRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            return request;
        }
    }
}
