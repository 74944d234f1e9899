/// <summary>
/// Parameterless callback; the overloads below take one or two typed arguments.
/// </summary>
public delegate void CallBack();
public delegate void CallBack<T>(T arg1);
public delegate void CallBack<T, K>(T arg1, K arg2);
