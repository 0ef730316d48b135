/// <summary>
/// Parameterless void callback type, with no arguments and no result.
/// </summary>
public delegate void Delegate0();
