/*
 * Names navigation targets: world map, ride and character selection, store, level creator screens
 * and daily challenge, with None at 0.
 */
using UnityEngine;


public enum NavigateToType
{
    None,
    Worldmap,
    Worldmap_From_Game,
    Select_Ride,
    Select_Ride_FromPopup,
    Select_Character,
    Store,
    LevelCreator_TopRated,
	LevelCreator_New,
	LevelCreator_Download,
    LevelCreator_Create,
    DailyChallenge
}
