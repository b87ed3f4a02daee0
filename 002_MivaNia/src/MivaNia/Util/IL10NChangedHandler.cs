namespace MivaNia.Util
{
    /// <summary>
    /// A component that shows localized texts; L10N calls it on every active one when the texts
    /// change.
    /// </summary>
    public interface IL10NChangedHandler
    {
        void LocalizationsChanged();
    }
}
