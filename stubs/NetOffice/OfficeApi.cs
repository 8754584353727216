/*
 * Stands in for NetOffice's Office enums (NetOffice.OfficeApi.Enums): only the members that
 * DataAccessLayer's NetOfficeOperations pass.
 */
namespace NetOffice.OfficeApi.Enums
{
    public enum MsoAutomationSecurity
    {
        msoAutomationSecurityForceDisable
    }

    public enum MsoTriState
    {
        msoFalse,
        msoTrue
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal
    }
}
