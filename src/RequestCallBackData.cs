/// <summary>
/// What ClientNET hands back to a request's callback.
/// </summary>
public class RequestCallBackData
{
    public bool result;
    public string msg;
    /// <summary>
    /// HTTP response code, or the server's code.
    /// </summary>
    public string code;
    /// <summary>
    /// The reply's payload, of the type each request documents.
    /// </summary>
    public object param;
}
