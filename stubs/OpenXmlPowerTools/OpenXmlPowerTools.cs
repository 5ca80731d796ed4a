// Replacement for the OpenXmlPowerTools library, written for this project.
// The program only imports the namespace (LinkObjects.UgoPorts.cs: `using OpenXmlPowerTools;`) and calls
// nothing from it, so this assembly declares the namespace and nothing more.
namespace OpenXmlPowerTools
{
    internal static class NamespaceDeclaration
    {
    }
}
