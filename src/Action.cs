/// <summary>
/// Each member has an explicit integer value, from none = 0 through win = 4.
/// </summary>
public enum Action
{
    none = 0,
    shot = 1,
    skip = 2,
    surrender = 3,
    win = 4,
}
