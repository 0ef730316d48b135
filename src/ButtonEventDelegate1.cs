/// <summary>
/// Callback shape for a button event carrying one string argument.
/// </summary>
public delegate void ButtonEventDelegate1(string param);
