using Autofac;
using Eltador.AvaloniaTheme;
using Eltador.Gui.WindowManagement;

namespace Eltador.Views.BuildingPerformance
{
    /// <summary>
    /// Window that displays the room list for thermal comfort calculation.
    /// </summary>
    public partial class RoomListWindow : EltadorStoredStateWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoomListWindow"/> class.
        /// </summary>
        public RoomListWindow()
            : base(AvaloniaContext.Current.Resolve<WindowStateStore>())
        {
            // The base window is given a WindowStateStore resolved from the shared Autofac
            // container, which must be set up before this window is created.
            this.InitializeComponent();
        }
    }
}
