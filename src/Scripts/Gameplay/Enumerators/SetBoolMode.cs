/// <summary>
/// Two-way choice between setting a boolean flag true or false.
/// </summary>
public enum SetBoolMode {
    SetTrue,
    SetFalse
  }
