/*
 * Enum naming five root locations: a URL, data paths, or current path.
 */
namespace ElleLor.PolyFew.AsImpL
{
    public enum RootPathEnum
    {
        Url,
        DataPath,
        DataPathParent,
        PersistentDataPath,
        CurrentPath
    }
}
