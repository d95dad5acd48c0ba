namespace Unicode_Converter.Class
{
    /// <summary>
    /// What this run may do: Access is granted by an activated licence; Garbage turns on the
    /// cleanup rules.
    /// </summary>
    public static class UsrAccess
    {
        public static bool Access { get; set; }
        public static bool Garbage { get; set; }
        public static string ActivationMsg { get; set; }
    }
}
