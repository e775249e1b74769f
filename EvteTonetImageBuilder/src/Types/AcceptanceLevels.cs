namespace EvteTo.net.ImageBuilder.Types
{
    /// <summary>
    /// Acceptance levels, least trusted first; the member names are the strings the engine uses.
    /// </summary>
    public enum AcceptanceLevels
    {
        none,
        community,
        partner,
        accepted,
        certified
    }
}
