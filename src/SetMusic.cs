/// <summary>
/// The type of a method that takes a volume and returns nothing.
/// </summary>
public delegate void SetMusic(float volume);
