/*
 * Keeps the application's settings in one shared instance and persists them as indented XML in
 * GeoSearch.xml under App.WorkPath. LoadSetting records the file's write time and reads every
 * known element. SaveSetting writes the values back, but skips the save when the file's write time
 * no longer matches the recorded one, so a file rewritten since then is left as it is. Files whose
 * Version is below 18 get MainWindow rebuilt from the older MainView text by ConvertPos.
 */
namespace GeoSearch.Properties
{
  using System;
  using System.IO;
  using System.Text.RegularExpressions;
  using System.Xml;
  using ControlLibrary;

  sealed class Settings : ViewModelBase
  {
    private const string _strFileName = "GeoSearch.xml";
    /// <summary>
    /// Write time of the settings file as of the last load or successful save, which SaveSetting
    /// compares against.
    /// </summary>
    private DateTime SettingTime;
    /// <summary>
    /// Stays 0 when the file has no Version element, which makes LoadSetting run the old-format
    /// conversion.
    /// </summary>
    private int Version = 0;

    private static Settings defaultInstance = new Settings();

    //--------------------------------------------------
    //  プロパティ
    //--------------------------------------------------

    public static Settings Default
    {
      get => defaultInstance;
    }

    public string MainView { get; set; } = string.Empty;

    /// <summary>
    /// MainWindow
    /// </summary>
    public string MainWindow { get; set; } = string.Empty;
    /// <summary>
    /// ColumInfo
    /// </summary>
    public string ColumInfo { get; set; } = string.Empty;
    /// <summary>
    /// Area
    /// </summary>
    public string Area { get; set; } = string.Empty;
    /// <summary>
    /// City
    /// </summary>
    public string City { get; set; } = string.Empty;
    /// <summary>
    /// Town
    /// </summary>
    public string Town { get; set; } = string.Empty;
    /// <summary>
    /// Towns
    /// </summary>
    public string Towns { get; set; } = string.Empty;
    /// <summary>
    /// ApiUrl: the address API's base address; empty keeps Geolonia's own
    /// </summary>
    public string ApiUrl { get; set; } = string.Empty;

    //--------------------------------------------------
    //  ファイル最終更新時間
    //--------------------------------------------------
    private bool FileTimeCheck(string file)
    {
      // A missing file or an unreadable time counts as unchanged, so saving goes ahead.
      if (System.IO.File.Exists(file))
      {
        try
        {
          return SettingTime != System.IO.File.GetLastWriteTime(file);
        }
        catch { }
      }
      return false;
    }

    //--------------------------------------------------
    //  セーブ
    //--------------------------------------------------
    /// <summary>
    /// セーブ実行関数
    /// </summary>
    public void SaveSetting()
    {
      var pathFileName = Path.Combine(App.WorkPath, _strFileName);

      //---------- 時間差は読み直してマージするため、いったんセーブを中止する ----------
      if (FileTimeCheck(pathFileName))
        return;

      var option = new XmlWriterSettings() { Indent = true, IndentChars = "    " };

      try
      {
        //---------- パラメータ保存 ----------
        using (XmlWriter writer = XmlWriter.Create(pathFileName, option))
        {
          writer.WriteStartElement("Settings");
          //      <Version>
          writer.WriteElementString("Version", $"{App.VerInfo.VersionNum}");
          //      <MainWindow>
          writer.WriteElementString("MainWindow", MainWindow);
          //      <ColumInfo>
          writer.WriteElementString("ColumInfo", ColumInfo);
          //      <Area>
          writer.WriteElementString("Area", Area);
          //      <City>
          writer.WriteElementString("City", City);
          //      <Town>
          writer.WriteElementString("Town", Town);
          //      <Towns>
          writer.WriteElementString("Towns", Towns);       
          //      <ApiUrl>
          writer.WriteElementString("ApiUrl", ApiUrl);
          //----- End of Xml -----
          writer.WriteEndElement();        
        }
        // Updated only after the writer has closed the file, so the next save compares against
        // this write. A failed write keeps the old time and is ignored.
        SettingTime = System.IO.File.GetLastWriteTime(pathFileName);
      }
      catch (Exception)
      {
      }
    }

