/*
 * Maps a preview widget's id, position, size and drag flag to short JSON keys. The Num properties
 * round each coordinate up, so 10.2 becomes 11 and -1.5 becomes -1.
 */
using Newtonsoft.Json;

namespace Brireria.UI.Program.qt;

public class PreviewWidgetRect
{
  [JsonProperty("id")] public string? id { get; set; }

  [JsonProperty("x")] public float x { get; set; }

  [JsonProperty("y")] public float y { get; set; }

  [JsonProperty("w")] public float width { get; set; }

  [JsonProperty("h")] public float height { get; set; }

  [JsonProperty("drag")] public bool isDrag { get; set; }

  public double xNum => Math.Ceiling(x);
  public double yNum => Math.Ceiling(y);
  public double widthNum => Math.Ceiling(width);
  public double heightNum => Math.Ceiling(height);
}
