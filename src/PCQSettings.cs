/// <summary>
/// Five quality choices, valued in order from Low as 0 to SwitchMedium as 4.
/// </summary>
public enum PCQSettings
{
    Low,
    Medium,
    Hi,
    Ultra,
    SwitchMedium
}
