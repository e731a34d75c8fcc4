using Newtonsoft.Json;
using SolteNix.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using SystemHelper.Helper;
using WClient = SystemHelper.Function.WebClient;

namespace SolteNix
{
    /// <summary>
    /// The account that is logged in, and the calls to its server (the setting ApiUrl).
    /// </summary>
    public static class Global
    {
        public static Main M;
        /// <summary>
        /// The five conf.dat fields: account, password, server "host:port", type "SIP" or "AXB",
        /// and "1" for admin.
        /// </summary>
        public static string[] UP;
        public static bool IsAdmin;
        public static bool IsSipAccount;
        /// <summary>
        /// The cloud account's password from its login; it salts the Sign of every cloud request.
        /// </summary>
        public static string Secret;
        public static int UserID;
        public static string UserName;
        public static Dictionary<string, string> UserInfoDIC;

        public static readonly string LoadConfPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SolteNix");
        public static readonly string FilePath = Path.Combine(LoadConfPath, "conf.dat");

        /// <summary>
        /// The fixed key of conf.dat and of the SIP login; the server holds the same.
        /// </summary>
        const string AESKey = "SolteNix.conf";

        /// <summary>
        /// The SIP side keeps its login in a session cookie, so all its requests share one container.
        /// </summary>
        static readonly CookieContainer SipCookies = new CookieContainer();
        static readonly object LogLocker = new object();

        /// <summary>
        /// ErrorCode 0 is success, -1 an exception on the server, -2 not logged in, others a refusal
        /// told in ErrorMsg.
        /// </summary>
        public class ApiResult
        {
            public int ErrorCode;
            public string ErrorMsg;
            public object Data;
        }

        public static void WriteLog(string Source, Exception ex)
        {
            lock (LogLocker)
            {
                Directory.CreateDirectory(LoadConfPath);
                File.AppendAllText(Path.Combine(LoadConfPath, "log.txt"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}\r\n", DateTime.Now, Source, ex), Encoding.UTF8);
            }
        }

        public static string AESEncrypt(string Text)
        {
            return CryptoHelper.EncryptString(AESKey, Text);
        }

        public static string AESDecrypt(string Text)
        {
            return CryptoHelper.DecryptString(AESKey, Text);
        }

        public static string EncryptString(string Key, string Text)
        {
            return CryptoHelper.EncryptString(Key, Text);
        }

        public static string GetMD5Code(string Text, string Salt)
        {
            return CryptoHelper.GetMD5Code(Text, Salt);
        }

        /// <summary>
        /// Posts Data to a cloud action as the account logged in, signed with the MD5 of Data
        /// salted with Secret. Query, when given, is appended to the address.
        /// </summary>
        public static ApiResult SendToAxbServer(string Action, string Query, string Data)
        {
            string Url = string.Format("{0}AxbCloud/{1}?UserID={2}&Admin={3}&Sign={4}", Settings.Default.ApiUrl, Action, UserID, IsAdmin, GetMD5Code(Data, Secret));
            if (!string.IsNullOrEmpty(Query))
            {
                Url += "&" + Query;
            }
            return JsonConvert.DeserializeObject<ApiResult>(new WClient().UploadString(Url, Data));
        }

        /// <summary>
        /// Posts Data to the SIP side: a string goes as it is, anything else as JSON.
        /// </summary>
        public static ApiResult SendToSipServer<T>(string Path, T Data)
        {
            string Body = Data as string ?? JsonConvert.SerializeObject(Data);
            return JsonConvert.DeserializeObject<ApiResult>(new WClient(SipCookies).UploadString(Settings.Default.ApiUrl + Path, Body));
        }

        public static ApiResult GetFromSipServer(string Path)
        {
            return JsonConvert.DeserializeObject<ApiResult>(new WClient(SipCookies).DownloadString(Settings.Default.ApiUrl + Path));
        }

        /// <summary>
        /// Logs the saved account in to the SIP side, an admin as the customer and a user as its
        /// extension; the session lands in SipCookies.
        /// </summary>
        public static ApiResult LoginSipServer()
        {
            Entity.LoginInfo LI = new Entity.LoginInfo()
            {
                A = IsAdmin,
                U = UP[0],
                P = Convert.ToBase64String(Encoding.UTF8.GetBytes(UP[1])),
            };
            return SendToSipServer("Login/LoginWithoutCode", AESEncrypt(JsonConvert.SerializeObject(LI)));
        }

        /// <summary>
        /// Asks the account's call data: a SIP account asks CDR/{Action} after its login, a cloud
        /// account the cloud action of the same name.
        /// </summary>
        public static ApiResult GetCallData(string Action, object Argument)
        {
            if (!IsSipAccount)
            {
                return SendToAxbServer(Action, null, JsonConvert.SerializeObject(Argument));
            }
            ApiResult AR = LoginSipServer();
            return AR.ErrorCode != 0 ? AR : SendToSipServer("CDR/" + Action, Argument);
        }

        /// <summary>
        /// Asks GetCallData off the UI thread while Loading shows, and hands its rows to Show on
        /// Loading's thread; a failure is logged and shown.
        /// </summary>
        public static void LoadCallData<T>(UIElement Loading, string Action, object Argument, Action<List<T>> Show)
        {
            Loading.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ApiResult AR = GetCallData(Action, Argument);
                    if (AR.ErrorCode != 0)
                    {
                        throw new Exception(AR.ErrorMsg);
                    }
                    List<T> Rows = JsonConvert.DeserializeObject<List<T>>(AR.Data.ToString());
                    Loading.Dispatcher.Invoke(() => Show(Rows));
                }
                catch (Exception ex)
                {
                    WriteLog(Action, ex);
                    Loading.Dispatcher.Invoke(() => HandyControl.Controls.MessageBox.Error(ex.Message, "加载失败"));
                }
                finally
                {
                    Loading.Dispatcher.Invoke(() => Loading.Visibility = Visibility.Collapsed);
                }
            });
        }
    }
}
