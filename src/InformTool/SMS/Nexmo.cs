using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace InformTool.SMS
{
    /// <summary>
    /// Nexmo 短信接口（HTTP：POST api_key、api_secret、from、to、text 到 sms/json，
    /// 应答 {"message-count":"1","messages":[{"status":"0",...}]}，每条 status 为 "0" 即发送成功）
    /// 接口地址取自 appSettings 的 NexmoSmsUrl；系统自己的帐户取自 NexmoKey（"key&amp;secret"）
    /// </summary>
    public static class Nexmo
    {
        private const string DefaultUrl = "https://rest.nexmo.com/sms/json";

        /// <summary>
        /// 接口地址
        /// </summary>
        public static string Url
        {
            get
            {
                string url = ConfigurationManager.AppSettings["NexmoSmsUrl"];
                return string.IsNullOrEmpty(url) ? DefaultUrl : url;
            }
        }

        /// <summary>
        /// 用系统的 Nexmo 帐户发送
        /// </summary>
        public static bool Post_JQ(string from, string to, string text)
        {
            string account = ConfigurationManager.AppSettings["NexmoKey"] ?? "";
            string[] arr = account.Split('&');
            if (arr.Length != 2 || string.IsNullOrEmpty(arr[0]) || string.IsNullOrEmpty(arr[1]))
                return false;
            return Post(from, to, text, arr[0], arr[1]);
        }

        /// <summary>
        /// 用给定的 Nexmo 帐户发送一条短信，全部分段的状态为 0 时返回 true
        /// </summary>
        public static bool Post(string from, string to, string text, string key, string secret)
        {
            StringBuilder body = new StringBuilder();
            Append(body, "api_key", key);
            Append(body, "api_secret", secret);
            Append(body, "from", from);
            Append(body, "to", to);
            Append(body, "text", text);
            if (!string.IsNullOrEmpty(text) && !IsGsm(text))
                Append(body, "type", "unicode");
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                request.Timeout = 30000;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
                string answer;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    answer = reader.ReadToEnd();
                return AllSent(answer);
            }
            catch (WebException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;    // 应答不是 JSON
            }
        }

        /// <summary>
        /// 应答中每条分段的 status 都为 "0"
        /// </summary>
        private static bool AllSent(string answer)
        {
            Dictionary<string, object> json = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
            object messages;
            if (json == null || !json.TryGetValue("messages", out messages) || !(messages is IEnumerable))
                return false;
            int count = 0;
            foreach (object m in (IEnumerable)messages)
            {
                IDictionary<string, object> message = m as IDictionary<string, object>;
                object status;
                if (message == null || !message.TryGetValue("status", out status) || Convert.ToString(status) != "0")
                    return false;
                count++;
            }
            return count > 0;
        }

        private static void Append(StringBuilder body, string name, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(name).Append('=').Append(HttpUtility.UrlEncode(value ?? "", Encoding.UTF8));
        }

        private static bool IsGsm(string text)
        {
            foreach (char c in text)
                if (c > 127) return false;
            return true;
        }
    }
}
