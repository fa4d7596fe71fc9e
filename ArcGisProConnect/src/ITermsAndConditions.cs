namespace ArcGis_Pro_Connect
{
    public interface ITermsAndConditions
    {
        bool EnforceTermsAndConditions();
    }
}
