/*
 * Enum with three members, implicitly valued 0, 1 and 2 in declared order.
 */
namespace Dalsara.plus4revitDock18.Views
{
  public enum DocVendor
  {
    ZALTEZA,
    DALDANEX,
    SYMEZA,
  }
}
