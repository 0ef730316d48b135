/// <summary>
/// Void callback taking any number of untyped arguments as an object array.
/// </summary>
public delegate void Delegate1(params object[] parameters);
