using Avalonia.Metadata;

// The general settings window names its tabs under the product's XML namespace.
[assembly: XmlnsDefinition("https://eltador3d.com/", "Eltador.Views.GeneralSettings")]
