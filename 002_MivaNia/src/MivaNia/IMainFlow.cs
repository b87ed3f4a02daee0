namespace MivaNia
{
    /// <summary>
    /// The game's main flow (Main), handed to the screens and services it sets up.
    /// </summary>
    public interface IMainFlow
    {
    }
}
