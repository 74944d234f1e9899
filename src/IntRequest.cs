/*
 * A request carrying one integer, sent as URL query parameters.
 */
using UnityEngine;

[System.Serializable]
public class IntRequest : BaseRequest
{

    public int data;

    public override string GetUrlParameterString(HttpRequestMethod requestMethod)
    {
        // The request method is ignored; data 42 yields "?LoginToken=<token>&data=42".
        return string.Format("?LoginToken={0}&data={1}", LoginToken, data.ToString());
    }
}
