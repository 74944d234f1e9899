// Stand-in for the publisher SDK's platform implementation base (SelriNex.Unity.Base.Implementations): the banner placement values it declares.
namespace SelriNex.Unity.Base.Implementations
{
	/// <summary>
	/// Base of the SDK's platform implementations; the game uses only its banner values.
	/// </summary>
	public abstract class DaltavikUnityImplementationBase
	{
		/// <summary>
		/// Edge of the screen a banner is placed on.
		/// </summary>
		public enum BannerPosition
		{
			TOP,
			BOTTOM
		}

		/// <summary>
		/// Size of a banner; a smart banner takes the screen's width.
		/// </summary>
		public enum BannerAdSize
		{
			SMART_BANNER
		}
	}
}
