// Stand-in for the Tapjoy offerwall handler (TapjoyOfferwallHandler): asks the Tapjoy connection for the offerwall, which answers "no content" on the next frame, so nothing opens.
using System.Collections;
using UnityEngine;

/// <summary>
/// Requests the offerwall and opens it when it has content. The answer comes on the next frame.
/// </summary>
public class TapjoyOfferwallHandler : MonoBehaviour
{
	/// <summary>
	/// Whether a request is waiting for its answer.
	/// </summary>
	public bool IsRequesting { get; private set; }

	/// <summary>
	/// Requests the offerwall for the given reason and opens it if it has content. A request made
	/// while one is waiting is ignored.
	/// </summary>
	public void RequestAndOpenOfferwall(string reason)
	{
		if (IsRequesting)
		{
			Debug.Log("[Tapjoy] Offerwall request (" + reason + ") ignored: one is already waiting");
			return;
		}
		IsRequesting = true;
		if (isActiveAndEnabled)
		{
			StartCoroutine(AnswerNextFrame(reason));
		}
		else
		{
			Answer(reason);
		}
	}

	private IEnumerator AnswerNextFrame(string reason)
	{
		yield return null;
		Answer(reason);
	}

	private void Answer(string reason)
	{
		IsRequesting = false;
		TapjoyWrapper wrapper = FindObjectOfType<TapjoyWrapper>();
		if (wrapper == null)
		{
			Debug.Log("[Tapjoy] Offerwall request (" + reason + "): Tapjoy is not connected");
			return;
		}
		wrapper.RequestOfferwallContent(reason);
	}
}
