// Stand-in for outside libraries (DOTween, a store library, an HTTP helper, a data table library, an invoker, TextMesh Pro) that src/ names only in `using` lines.
namespace DG.Tweening
{
}

namespace Stores
{
}

namespace HTTP
{
}

namespace DataTable
{
}

namespace Invoker
{
}

namespace TMPro
{
}
