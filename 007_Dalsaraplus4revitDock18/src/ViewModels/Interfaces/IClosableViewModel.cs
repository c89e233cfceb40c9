/*
 * Contract for view models that raise a Close event carrying a bool value.
 */
using System;

namespace Dalsara.plus4revitDock18.ViewModels.Interfaces
{
  public interface IClosableViewModel
  {
    event Action<bool> Close;
  }
}
