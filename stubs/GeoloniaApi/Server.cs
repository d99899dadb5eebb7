// Stand-in for the online Japanese address API that GeoSearch reads (ja.json and
// ja/{prefecture}/{city}.json), for machines that cannot reach it. It is not that service: it
// computes its answers from a CSV in Geolonia.csv's format and listens on this machine only.
//   dotnet run --project stubs/GeoloniaApi -- src/Geolonia.csv http://127.0.0.1:8080/api/
namespace GeoloniaApi
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Text;
  using System.Text.Encodings.Web;
  using System.Text.Json;
  using System.Threading;
  using System.Threading.Tasks;

  public static class Server
  {
    // Compact, with Japanese written as characters: GeoSearch walks ja.json as text.
    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Main(string[] args)
    {
      if (args.Length != 2)
      {
        Console.Error.WriteLine("usage: GeoloniaApi <Geolonia.csv> <http://127.0.0.1:port/path/>");
        Environment.Exit(2);
      }
      using var listener = Start(args[0], args[1]);
      Console.WriteLine($"listening on {args[1]}");
      Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Serves the API under prefix (it ends with '/') until the listener is closed.
    /// </summary>
    public static HttpListener Start(string csvPath, string prefix)
    {
      var cities = Load(csvPath);
      var index = new OrderedDictionary<string, IEnumerable<string>>(cities.Select(p => KeyValuePair.Create(p.Key, p.Value.Keys.AsEnumerable())));
      string root = new Uri(prefix).AbsolutePath;

      var listener = new HttpListener();
      listener.Prefixes.Add(prefix);
      listener.Start();
      Task.Run(async () =>
      {
        while (listener.IsListening)
        {
          HttpListenerContext context;
          try { context = await listener.GetContextAsync(); }
          catch (Exception) { break; }

          var path = context.Request.Url.AbsolutePath.Substring(root.Length).Split('/').Select(WebUtility.UrlDecode).ToArray();
          object answer = null;
          if (path is ["ja.json"])
            answer = index;
          else if (path is ["ja", var area, var city] && city.EndsWith(".json")
            && cities.TryGetValue(area, out var towns) && towns.TryGetValue(city[..^5], out var list))
            answer = list;

          var response = context.Response;
          response.StatusCode = answer == null ? 404 : 200;
          if (answer != null)
          {
            var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, Options));
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(body);
          }
          response.Close();
        }
      });
      return listener;
    }

    /// <summary>
    /// Prefecture → city → towns, in file order.
    /// </summary>
    static OrderedDictionary<string, OrderedDictionary<string, List<Town>>> Load(string csvPath)
    {
      var lines = File.ReadAllLines(csvPath, Encoding.UTF8);
      var head = Fields(lines[0]).ToList();
      int area = head.IndexOf("都道府県名"), city = head.IndexOf("市区町村名"), town = head.IndexOf("大字町丁目名"),
        koaza = head.IndexOf("小字・通称名"), lat = head.IndexOf("緯度"), lng = head.IndexOf("経度");

      var cities = new OrderedDictionary<string, OrderedDictionary<string, List<Town>>>();
      foreach (var line in lines.Skip(1).Where(l => l.Length > 0))
      {
        var f = Fields(line);
        if (!cities.TryGetValue(f[area], out var towns))
          cities.Add(f[area], towns = new OrderedDictionary<string, List<Town>>());
        if (!towns.TryGetValue(f[city], out var list))
          towns.Add(f[city], list = new List<Town>());
        list.Add(new Town(f[town], f[koaza], double.Parse(f[lat], CultureInfo.InvariantCulture), double.Parse(f[lng], CultureInfo.InvariantCulture)));
      }
      return cities;
    }

    static string[] Fields(string line) =>
      line.Split(',').Select(v => v.Trim('"')).ToArray();

    record Town(string town, string koaza, double lat, double lng);
  }
}
