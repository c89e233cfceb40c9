using System;

namespace Selnotia.Dock.Api.Model.Apps
{
    /// <summary>
    /// Install state of an app; the older and newer names of one state share its value.
    /// </summary>
    public enum AppStoreStatus
    {
        NotInstalled = 0,
        AppInstallable = NotInstalled,
        Installed = 1,
        AppInstalled = Installed,
        DOWNLOADED = Installed,
        UpdateAvailable = 2,
        UpdatePending = UpdateAvailable,
        DOWNLOADABLE_UPDATE = UpdateAvailable,
        UpgradeReady = 3,
        CorruptedComponents = 4
    }

    public enum ActivationStatus
    {
        NotActivated = 0,
        Trial = 1,
        Activated = 2
    }

    public enum AppCommercialType
    {
        Commercial = 0,
        Free = 1
    }

    public enum ToolGroup
    {
        Structural = 0,
        Architectural = 1,
        Mep = 2
    }

    /// <summary>
    /// Tool groups as flags: an app is in each group whose bits it holds. Group 0 is every app.
    /// </summary>
    [Flags]
    public enum AppGroup
    {
        App_Group_0 = 0,
        App_Group_1 = 1 << 0,
        App_Group_2 = 1 << 1,
        App_Group_3 = 1 << 2,
        App_Group_4 = 1 << 3,
        App_Group_5 = 1 << 4,
        App_Group_6 = 1 << 5,
        App_Group_7 = 1 << 6,
        App_Group_8 = 1 << 7,
        App_Group_9 = 1 << 8,
        App_Group_10 = 1 << 9,
        App_Group_11 = 1 << 10,
        App_Group_12 = 1 << 11,
        App_Group_13 = 1 << 12,
        App_Group_14 = 1 << 13,
        App_Group_15 = 1 << 14,
        App_Group_16 = 1 << 15,
        App_Group_17 = 1 << 16
    }
}
