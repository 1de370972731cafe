/*
 * Empty parameter type that GetImages requires as the PowerPoint conversion marker.
 */
using Brireria.Base.Utils.Helper.Office;

namespace Brireria.Base.Utils.Helper.Office.PPT;

public class PptConversionParameters : IOfficeConversionParameters
{
}
