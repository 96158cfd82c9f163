/// <summary>
/// Holds the six values for one virtual dongle activation: template path, serial number, service
/// address and optional proxy address, login and password, which default to empty strings. Every
/// property is assigned only in the constructor, and the activation thread engine unpacks this
/// object from its untyped parameters argument.
/// </summary>
class ActivationParams 
{
    public ActivationParams( string templateRoute, string serialNumber, string serviceURL, string proxyAddress = "", string proxyLogin = "", string proxyPassword = "" )
    {
        TemplateRoute = templateRoute;
        SerialNumber = serialNumber;
        ServiceURL = serviceURL;
        ProxyAddress = proxyAddress;
        ProxyLogin = proxyLogin;
        ProxyPassword = proxyPassword;
    }

    public string TemplateRoute
    {
        get;
        private set;
    }

    public string SerialNumber
    {
        get;        
        private set;
    }

    public string ServiceURL
    {
        get;
        private set;
    }

    public string ProxyAddress
    {
        get;
        private set;
    }

    public string ProxyLogin
    {
        get;
        private set;
    }

    public string ProxyPassword
    {
        get;
        private set;
    }
}
