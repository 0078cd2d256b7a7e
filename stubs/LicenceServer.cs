// Stand-in for the maker's licence and registration server, which cannot be reached from here.
// It is compiled into the library and always refuses: it holds no key and checks nothing.

/// <summary>
/// Answers every request with a refusal that names the request and its arguments.
/// </summary>
internal static class LicenceServer
{
    internal static string Ask(string request, params string[] args)
    {
        return "Refused by the licence server stand-in: " + request + "(" + string.Join(", ", args) + ")";
    }
}
