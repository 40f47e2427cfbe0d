using System.ComponentModel;
using Avalonia.Controls;

namespace Eltador.Views.Collaboration;

public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
{
}
