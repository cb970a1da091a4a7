namespace Ralviro.Crm.Tools
{
    /// <summary>
    /// The levels of a CRM trace entry, from the most to the least verbose; filtering keeps an
    /// entry when its level is at or above the chosen one.
    /// </summary>
    public enum CrmLogLevel
    {
        Verbose,
        Info,
        Warning,
        Error
    }
}
