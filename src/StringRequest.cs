/*
 * Request carrying one string, sent as URL query parameters.
 */
using System;

[Serializable]
public class StringRequest : BaseRequest
{
	public string data;

    public override string GetUrlParameterString(HttpRequestMethod requestMethod)
    {
		// LoginToken comes from the base request. For data "x" the result is
		// "?LoginToken=<token>&data=x".
		return string.Format("?LoginToken={0}&data={1}", LoginToken, data);
    }
}
