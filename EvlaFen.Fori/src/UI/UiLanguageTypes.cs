namespace EvlaFen.UI
{
    /// <summary>
    /// The languages the user interface can be shown in.
    /// </summary>
    public enum UiLanguageTypes
    {
        Italian,
        English,
    }
}
