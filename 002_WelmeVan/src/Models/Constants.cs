namespace WelmeVan.Models
{
    public static class Constants
    {
        /// <summary>
        /// Where a plugin or effect package comes from, stored as int in iResourceType: 0 for the
        /// ones built into the program's folder, 1 for the ones found in the app-data folder.
        /// </summary>
        public enum PluginSourceEnum
        {
            Default = 0,
            EffectWallpaper = 1,
        }
    }
}
