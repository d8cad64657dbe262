using UnityEngine;

/// <summary>
/// Base of every screen. A GuiFrontend opens and closes its views and sets their Frontend.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public abstract class View : MonoBehaviour
{
    public GuiFrontend Frontend { get; set; }

    /// <summary>
    /// False while OnEnabled runs as the view opens, and true from then until it closes.
    /// </summary>
    public bool IsActive { get; private set; }

    protected abstract void OnInitialze();
    protected abstract void OnEnabled();
    protected abstract void OnDisabled();
    protected abstract void OnDeinitialze();

    /// <summary>
    /// Switches the view's input on and off through its CanvasGroup.
    /// </summary>
    public void ToogleInput(bool enabled)
    {
        GetComponent<CanvasGroup>().interactable = enabled;
    }

    /// <summary>
    /// Told false when another view opens on top of this one, and true when it is on top again.
    /// </summary>
    public virtual void OnFrontenedChanged(bool active)
    {
    }

    private void Awake()
    {
        OnInitialze();
    }

    private void OnEnable()
    {
        OnEnabled();
        IsActive = true;
    }

    private void OnDisable()
    {
        IsActive = false;
        OnDisabled();
    }

    private void OnDestroy()
    {
        OnDeinitialze();
    }

    protected virtual void Update()
    {
    }
}
