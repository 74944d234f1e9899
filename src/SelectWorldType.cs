/*
 * Two world-selection contexts: Menu_Create is 0 and Level_Editor is 1.
 */
using UnityEngine;

public enum SelectWorldType
{
    Menu_Create,
    Level_Editor
}
