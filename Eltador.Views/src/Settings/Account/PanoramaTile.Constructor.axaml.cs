/*
 * Constructs the tile control and loads the content defined in its markup.
 */
using Avalonia.Controls;

namespace Eltador.Views.Settings.Account
{
    public partial class PanoramaTile : UserControl
    {
        #region Constructor

        public PanoramaTile()
        {
            // Loads the paired AXAML markup, so child controls only exist after this call.
            InitializeComponent();
        }

        #endregion // Constructor
    }
}
