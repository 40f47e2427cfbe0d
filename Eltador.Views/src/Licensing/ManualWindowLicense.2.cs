/*
 * Holds the manual window licence's product session, which may be null.
 */
using Eltador.License.Services;

namespace Eltador.Views.Licensing;

public partial class ManualWindowLicense
{
	private IProductSession? _session;
}
