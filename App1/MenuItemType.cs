namespace App1
{
    /// <summary>
    /// Ids of the menu entries; MenuMaster assigns them to MenuMenuItem.Id, an int.
    /// </summary>
    public static class MenuItemType
    {
        public const int Products = 0;
        public const int Favourites = 1;
        public const int Settings = 2;
        public const int Legal = 3;
        public const int About = 4;
        public const int Feedback = 5;
    }
}
