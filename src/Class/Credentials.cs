/*
 * Turns a JSON reply into an object whose Status and FirstName come from the matching JSON keys;
 * keys it lacks stay null.
 */
using Newtonsoft.Json;

namespace Unicode_Converter.Class
{
    /// <summary>
    /// The licence server's reply.
    /// </summary>
    public class Credentials
    {
        public string Status { get; set; }
        public string FirstName { get; set; }

        public static Credentials FromJson(string json) => JsonConvert.DeserializeObject<Credentials>(json);
    }
}
