/*
 * Base for data-driven UI items whose layout width can be set.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ItemDisplay<T> : DataDrivenUI<T>
{
    [SerializeField]
    private LayoutElement layoutElement;

    public void SetPreferredWidth(float width)
    {
        // The serialized layoutElement must be assigned before this is called.
        layoutElement.preferredWidth = width;
    }
}
