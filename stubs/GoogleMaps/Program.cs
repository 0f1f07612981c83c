// Stand-in for Google's Maps servers, which cannot be reached from here. Started with
// --urls http://127.0.0.1:PORT, it answers the geocoding API (/maps/api/geocode/json) from the
// small gazetteer in gazetteer.txt, in the shape and with the statuses Google gives, and serves
// maps.js (/maps/api/js), a small google.maps stand-in with only what StoreLocator.ascx calls.
using System.Globalization;
using System.Text.RegularExpressions;

var app = WebApplication.Create(args);

// One place a line: postal code or city|latitude|longitude|formatted address; postal codes first.
var gazetteer = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "gazetteer.txt"))
    .Where(line => line.Length > 0 && !line.StartsWith('#'))
    .Select(line => line.Split('|'))
    .ToList();

app.MapGet("/maps/api/geocode/json", (HttpRequest request) =>
{
    string key = request.Query["key"];
    string address = request.Query["address"];
    if (String.IsNullOrEmpty(key))
    {
        return Results.Json(new
        {
            error_message = "You must use an API key to authenticate each request to Google Maps Platform APIs.",
            results = Array.Empty<object>(),
            status = "REQUEST_DENIED",
        });
    }
    string[] place = gazetteer.FirstOrDefault(p =>
        Regex.IsMatch(address ?? "", @"(^|[\s,])" + Regex.Escape(p[0]) + @"($|[\s,])", RegexOptions.IgnoreCase));
    if (place == null)
    {
        return Results.Json(new { results = Array.Empty<object>(), status = "ZERO_RESULTS" });
    }
    var location = new
    {
        lat = Double.Parse(place[1], CultureInfo.InvariantCulture),
        lng = Double.Parse(place[2], CultureInfo.InvariantCulture),
    };
    return Results.Json(new
    {
        results = new[] { new { formatted_address = place[3], geometry = new { location, location_type = "APPROXIMATE" } } },
        status = "OK",
    });
});

app.MapGet("/maps/api/js", () => Results.File(Path.Combine(AppContext.BaseDirectory, "maps.js"), "text/javascript"));

app.Run();
