// Namespaces that existing files name in a using directive and that hold no type.

namespace Belrevo.Lib.DocView
{
}

namespace Belrevo.Lib.VectorUtilities
{
}

namespace Belrevo.Lib.Drawing.Tools
{
}

namespace Belrevo.Lib.Drawing.Shapes
{
}

namespace Belrevo.Lib.Drawing.Bitmaps
{
}

namespace Belrevo.Lib.Drawing.Filters
{
}
