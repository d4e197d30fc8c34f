namespace WelmeVan
{
    /// <summary>
    /// Held by MainVM.analyWebsite; the program declares it and calls nothing on it.
    /// </summary>
    public class AnalyzeWebsit
    {
    }
}
