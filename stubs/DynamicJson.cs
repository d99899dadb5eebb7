// Stand-in for Codeplex.Data.DynamicJson, which the package registry does not serve. It holds only
// what Geolonia.SearchData uses and hands the parsing on to System.Text.Json.
namespace Codeplex.Data
{
  using System;
  using System.Collections;
  using System.Dynamic;
  using System.Linq;
  using System.Text.Json;

  /// <summary>
  /// A JSON object or array seen through dynamic: an object gives its members by name, an array is
  /// walked with foreach. Strings, numbers and booleans come out as string, double and bool.
  /// </summary>
  public class DynamicJson : DynamicObject
  {
    private readonly JsonElement _Element;

    private DynamicJson(JsonElement element) =>
      _Element = element;

    public static dynamic Parse(string json) =>
      ToValue(JsonDocument.Parse(json).RootElement);

    static object ToValue(JsonElement element) =>
      element.ValueKind switch
      {
        JsonValueKind.String => element.GetString(),
        JsonValueKind.Number => element.GetDouble(),
        JsonValueKind.True => true,
        JsonValueKind.False => false,
        JsonValueKind.Null => null,
        _ => new DynamicJson(element),
      };

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
      result = null;
      if (_Element.ValueKind != JsonValueKind.Object || !_Element.TryGetProperty(binder.Name, out var value))
        return false;
      result = ToValue(value);
      return true;
    }

    public override bool TryConvert(ConvertBinder binder, out object result)
    {
      result = null;
      if (_Element.ValueKind != JsonValueKind.Array || !binder.Type.IsAssignableFrom(typeof(IEnumerable)))
        return false;
      result = _Element.EnumerateArray().Select(ToValue).ToList();
      return true;
    }
  }
}
