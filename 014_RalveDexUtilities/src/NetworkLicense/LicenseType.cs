namespace RalveDex.Revit.NetworkLicense.Classes
{
    /// <summary>The kind of licence a package is installed with (its LicenseType install argument).</summary>
    public static partial class LicenseTypeManager
    {
        public enum LicenseType { Unknown, Local, Network }

        public static LicenseType GetLicenseType(string value) =>
            System.Enum.TryParse(value, true, out LicenseType type) ? type : LicenseType.Unknown;
    }

    /// <summary>The modeless windows open under a network licence, by code, so the seat is held while they are.</summary>
    public static partial class NetworkLicenseManager_Runner
    {
        static readonly System.Collections.Generic.HashSet<string> Forms = new System.Collections.Generic.HashSet<string>();
        public static void AddModlessForm(string code) => Forms.Add(code);
        public static void RemoveModlessForm(string code) => Forms.Remove(code);
    }
}
