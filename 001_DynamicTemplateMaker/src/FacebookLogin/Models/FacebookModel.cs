/*
 * Data classes that Json.NET fills from a Facebook Graph profile response. Json.NET matches
 * properties without a JsonProperty attribute to JSON names case-insensitively, while the
 * attributed ones map snake_case names such as first_name. Members missing from the response keep
 * their defaults, and the request in FacebookServices asks only for id, name and email.
 */
using Newtonsoft.Json;

namespace FacebookLogin.Models
{
    public class FacebookProfile
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public Picture Picture { get; set; }
        public string Locale { get; set; }
        public string Link { get; set; }
        public Cover Cover { get; set; }
        [JsonProperty("age_range")]
        public AgeRange AgeRange { get; set; }
        public Device[] Devices { get; set; }
        [JsonProperty("first_name")]
        public string FirstName { get; set; }
        [JsonProperty("last_name")]
        public string LastName { get; set; }
        public string Gender { get; set; }
        public bool IsVerified { get; set; }
        public string Id { get; set; }
    }

    public class Picture
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public bool IsSilhouette { get; set; }
        public string Url { get; set; }
    }

    public class Cover
    {
        public string Id { get; set; }
        public int OffsetY { get; set; }
        public string Source { get; set; }
    }

    public class AgeRange
    {
        public int Min { get; set; }
    }

    public class Device
    {
        public string Os { get; set; }
    }
}
