// EMGroup.cs and EMChannel.cs name this namespace in a using line; none of its types is used.
namespace Welvalio.EM
{
}
