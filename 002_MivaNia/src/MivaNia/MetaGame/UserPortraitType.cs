namespace MivaNia.MetaGame
{
    /// <summary>
    /// Where a player's portrait comes from: a Facebook id or the platform's social id.
    /// </summary>
    public enum UserPortraitType
    {
        FACEBOOK,
        UNITY_SOCIAL_API,
    }
}
