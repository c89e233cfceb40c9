/*
 * Contract for a test on a value that also carries a message describing the check.
 */
namespace RalveDex.Common.ValueChecking.Interfaces
{
	public interface IValueCheck<in T>
	{
		string CheckMessage { get; set; }
		bool CheckValue(T val);
	}
}
