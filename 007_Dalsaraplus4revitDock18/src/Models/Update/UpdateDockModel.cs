using System;

namespace Dalsara.plus4revitDock18.Models.Update
{
    /// <summary>
    /// The newest dock release the shop offers.
    /// </summary>
    public class UpdateDockModel
    {
        public class Release
        {
            public Version Ver { get; set; }
        }

        public Release Newest { get; } = new Release { Ver = Version.TryParse(ApplicationControllers.MyApps?.GetLattestDockFromShop()?.Version, out Version v) ? v : new Version() };
    }
}
