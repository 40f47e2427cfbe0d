using System;

namespace Eltador.Views;

/// <summary>
/// Switches read from the environment at start: each is on when its variable is "1" or "true".
/// </summary>
public static class EnvironmentVariables
{
    /// <summary>Opens the Veras page's developer tools (ELTADOR_VERAS_DEBUG).</summary>
    public static bool VerasDebug { get; } = IsSet("ELTADOR_VERAS_DEBUG");

    /// <summary>The quality assurance mode of the web views and view lists (ELTADOR_QA_MODE).</summary>
    public static bool QaMode { get; } = IsSet("ELTADOR_QA_MODE");

    /// <summary>Hides the generated (AI) materials (CHAOS_DISABLE_GENAI).</summary>
    public static bool ChaosDisableGenAi { get; } = IsSet("CHAOS_DISABLE_GENAI");

    private static bool IsSet(string name) =>
        Environment.GetEnvironmentVariable(name) is { } value
        && (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase));
}
