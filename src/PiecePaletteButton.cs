/*
 * On click, spawns a new piece of the button's Source type in the first track container, at the
 * camera's position, and makes it the selected piece.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class PiecePaletteButton : MonoBehaviour, IPointerClickHandler
{
    public Piece Source;

    private Camera cachedMainCamera;
    private void OnEnable()
    {
        // Camera.main is looked up once per enable rather than on every click.
        cachedMainCamera = Camera.main;
    }

    public void SetText(string text)
    {
        GetComponentInChildren<Text>().text = text;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Converts the camera's world position into the container's local space, so the result is
        // local despite the variable's name.
        Vector3 worldPosition = SingleSceneSingleton<TrackManager>.Instance.trackContainers[0].transform.worldToLocalMatrix.MultiplyPoint3x4(cachedMainCamera.transform.position);
        // Flattening z places the piece on the container's z = 0 plane.
        worldPosition.z = 0;
        PieceData data = new PieceData(Source.name, worldPosition, Quaternion.identity, Vector3.one, -1);
        Piece newPiece = SingleSceneSingleton<TrackManager>.Instance.SpawnBuildingBlockEditor(data, SingleSceneSingleton<TrackManager>.Instance.trackContainers[0].transform);
        Piece.Selected = newPiece;
    }
}
