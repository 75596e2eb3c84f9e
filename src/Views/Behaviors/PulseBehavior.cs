/*
 * Pulses an element's opacity between 1 and 0.4 on a 500 ms dispatcher timer while a bindable flag
 * is true, for the behavior and its two subclasses. Attaching copies and follows the element's
 * binding context, builds the timer and calls Update. Every later change of the flag also runs
 * Update, which either starts the timer or stops it and restores full opacity.
 */
namespace APP_FENROTIA_SignalR.Views.Behaviors;

/// <summary>
/// Fades its element in and out while its flag is on (a loading placeholder); it binds to the
/// element's binding context.
/// </summary>
public class PulseBehavior : Behavior<VisualElement>
{
    /// <summary>
    /// Update returns while no element is attached, so a value set before attaching takes effect
    /// when OnAttachedTo calls Update.
    /// </summary>
    public static readonly BindableProperty IsAnimatingProperty = BindableProperty.Create(nameof(IsAnimating), typeof(bool), typeof(PulseBehavior),
        propertyChanged: (bindable, _, _) => ((PulseBehavior)bindable).Update());

    private VisualElement _element;
    private IDispatcherTimer _timer;

    public bool IsAnimating { get => (bool)GetValue(IsAnimatingProperty); set => SetValue(IsAnimatingProperty, value); }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        _element = bindable;
        // A behavior does not get its element's binding context on its own; this copy gives a
        // binding on IsAnimating its source.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnBindingContextChanged;
        _timer = bindable.Dispatcher.CreateTimer();
        _timer.Interval = TimeSpan.FromMilliseconds(500);
        _timer.Tick += (_, _) => bindable.Opacity = bindable.Opacity < 1 ? 1 : 0.4;
        Update();
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        bindable.BindingContextChanged -= OnBindingContextChanged;
        _timer.Stop();
        _element = null;
        base.OnDetachingFrom(bindable);
    }

    private void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = _element.BindingContext;

    private void Update()
    {
        if (_element == null) return;
        if (IsAnimating)
            _timer.Start();
        else
        {
            _timer.Stop();
            _element.Opacity = 1;
        }
    }
}

public class LoadingAnimationBehavior : PulseBehavior { }

public class SkeletonBehavior : PulseBehavior
{
    /// <summary>
    /// This is the same property object under a second field name, so IsActive and IsAnimating read
    /// and write one value.
    /// </summary>
    public static readonly BindableProperty IsActiveProperty = IsAnimatingProperty;

    public bool IsActive { get => IsAnimating; set => IsAnimating = value; }
}
