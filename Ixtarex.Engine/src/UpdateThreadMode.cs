namespace Ixtarex.Engine
{
  /// <summary>Parallel Processing Mode of Engine Characters and Modules.</summary>
  public enum UpdateThreadMode
  {
    /// <summary>
    /// Zero value, so default or unset fields mean None.
    /// </summary>
    None,
    Serial,
    Partial,
    Full,
  }
}
