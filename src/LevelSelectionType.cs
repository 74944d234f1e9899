/*
 * Ways a level is chosen, numbered from None at 0 to LevelEditorEdit at 7.
 */
using UnityEngine;

public enum LevelSelectionType { None, Normal, Endless, DailyChallenge, UserCreated, UserCreatedNoAd ,LevelEditorCreate, LevelEditorEdit}
