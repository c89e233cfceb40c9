/*
 * Requires implementers to expose settable Guid and Name strings.
 */
namespace RalveDex.Repository.Configuration
{
    internal interface IConfiguration
    {
        //mandatory fields
        string Guid { get; set; }

        string Name { get; set; }
    }
}