    //--------------------------------------------------
    //  ロード
    //--------------------------------------------------
    public void LoadSetting()
    {
      var pathFileName = Path.Combine(App.WorkPath, _strFileName);
      try
      {
        // Taken before reading, so a file that fails to load is still overwritten by the next save.
        SettingTime = System.IO.File.GetLastWriteTime(pathFileName);
        using (XmlReader reader = XmlReader.Create(pathFileName))
        {
          // The outer loop hands the first element, the Settings root, to GetSettings, which
          // consumes everything up to its closing tag.
          while (reader.Read())
          {
            if (reader.NodeType == XmlNodeType.Element)
              GetSettings(reader);
          }
        }
      }
      catch
      {
        // A missing or malformed file keeps the defaults and skips the conversion below.
        return;
      }

      //旧バージョン対応
      if (Version < 18)
        MainWindow = ConvertPos(MainView);
    }

    /// <summary>
    /// 設定読み込み
    /// </summary>
    /// <param name="reader"></param>
    private void GetSettings(XmlReader reader)
    {
      while (reader.Read())
      {
        // Stops at the closing Settings tag, and elements with unknown names fall through the
        // switch and are ignored.
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Settings")
          break;

        if (reader.NodeType == XmlNodeType.Element)
        {
          switch (reader.Name)
          {
            case "Version":
              Version = Libs.CheckValue(reader.ReadString(), Version); break;
            case "MainView":
              MainView = Libs.CheckValue(reader.ReadString(), MainView); break;
            case "MainWindow":
              MainWindow = Libs.CheckValue(reader.ReadString(), MainWindow); break;
            case "ColumInfo":
              ColumInfo = Libs.CheckValue(reader.ReadString(), ColumInfo); break;
            case "Area":
              Area = Libs.CheckValue(reader.ReadString(), Area); break;
            case "City":
              City = Libs.CheckValue(reader.ReadString(), City); break;
            case "Town":
              Town = Libs.CheckValue(reader.ReadString(), Town); break;
            case "Towns":
              Towns = Libs.CheckValue(reader.ReadString(), Towns); break;
            case "ApiUrl":
              ApiUrl = Libs.CheckValue(reader.ReadString(), ApiUrl); break;
          }
        }
      }
    }

    //==============================================================================
    //  過去バージョンのウィンドウ位置情報を変換する
    //==============================================================================
    /// <summary>
    /// 旧バージョン対応
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string ConvertPos(string data)
    {
      var txts = data.Split('\n');
      if (txts.Length < 3)
        return string.Empty;

      // Any parse failure, such as a missing Y value, gives an empty result instead of an
      // exception.
      try
      {
        //---------- WindowPlacementに変換 ----------
        var wp = new WINDOWPLACEMENT();
        wp.Init(0);
        wp.flags = 0;
        wp.showCmd = 1;

        // For example, "{X=10,Y=20}" becomes "10,20", and "{Width=300, Height=200}" becomes
        // "300,200" once the space is removed, giving left 10, top 20, right 310 and bottom 220.
        var pps = Regex.Replace(txts[1], "{X=|Y=|}", string.Empty).Split(',');
        wp.rcNormalPosition_left = int.Parse(pps[0]);
        wp.rcNormalPosition_top = int.Parse(pps[1]);
        var szs = Regex.Replace(txts[2], "{Width=|Height=| |}", string.Empty).Split(',');
        wp.rcNormalPosition_right = wp.rcNormalPosition_left + int.Parse(szs[0]);
        wp.rcNormalPosition_bottom = wp.rcNormalPosition_top + int.Parse(szs[1]);

        if (wp.IsEmpty())
          return string.Empty;

        //---------- 列幅の情報を残す ----------
        var idx = data.IndexOf("Colum:");
        // Everything from "Colum:" to the end of the text is kept as ColumInfo.
        if (0 <= idx)
          ColumInfo = data.Substring(idx);
        return wp.ToCsvString();
      }
      catch
      {
        return string.Empty;
      }
    }

  }//Settings
}
