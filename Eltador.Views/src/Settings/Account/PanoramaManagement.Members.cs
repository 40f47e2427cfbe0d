/*
 * Exposes the panorama management view model to the control's code-behind.
 */
using Eltador.ViewModels.Uploads;

namespace Eltador.Views.Settings.Account;

public partial class PanoramaManagement
{
  public PanoramaManagementViewModel ViewModel { get; }
}
