/*
 * Holds a user and password pair in two public fields, filled directly or through the constructor.
 */
namespace RalveDex.Revit.SmartBrowser.CgTraderWeb
{
    public class UserCredentials
    {
        public string user, pass;
        public UserCredentials()
        {
        }

        public UserCredentials(string user, string pass)
        {
            this.user = user;
            this.pass = pass;
        }
    }
}
