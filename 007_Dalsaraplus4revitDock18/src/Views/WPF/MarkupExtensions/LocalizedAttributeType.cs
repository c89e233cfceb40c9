/*
 * Two-member enum where Current is 0 and AcMsiAppInstaller is 1 by default.
 */
namespace Dalsara.plus4revitDock18.Views.WPF.MarkupExtensions
{
    public enum LocalizedAttributeType
    {
        Current,
        AcMsiAppInstaller
    }
}
