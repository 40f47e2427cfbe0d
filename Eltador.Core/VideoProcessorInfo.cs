namespace Eltador.SystemInformation;

/// <summary>A graphics card as the operating system lists it; the driver date reads yyyyMMdd….</summary>
public partial record VideoProcessorInfo(string VideoProcessor, string? DriverDate);
