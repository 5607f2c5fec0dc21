namespace AIOSpace
{
    /// <summary>
    /// SController_Physics imports the namespaces AIOSpace and BraneNorExtensionsSpace but uses
    /// nothing from them; a namespace exists in C# only with a type in it, so each gets an empty
    /// marker.
    /// </summary>
    internal static class AIOSpaceMarker
    {
    }
}

namespace BraneNorExtensionsSpace
{
    internal static class BraneNorExtensionsSpaceMarker
    {
    }
}
