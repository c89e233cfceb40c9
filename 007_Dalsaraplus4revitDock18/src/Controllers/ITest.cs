/*
 * Contract for any type that exposes a single parameterless test run.
 */
namespace Dalsara.plus4revitDock18.Controllers
{
    public interface ITest
    {
        void ExecuteTest();
    }
}
