/*
 * A component that only holds an editable list of world level nodes and adds no behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class LevelNodesContainer : MonoBehaviour {
    #region Fields

    public List<WorldLevelNode> levelNodes = new List<WorldLevelNode>();

    #endregion

    #region Methods

    #endregion
}
