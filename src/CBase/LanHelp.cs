namespace CBase
{
    /// <summary>
    /// The language of the messages, copied from CsDevManager.iLanguage by CS.Core.System.
    /// </summary>
    public static class LanHelp
    {
        public static int iLanguage = 0;
    }
}
