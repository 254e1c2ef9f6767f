/// <summary>
/// What the game keeps between scenes. Level is the level being played; whoever loads a level sets it.
/// </summary>
public class Preferences
{
    public static readonly Preferences Instance = new Preferences();

    public int Level;
}
