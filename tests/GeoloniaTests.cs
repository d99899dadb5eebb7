namespace GeoSearch.Tests
{
  using System;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading.Tasks;
  using Xunit;

  public class GeoloniaLoadTests
  {
    /// <summary>
    /// The CSV is expected beside the test binary.
    /// </summary>
    internal static readonly string CsvPath = Path.Combine(AppContext.BaseDirectory, "Geolonia.csv");

    /// <summary>
    /// The column indexes are static and outlive a load, so the missing-column case runs before
    /// the loads that find every column.
    /// </summary>
    [Fact]
    public void LoadGeolonia_ReadsTheCsvAsStartupDoes()
    {
      var header = File.ReadLines(CsvPath).First();
      var noLatitude = Path.GetTempFileName();
      // Renaming the latitude column leaves a header lacking only that column.
      File.WriteAllText(noLatitude, header.Replace("\"緯度\"", "\"lat\"") + "\n");
      Assert.False(new Geolonia().LoadGeolonia(noLatitude, out string msg));
      Assert.Equal("項目：緯度が見つかりません", msg);

      // The file's decimal points hold in a culture that writes decimal commas.
      var culture = CultureInfo.CurrentCulture;
      // With decimal commas, a culture-sensitive parse would misread 43.058817, so this checks the
      // load ignores the current culture.
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      var geo = new Geolonia();
      Assert.True(geo.LoadGeolonia(CsvPath, out msg));
      Assert.Equal(string.Empty, msg);
      Assert.Equal(File.ReadLines(CsvPath).Count() - 1, geo.vList.Count);
      var row = geo.vList.Single(n => n.Town == "南一条西四丁目");
      Assert.Equal((1, "北海道", "札幌市中央区", 43.058817, 141.350963),
        (row.No, row.Area, row.City, row.latitude, row.longitude));
      CultureInfo.CurrentCulture = culture;

      var shortRow = Path.GetTempFileName();
      var rows = File.ReadLines(CsvPath).Take(3).ToList();
      // A short row ends the load: the row before it is kept, the one after is dropped, and the
      // load still reports success.
      File.WriteAllLines(shortRow, new[] { rows[0], rows[1], "\"13\",\"東京都\"", rows[2] });
      geo = new Geolonia();
      Assert.True(geo.LoadGeolonia(shortRow, out msg));
      Assert.StartsWith("項目数が不足しています", msg);
      Assert.Single(geo.vList);
    }
  }

  /// <summary>
  /// The online search, against the stand-in API serving the shipped Geolonia.csv.
  /// </summary>
  public class GeoloniaApiTests : IDisposable
  {
    readonly HttpListener _Server;
    readonly Geolonia _Geo = new Geolonia();

    public GeoloniaApiTests()
    {
      // Port 0 lets the system choose a free port, released again for the HTTP listener.
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      int port = ((IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      // HttpListener prefixes must end in "/", while ApiUrl is given without it.
      _Server = GeoloniaApi.Server.Start(GeoloniaLoadTests.CsvPath, $"http://127.0.0.1:{port}/api/");
      _Geo.ApiUrl = $"http://127.0.0.1:{port}/api";
    }

    public void Dispose() =>
      _Server.Close();

    [Fact]
    public async Task GetIndexList_ListsEachPrefectureWithItsCities()
    {
      Assert.True(await _Geo.GetIndexList());
      // The shipped CSV holds exactly these two prefectures, in this order.
      Assert.Equal(new[] { "北海道", "東京都" }, _Geo.vIndex.Select(n => n.area));
      Assert.Equal(new[] { "千代田区", "港区" }, _Geo.vIndex[1].city);
      Assert.True(_Geo.FindIndex("東京都", "港区"));
      Assert.False(_Geo.FindIndex("東京都", "札幌市中央区"));
      Assert.False(_Geo.FindIndex("大阪府", "北区"));
    }

    [Fact]
    public async Task SearchData_GivesTheCitysTowns()
    {
      var towns = await _Geo.SearchData("北海道", "札幌市中央区");
      Assert.Equal(6, towns.Count);
      var town = towns.Single(n => n.Town == "大通西一丁目");
      Assert.Equal(("北海道", "札幌市中央区", 43.059568, 141.354506), (town.Area, town.City, town.latitude, town.longitude));

      // A city with no rows gives an empty list, not a failure.
      Assert.Empty(await _Geo.SearchData("北海道", "函館市"));
    }
  }
}
