// The exporters import these namespaces; no type that they use lives there.
namespace logger
{
}

namespace Resources
{
}
