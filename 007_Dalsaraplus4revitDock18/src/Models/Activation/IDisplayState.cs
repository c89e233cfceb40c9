/*
 * Display contract to navigate to a WPF Page, notify, warn with a bool answer, and exit.
 */
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Models.Activation
{
  public interface IDisplayState
  {
    void Navigate(Page page);
    void NotifyUser(object message);
    bool Warn(object message);
    void Exit();
  }
}
