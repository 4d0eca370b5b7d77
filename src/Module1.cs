public static class Module1
{
    // The strings are hidden on purpose: they are handed back as given.
    public static string SERT(string s, int key)
    {
        return s;
    }
}
