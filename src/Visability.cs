/// <summary>
/// Two-valued visibility flag; shown is 0 and therefore the default.
/// </summary>
public enum Visability {
  	shown,
    hidden
}
