/// <summary>
/// Helper enum for size of sprite, use for icon loading.
/// </summary>
public enum SpriteSize
{
	/// <summary>
	/// Large is 0 and is therefore the default size.
	/// </summary>
	Large,
	Small
}
