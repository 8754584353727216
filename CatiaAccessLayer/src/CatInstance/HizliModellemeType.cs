/*
 * Defines four named enum values; CatPowerCopy is zero, so it is the default.
 */
namespace CatiaAccessLayer.CatInstance
{
    public enum HizliModellemeType
    {
        CatPowerCopy,
        CatMacro,
        WinExecutable,
        PartDesign
    }
}
