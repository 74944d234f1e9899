/*
 * Builds the editor's piece palette. Awake loads every piece asset from the track resource folder
 * and keeps only those marked available in the editor. Start then spawns one button per kept piece
 * under this object. Unity runs Awake before Start, so the list is filled before any buttons are
 * made.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PiecePalette : MonoBehaviour
{
    public PiecePaletteButton ButtonPrefab;

    List<Piece> Palette;

    void Awake()
    {
        Palette = new List<Piece>();
        Piece[] pieces = URResources.LoadAll<Piece>(ResourceType.IP_SPECIFIC, "Track Data/Pieces");
        for (int i = 0; i < pieces.Length; ++i)
        {
            if(pieces[i].AvailableInEditor)
            {
                Palette.Add(pieces[i]);
            }
        }
    }

    // Use this for initialization
    void Start ()
    {
	    for(int i = 0; i < Palette.Count; ++i)
        {
            PiecePaletteButton newButton = UnityEngine.Object.Instantiate(ButtonPrefab);
            // Passing false keeps the prefab's local values relative to the palette instead of
            // preserving its world placement.
            newButton.transform.SetParent(transform, false);
            // Scale is reset after parenting so every button shows at unit size.
            newButton.transform.localScale = Vector3.one;
            newButton.SetText(Palette[i].name);
            newButton.Source = Palette[i];
            newButton.name = "Palette Button";
        }
    }
}
