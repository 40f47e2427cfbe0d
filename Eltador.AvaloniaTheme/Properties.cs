using Avalonia.Metadata;

// The views also name this library by the product's XML namespace.
[assembly: XmlnsDefinition("https://eltador3d.com/", "Eltador.AvaloniaTheme")]
