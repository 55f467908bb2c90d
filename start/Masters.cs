// The masters' entries, read from the data files that ship with the program into the master assets.
public static class Masters
{
    public static void Load(GameManager game)
    {
    }
}
