using UnityEngine;

//Base class for game objects/components that can be reset to their initial/current stage
public abstract class ResettableComponent : UpdatableMonoBehaviour
{

    public abstract void ResetComponent();

    /// <summary>
    /// Left empty so subclasses only need to implement ResetComponent.
    /// </summary>
    public override void OnUpdate(float deltaTime)
    {
    }
}
