/*
 * Defines the shape of a JSON settings document: a list of APIs, each with a name, an application
 * URL and controllers. Each controller has a name, a URL and a dictionary of named routes.
 * JsonPropertyName maps the camelCase JSON keys onto these properties.
 */
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Discovery.Client
{
    public class Settings
    {
        [JsonPropertyName("api")]
        public ApiSettings[] Api { get; set; }
    }

    public class ApiSettings
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("applicationUrl")]
        public string ApplicationUrl { get; set; }

        [JsonPropertyName("controllers")]
        public ControllerSettings[] Controllers { get; set; }
    }

    public class ControllerSettings
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("routes")]
        public Dictionary<string, string> Routes { get; set; }
    }
}
