/*
 * Provides two services. The message service shows WPF message boxes with a single OK button,
 * marked as information or error. SupportEmailService sends a form-encoded POST request. It takes
 * either a string dictionary, whose pairs become form fields, or any other object, which is sent
 * as a single "message" field built from its ToString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace Dalsara.plus4revitDock18.Services
{
    public class MessageService : IMessageService
    {
        public void ShowMessage(string text, string caption) => MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);

        public void ShowError(string text, string caption) => MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
    }
}

namespace Dalsara.plus4revitDock18.Services.WebServices
{
    /// <summary>
    /// Posts the request's fields as a form to the support address; null when it cannot be sent.
    /// </summary>
    public class SupportEmailService : IEmailService
    {
        public HttpWebResponse SendEmail(string url, object data)
        {
            try
            {
                var fields = data as IDictionary<string, string> ?? new Dictionary<string, string> { { "message", data?.ToString() } };
                // Example: a dictionary with name=A and text="b c" becomes "name=A&text=b+c". Null
                // data becomes "message=" with an empty value.
                byte[] body = Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value ?? ""))));
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                // The response is returned undisposed, so the caller owns it. Error statuses throw
                // here and give null instead.
                return (HttpWebResponse)request.GetResponse();
            }
            catch
            {
                return null;
            }
        }
    }
}
