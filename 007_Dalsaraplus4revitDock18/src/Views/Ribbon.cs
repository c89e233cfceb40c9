/*
 * Builds the add-in's Revit ribbon: it creates the tab if it does not already exist, then adds one
 * panel and three push buttons. The show/hide button is kept in a static field so other code can
 * switch its text and icon later. Button gathers the settings for one PushButtonData and adds it
 * to its panel through CreateButton. ToggleButton adds a second text and icon and swaps between
 * the two sets according to its status or whether the dockable pane is shown. Buttons marked
 * NoDocEnabled get ButtonAlwaysAvailable as their availability class, so Revit enables them even
 * with no document open.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Selnotia.MsiAppInstaller.Models;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Controllers;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// Returning true for every state makes the command available regardless of open documents or
    /// selection.
    /// </summary>
    class ButtonAlwaysAvailable : IExternalCommandAvailability
    {
        bool IExternalCommandAvailability.IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }
    }
    class Ribbon
    {
        /// <summary>
        /// Assigned in CreateRibbon; it stays null if an exception occurs there before the
        /// assignment.
        /// </summary>
        internal static ToggleButton ShowHideDock;

        /// <summary>
        /// Any exception is swallowed by the outer catch, so a failure part way keeps the buttons
        /// added so far and skips the rest.
        /// </summary>
        internal void CreateRibbon(UIControlledApplication uiaApp)
        {
            try
            {
                ConfigAppDomain.SetSmartDockVendorPanelName(Ac.Mui.Localization.GetString("ribbonTabTools4Bim", "TOOLS 4 BIM"));

                // Revit throws if the tab already exists. The existing tab is then used.
                try
                {
                    uiaApp.CreateRibbonTab(Ac.Mui.Localization.GetString("ribbonTabTools4Bim","TOOLS 4 BIM"));
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                }
                // The first argument must match the tab name used above; both come from the same
                // localization key and default.
                var panel = uiaApp.CreateRibbonPanel(Ac.Mui.Localization.GetString("ribbonTabTools4Bim", "TOOLS 4 BIM"), Ac.Mui.Localization.GetString("ribbonPanelTools4Bim","TOOLS 4 BIM"));

                // Constructed with status On, but CreateButton shows the primary text and icon;
                // status-dependent content appears only once SwitchButtonContent runs.
                ShowHideDock = new ToggleButton();
                // NormalMode sets no availability class, so Revit applies its default availability
                // to this button.
                ShowHideDock.ButtonAvailability = ButtonAvailability.NormalMode;
                ShowHideDock.ParentRibbonPanel = panel;
                ShowHideDock.ClassToStart = "Dalsara.plus4revitDock18.Controllers.DockVisibilityController";
                ShowHideDock.ButtonName = "ShowHideDock";
                ShowHideDock.ButtonText = Ac.Mui.Localization.GetString("buttonHideDock", "Hide Dock");
                ShowHideDock.Icon = Properties.Resources.not_show__32x32_;
                ShowHideDock.SecondaryButtonText = Ac.Mui.Localization.GetString("buttonShowDock","Show Dock");
                ShowHideDock.SecondaryIcon = Properties.Resources.show__32x32_;
                ShowHideDock.CreateButton();

                Button OptionsButton = new Button();
                OptionsButton.ParentRibbonPanel = panel;
                OptionsButton.ButtonAvailability = ButtonAvailability.NoDocEnabled;
                OptionsButton.ClassToStart = "Dalsara.plus4revitDock18.Controllers.OptionsFormVisibilityController";
                OptionsButton.ButtonName = "Options";
                OptionsButton.ButtonText = Ac.Mui.Localization.GetString("buttonOptions", "Options");
                OptionsButton.Icon = Properties.Resources.Options_32x32_;
                OptionsButton.CreateButton();

                Button AboutButton = new Button();
                AboutButton.ParentRibbonPanel = panel;
                AboutButton.ButtonAvailability = ButtonAvailability.NoDocEnabled;
                AboutButton.ClassToStart = "Dalsara.plus4revitDock18.Controllers.AboutBoxVisibilityController";
                AboutButton.ButtonName = "About";
                AboutButton.ButtonText = Ac.Mui.Localization.GetString("buttonAbout", "About");
                AboutButton.Icon = Properties.Resources.About_32x32_;
                AboutButton.CreateButton();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Properties only fill fields and nothing reaches Revit until CreateButton, so
        /// ParentRibbonPanel, ButtonName and ClassToStart need to be set before that call.
        /// </summary>
        internal class Button
        {
            [DllImport("gdi32.dll")]
            private static extern bool DeleteObject(IntPtr hObject);

            /// <summary>
            /// Protected so ToggleButton can change its text and images; it is null until
            /// CreateButton runs.
            /// </summary>
            protected RibbonButton icButton;

            private RibbonPanel icParentRibbonPanel;

            private ButtonAvailability icButtonAvailability;

            private string icClassToStart;

            private string icButtonName;

            private string icButtonText;

            private string icToolTipTitle;

            private string icToolTipMessage;

            private System.Drawing.Bitmap icIcon;

            private System.Drawing.Bitmap icTooltipImage;

            internal RibbonPanel ParentRibbonPanel
            {
                get { return icParentRibbonPanel; }
                set { icParentRibbonPanel = value; }
            }
            internal ButtonAvailability ButtonAvailability
            {
                get { return icButtonAvailability; }
                set { icButtonAvailability = value; }
            }
            internal string ClassToStart
            {
                get { return icClassToStart; }
                set { icClassToStart = value; }
            }
            internal string ButtonName
            {
                get { return icButtonName; }
                set { icButtonName = value; }
            }
            internal string ButtonText
            {
                get { return icButtonText; }
                set { icButtonText = value; }
            }
            internal string ToolTipMessage
            {
                get { return icToolTipMessage; }
                set { icToolTipMessage = value; }
            }
            internal string ToolTipTitle
            {
                get { return icToolTipTitle; }
                set { icToolTipTitle = value; }
            }
            internal System.Drawing.Bitmap Icon
            {
                get { return icIcon; }
                set { icIcon = value; }
            }
            internal System.Drawing.Bitmap TooltipImage
            {
                get { return icTooltipImage; }
                set { icTooltipImage = value; }
            }

            internal void CreateButton()
            {

                // Revit runs the type named by ClassToStart from the assembly at
                // ConstantsModel.AssemblyPath, so the string must be the full type name; Revit
                // rejects a button name already used in the panel.
                var pushButtonData = new PushButtonData(
                    icButtonName,
                    icButtonText,
                    ConstantsModel.AssemblyPath.LocalPath,
                    icClassToStart
                    );

                // The same bitmap serves as both the large and the small image, converted twice
                // into separate BitmapSource objects.
                pushButtonData.LargeImage = ConvertFromImage(icIcon);
                pushButtonData.Image = ConvertFromImage(icIcon);

                if (icButtonAvailability == ButtonAvailability.NoDocEnabled)
                {
                    pushButtonData.AvailabilityClassName = typeof(ButtonAlwaysAvailable).FullName;
                }

                // The cast holds because AddItem with a PushButtonData returns a PushButton, which
                // derives from RibbonButton.
                icButton = (RibbonButton)icParentRibbonPanel.AddItem(pushButtonData);
            }

            protected System.Windows.Media.Imaging.BitmapSource ConvertIcon(System.Drawing.Icon Icon)
            {
                // Builds a BitmapSource from the icon handle, sized to the icon's full width and
                // height.
                System.Windows.Media.Imaging.BitmapSource convertedIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(Icon.Handle, new System.Windows.Int32Rect(0, 0, Icon.Width, Icon.Height),
                                                                               System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(Icon.Width, Icon.Height));
                return convertedIcon;
            }

            protected System.Windows.Media.Imaging.BitmapSource ConvertFromImage(System.Drawing.Bitmap Image)
            {

                // GetHbitmap allocates a GDI bitmap that the managed Bitmap does not own; the
                // finally releases it with DeleteObject even if the conversion throws, so repeated
                // icon swaps do not pile up GDI handles.
                IntPtr ip = Image.GetHbitmap();
                try
                {
                    System.Windows.Media.Imaging.BitmapSource convertedImage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                                                                                                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    return convertedImage;
                }
                finally
                {
                    DeleteObject(ip);
                }
            }
        }

        /// <summary>
        /// Status On displays the secondary text and icon, and status Off the primary ones. Each
        /// status change goes through SwitchButtonContent, which writes to icButton and so needs
        /// CreateButton to have run.
        /// </summary>
        internal class ToggleButton : Button
        {
            private ToggleStatus icToggleStatus;

            private string icSecondaryButtonText;
            private System.Drawing.Bitmap icSecondaryIcon;
            internal ToggleButton()
            {
                icToggleStatus = ToggleStatus.On;
            }
            internal ToggleStatus ToggleStatus
            {
                get { return icToggleStatus; }
                set
                {
                    icToggleStatus = value;
                    SwitchButtonContent();
                }
            }
            internal string SecondaryButtonText
            {
                get { return icSecondaryButtonText; }
                set { icSecondaryButtonText = value; }
            }
            internal System.Drawing.Bitmap SecondaryIcon
            {
                get { return icSecondaryIcon; }
                set { icSecondaryIcon = value; }
            }

            /// <summary>
            /// Flips the status, for example from On to Off, after which the button shows
            /// ButtonText and Icon.
            /// </summary>
            internal void Toggle()
            {
                if (icToggleStatus == ToggleStatus.On)
                {
                    icToggleStatus = ToggleStatus.Off;
                    SwitchButtonContent();
                }
                else
                {
                    icToggleStatus = ToggleStatus.On;
                    SwitchButtonContent();
                }
            }

            private void SwitchButtonContent()
            {
                if (icToggleStatus == ToggleStatus.On)
                {
                    icButton.ItemText = icSecondaryButtonText;
                    icButton.LargeImage = ConvertFromImage(icSecondaryIcon);
                    icButton.Image = ConvertFromImage(icSecondaryIcon);
                }
                else
                {
                    icButton.ItemText = this.ButtonText;
                    icButton.LargeImage = ConvertFromImage(this.Icon);
                    icButton.Image = ConvertFromImage(this.Icon);
                }
            }

            /// <summary>
            /// Syncs the status with the pane. When DockController.DockablePane exists and is
            /// shown, the status becomes Off and the primary content appears (the hide text set in
            /// CreateRibbon); otherwise On shows the secondary content. Errors, such as a button
            /// not yet created, are ignored.
            /// </summary>
            internal void ToggleStatusDependentOnDockVisibility()
            {
                try
                {
                    if (DockController.DockablePane != null &&
                        DockController.DockablePane.IsShown())
                    {

                        icToggleStatus = ToggleStatus.Off;
                    }
                    else
                    {

                        icToggleStatus = ToggleStatus.On;
                    }
                    SwitchButtonContent();
                }
                catch
                {
                }

            }

        }

        internal enum ToggleStatus
        {
            On,
            Off
        }

        internal enum ButtonAvailability
        {
            NormalMode,
            /// <summary>
            /// Marks the buttons that CreateButton gives ButtonAlwaysAvailable.
            /// </summary>
            NoDocEnabled
        }
    }


}
