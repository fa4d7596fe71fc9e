/*
 * Exposes the install path, app-data path, add-in version and ArcGIS version as strings.
 */
namespace ArcGis_Pro_Connect
{
    public interface IApplicationInfo
    {
        string GetInstallationPath();
        string GetJallenexAppDataPath();
        string GetAddInVersion();
        string GetArcGisVersion();
    }
}
