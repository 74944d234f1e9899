// Engine stand-in: the operation SendWebRequest returns; it completes on the frame after the HTTP task finishes.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; private set; }

		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			webRequest = request;
		}

		internal override void Update()
		{
			if (webRequest.PollCompletion())
			{
				Complete();
			}
		}
	}
}
