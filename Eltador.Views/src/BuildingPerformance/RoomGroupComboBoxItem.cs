/*
 * An Avalonia combo box item whose read-only RoomType property always returns null.
 */
using Avalonia.Controls;

namespace Eltador.Views.BuildingPerformance
{
    public class RoomGroupComboBoxItem : ComboBoxItem
    {
        public object RoomType {
            get => null;
        }
    }
}
