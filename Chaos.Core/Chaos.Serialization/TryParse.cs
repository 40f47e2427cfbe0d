namespace Chaos.Serialization;

public delegate bool TryParse<T>(string text, out T value);
