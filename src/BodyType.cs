/// <summary>
/// Three body kinds, implicitly numbered 0 to 2.
/// </summary>
public enum BodyType
{
	Male,
	Female,
	Mermaid
}
