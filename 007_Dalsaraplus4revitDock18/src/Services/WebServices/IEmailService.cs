/*
 * Contract that sends an object to a URL and returns the HttpWebResponse.
 */
using System.Net;

namespace Dalsara.plus4revitDock18.Services.WebServices
{
  public interface IEmailService
  {
    HttpWebResponse SendEmail(string url, object data);
  }
}
