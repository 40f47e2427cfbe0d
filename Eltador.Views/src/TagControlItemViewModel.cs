/*
 * Holds the text, image and count shown for one tag item and raises change notifications.
 * DisplayCount shows "(3)" for a count of "3" and nothing for 1, 0, null or non-numbers.
 */
using Avalonia.Media.Imaging;

using Eltador;

namespace Eltador.Views;

public class TagControlItemViewModel : ObservableObject
{
  private string _text;
  private Bitmap _image;
  private string _count;


  public string Text
  {
    get => _text;
    set => SetProperty(ref _text, value);
  }

  public Bitmap Image
  {
    get => _image;
    set => SetProperty(ref _image, value);
  }

  public string Count
  {
    get => _count;
    set
    {
      if (SetProperty(ref _count, value))
        RaisePropertyChanged(nameof(DisplayCount));
    }
  }

  public string DisplayCount => int.TryParse(Count, out var numCount) && numCount > 1 ? $"({numCount})" : string.Empty;

}
