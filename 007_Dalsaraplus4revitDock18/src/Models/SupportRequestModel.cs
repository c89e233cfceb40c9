/*
 * Keeps a support request's sender details and message, and turns them into a flat name-to-value
 * dictionary whose keys are the field names the support service takes.
 */
using System.Collections.Generic;

namespace Dalsara.plus4revitDock18.Models
{
    /// <summary>
    /// A support request: the sender's details and the message, as the support service takes them.
    /// </summary>
    public class SupportRequestModel
    {
        private readonly ClientInfo _client;
        private readonly string _message;

        public SupportRequestModel(ClientInfo client, string message)
        {
            _client = client;
            _message = message;
        }

        public Dictionary<string, string> GetRequestFormat()
        {
            // All eight keys are always present; an empty ClientInfo field gives a null value
            // rather than a missing key, and a null client throws here.
            return new Dictionary<string, string>
            {
                { "firstname", _client.Firstname }, { "surname", _client.Surname }, { "company", _client.Company }, { "jobTitle", _client.JobTitle },
                { "email", _client.Email }, { "phone", _client.Phone }, { "country", _client.Country }, { "message", _message }
            };
        }
    }
}
