/*
 * Orders upload-management project view models by Name through the supplied alphanumerical
 * comparer, and gives the same ordering through both the generic and the non-generic comparer
 * interfaces.
 */
using System.Collections;
using System.Collections.Generic;
using Eltador.Comparers;
using Eltador.ViewModels.Uploads;

namespace Eltador.Views.Settings.Account;

public class ProjectViewModelComparer : IComparer<UploadManagementProjectViewModel>, IComparer
{
	private readonly AlphaNumericalComparer _nameComparer;

	public ProjectViewModelComparer(AlphaNumericalComparer nameComparer)
	{
		_nameComparer = nameComparer;
	}

	public int Compare(UploadManagementProjectViewModel? x, UploadManagementProjectViewModel? y)
	{
		// A null item throws here because Name is read without a null check.
		return _nameComparer.Compare(x!.Name, y!.Name);
	}

	#region IComparer Members

	int IComparer.Compare(object? x, object? y)
	{
		// An object of any other type fails this cast with InvalidCastException.
		return Compare((UploadManagementProjectViewModel)x!, (UploadManagementProjectViewModel)y!);
	}

	#endregion
}
