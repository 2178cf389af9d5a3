// Namespaces that files of the program import but that hold nothing the program uses.
namespace Scrutinus.Steps
{
}

namespace Scrutinus.Tools
{
}

namespace Scrutinus.MessageDialogs
{
}

namespace Scrutinus.ViewModels.Grid
{
}

namespace Scrutinus.Infrastructure.Extensions
{
}

namespace Scrutinus.Localization.Annotations
{
}

namespace Scrutinus.Reports.Functions
{
}
