/*
 * Base request payload holding a login token; GetDataString serializes its public fields to JSON,
 * and the default URL parameters carry only the token.
 */
using UnityEngine;

[System.Serializable]
public class BaseRequest
{
    public string LoginToken = string.Empty;

    public static string GetDataString(HttpRequestMethod requestMethod, BaseRequest request)
    {
        return JsonUtility.ToJson(request);
    }

    public virtual string GetUrlParameterString(HttpRequestMethod requestMethod)
    {
        return string.Format("?LoginToken={0}", LoginToken);
    }
}
