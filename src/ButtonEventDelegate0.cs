/// <summary>
/// Callback shape for a button event that passes no arguments.
/// </summary>
public delegate void ButtonEventDelegate0();
