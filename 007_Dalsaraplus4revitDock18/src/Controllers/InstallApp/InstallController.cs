/*
 * Declares a controller class with only an empty parameterless constructor.
 */
namespace Dalsara.plus4revitDock18.Controllers.InstallApp {

    public class InstallController {

        public InstallController() {
        }
    }

}
