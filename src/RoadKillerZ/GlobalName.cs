namespace RoadKillerZ
{
    /// <summary>
    /// Names shared across the game's scripts.
    /// </summary>
    public static class GlobalName
    {
        public enum GameType
        {
            SinglePlayer,
            Online
        }
    }
}
