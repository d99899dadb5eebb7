namespace ControlLibrary
{
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Documents;
  using System.Windows.Media;

  /// <summary>
  /// Draws an up or down arrow at the right of a sorted column's header.
  /// </summary>
  public class SortAdorner : Adorner
  {
    static readonly Geometry Up = Geometry.Parse("M 0 4 L 4 0 L 8 4 Z");
    static readonly Geometry Down = Geometry.Parse("M 0 0 L 4 4 L 8 0 Z");

    public ListSortDirection Direction { get; }

    public SortAdorner(UIElement header, ListSortDirection direction) : base(header) =>
      Direction = direction;

    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);
      var size = AdornedElement.RenderSize;
      // Headers narrower than 20 get no arrow, so it never covers their text.
      if (size.Width < 20)
        return;
      // The arrow is 8 wide and 4 high, so on a 100×24 header it starts at (86,10), 6 from the
      // right edge and centred.
      drawingContext.PushTransform(new TranslateTransform(size.Width - 14, (size.Height - 4) / 2));
      drawingContext.DrawGeometry(Brushes.Gray, null, Direction == ListSortDirection.Ascending ? Up : Down);
      drawingContext.Pop();
    }
  }
}
