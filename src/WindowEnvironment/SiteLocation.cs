namespace WindowEnvironment
{
    /// <summary>
    /// One site location the window offers; Name is what the combo box shows and selects.
    /// </summary>
    public class SiteLocation
    {
        public string Name { get; set; }
    }
}
