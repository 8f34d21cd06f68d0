// Stand-ins for UnityEngine.Serialization and UnityEngine.Assertions: the scripts import these
// namespaces and call nothing in them.
namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
