/*
 * Holds application details in static fields set by the constructor; VApp hands the name, key and
 * SKU with a trial day count to rab.hit and returns its answer.
 */
using khoj;

public sealed class CApp
{
    private static string applicationName = "";
    private static string applicationKey = "";
    private static string applicationVersion = "";
    private static uint appSku = 0;

    /// <summary>
    /// The fields are static, so constructing another CApp overwrites the values that every
    /// instance reads.
    /// </summary>
    public CApp(string appName, string appKey, string appVersion, uint sku)
    {
        applicationName = appName;
        applicationKey = appKey;
        applicationVersion = appVersion;
        appSku = sku;
    }

    public bool VApp(int nTrialDays)
    {
        // Copy The Names Provided By The Constructor Over
        string m_szAppName = applicationName;
        string m_szAppKey = applicationKey;

        rab hitch = new rab(m_szAppName, m_szAppKey, appSku);

        bool bReturn = hitch.hit(nTrialDays);

        return bReturn;
    }
}
//*** end of file ***
