/// <summary>
/// Names HTTP verbs, with NONE at 0, so an unset value differs from GET, which is 1.
/// </summary>
public enum HttpRequestMethod
{
    NONE = 0,
    GET,
    POST,
    PUT,
    DELETE,
}
