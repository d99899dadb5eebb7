namespace GeoSearch.Tests
{
  using GeoSearch.Properties;
  using Xunit;

  public class SettingsTests
  {
    [Fact]
    public void ConvertPos_TurnsAnOldMainViewIntoAPlacement()
    {
      var settings = new Settings();
      var old = "MainView\n{X=10,Y=20}\n{Width=800, Height=600}\nColum:0,1,2,Width:300,110,110,Sort:";
      // Right and bottom are X+Width and Y+Height: 10+800=810, 20+600=620.
      Assert.Equal("44,0,1,0,0,0,0,10,20,810,620", settings.ConvertPos(old));
      Assert.Equal("Colum:0,1,2,Width:300,110,110,Sort:", settings.ColumInfo);

      // An empty coordinate gives an empty string.
      Assert.Equal(string.Empty, settings.ConvertPos("MainView\n{X=10,Y=}\n{Width=800, Height=600}\nColum:"));
    }
  }
}
