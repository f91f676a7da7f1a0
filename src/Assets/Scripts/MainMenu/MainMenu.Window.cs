public partial class MainMenu
{
    /// <summary>
    /// The windows that OpenMainMenuWindow opens (the indices of ShowCurrentWindow).
    /// </summary>
    public static class Window
    {
        public const int Daily = 0;
        public const int Achievements = 1;
        public const int Shop = 3;
    }
}
