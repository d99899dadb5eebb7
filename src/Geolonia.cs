/*
 * Loads address rows from a local CSV file into vList, and queries an online address API for a
 * prefecture-to-city index (vIndex) and for the town entries of one area and city. LoadGeolonia
 * maps header columns through the shared static vData table before it reads any rows. GetIndexList
 * and SearchData both fetch text through GetHtml, which turns any download failure into empty
 * text. FindIndex answers only from vIndex, so GetIndexList must fill it first, and neither list
 * is cleared here.
 */
namespace GeoSearch
{
  using Codeplex.Data;
  using ControlLibrary;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Text;
  using System.Threading.Tasks;
  using System.Web;

  public class Geolonia
  {
    public class Data
    {
      public int No { set; get; }
      public string Area { set; get; }
      public string City { set; get; }
      public string Town { set; get; }
      /// <summary>
      /// Joins the three parts with hyphens, so Area "A", City "B" and Town "C" give "A-B-C".
      /// </summary>
      public string local => Area + "-" + City + "-" + Town;
      public double latitude { set; get; }
      public double longitude { set; get; }
      public static int gridType => 2;

      public override string ToString() =>
        $"No:{No} Area:{local} Lat:{latitude} Lon:{longitude}";
    }

    public List<Data> vList { get; private set; } = new List<Data>();

    public class Local
    {
      public string area { get; set; }
      public List<string> city { get; set; }
      public Local() =>
        city = new List<string>();
    }
    public List<Local> vIndex { get; private set; } = new List<Local>();

    /// <summary>
    /// Base address of the online address API; the ApiUrl setting can point it at another server.
    /// </summary>
    public string ApiUrl { get; set; } = "https://geolonia.github.io/japanese-addresses/api";

    public class DataItem
    {
      public string key;
      public int idx;
    }
    /// <summary>
    /// Header names to look for in the CSV, with idx set to the column where each is found.
    /// Positions are fixed by use: 0 becomes No, 1 Area, 2 City, 3 and 4 are joined into Town, 5 is
    /// latitude and 6 is longitude.
    /// </summary>
    static DataItem[] vData = new DataItem[]
    {
      new DataItem{key="都道府県コード",idx=-1},
      new DataItem{key="都道府県名",idx=-1},
      new DataItem{key="市区町村名",idx=-1},
      new DataItem{key="大字町丁目名",idx=-1},
      new DataItem{key="小字・通称名",idx=-1},
      new DataItem{key="緯度",idx=-1},
      new DataItem{key="経度",idx=-1},
    };

    public bool LoadGeolonia(string path,out string msg)
    {
      msg = string.Empty;
      try
      {
        var file = new StreamReader(path, Encoding.UTF8);

        var sp = new char[] { '"' };

        int ci = 0;
        // The first line is the header, and its field count ci is the minimum every later row must
        // reach.
        if (0 <= file.Peek())
        {
          int iCnt = 0;
          var l = file.ReadLine().Split(',');
          ci = l.Length;
          foreach (var c in l)
          {
            foreach (var v in vData)
            {
              if (v.key == c.Trim(sp))
                v.idx = iCnt;
            }
            iCnt++;
          }
        }
        // A key still at -1 means a required column is absent, so the load fails before any row is
        // added.
        foreach (var v in vData)
        {
          if (v.idx < 0)
          {
            file.Close();
            msg = $"項目：{v.key}が見つかりません";
            return false;
          }
        }

        while (0 <= file.Peek())
        {
          var l = file.ReadLine().Split(',');
          // A short row stops the reading, but rows already added stay in vList and the method
          // still returns true, with msg describing the shortfall.
          if (l.Length < ci)
          {
            msg = $"項目数が不足しています\n{l.Length} < {ci}";
            break;
          }
          // Unparsable numbers become 0 rather than rejecting the row, and coordinates use the
          // invariant culture so a dot is the decimal separator.
          if (!int.TryParse(l[vData[0].idx].Trim(sp), out int ino))
            ino = 0;
          //四季の小丁目などは小字・通称名に数字が入るため、項目を付加する
          var tx = $"{l[vData[3].idx].Trim(sp)}{l[vData[4].idx].Trim(sp)}";
          if (!double.TryParse(l[vData[5].idx].Trim(sp), NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude))
            latitude = 0;
          if (!double.TryParse(l[vData[6].idx].Trim(sp), NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            longitude = 0;
          vList.Add(new Data()
          {
            No = ino,
            Area = l[vData[1].idx].Trim(sp),
            City = l[vData[2].idx].Trim(sp),
            Town =tx,
            latitude = latitude,
            longitude = longitude
          });
        }

        file.Close();
      }
      catch (Exception ex)
      {
        msg = ex.Message;
        return false;
      }
      return true;
    }

    public async Task<string> GetHtml(string url)
    {
      string data;
      try
      {
        data = await Libs.GetHtmlData(url);
      }
      catch (Exception)
      {
        data = string.Empty;
      }
      return data;
    }

    public async Task<bool> GetIndexList()
    {
      var data = await GetHtml($"{ApiUrl}/ja.json");
      try
      {
        var dc = new char[] { ',' };
        var sp = new char[] { '"', '{' };
        int pos = 0;
        // Walks text shaped like {"A":["x","y"],"B":["z"]}: the text before each ':', trimmed of
        // quotes and braces, is the area, and the bracketed list after it gives the cities.
        while (pos < data.Length)
        {
          Local item = new Local();

          // _(area) : city
          var n = data.IndexOf(':', pos);
          if (n < 0)
            break;
          item.area = data.Substring(pos, n - pos).Trim(sp);

          //city
          if (!Libs.GetText(out string ll, data.Substring(n), "[", "]"))
            break;
          foreach (var l in ll.Split(dc))
            item.city.Add(l.Trim(sp));


          vIndex.Add(item);

          //next
          pos = data.IndexOf(']', n) + 2;
        }
      }
      catch (Exception)
      {
        return false;
      }
      // A failed download gives empty text, which adds nothing to the index.
      return 0 < vIndex.Count;
    }

    public async Task<List<Data>> SearchData(string area, string city)
    {
      // Both parts are URL-encoded as UTF-8 so that non-ASCII names form a valid request path.
      string encodedArea = HttpUtility.UrlEncode(area, Encoding.UTF8);
      string encodedCity = HttpUtility.UrlEncode(city, Encoding.UTF8);
      string url = $"{ApiUrl}/ja/{encodedArea}/{encodedCity}.json";
      var txt = await GetHtml(url);
      var l = new List<Data>();
      try
      {
        // The response is read as a JSON array, with town and koaza joined into Town while No
        // stays 0. If parsing or a conversion fails, the entries collected so far are returned.
        var json = DynamicJson.Parse(txt);
        foreach (dynamic item in json)
        {
          var dat = new Data()
          {
            Area = area,
            City = city,
            Town = $"{item.town}{item.koaza}",
            latitude = (double)item.lat,
            longitude = (double)item.lng
          };
          l.Add(dat);
        }
      }
      catch (Exception)
      {
        return l;
      }
      return l;
    }

    public bool FindIndex(string area, string city)
    {
      // Only the first entry with a matching area is checked, and names must match exactly.
      var a = vIndex.Find(n => n.area == area);
      return (a == null) ? false : (0 <= a.city.FindIndex(n => n == city));
    }
  }
}
