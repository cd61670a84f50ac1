using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs;

public partial class DiscoveryInputCheckbox : ComponentBase, IDisposable
{
    /// <summary>
    /// Bool saying if we are using the edit context
    /// </summary>
    [Parameter]
    public bool UseEditContext { get; set; } = true;

    /// <summary>
    /// An identifier used to bind the <see cref="Label"/> and the 
    /// checkbox input <see cref="IElementReference"/>
    /// </summary>
    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [CascadingParameter]
    private EditContext CascadedEditContext { get; set; }

    [CascadingParameter]
    private DiscoveryInputCheckboxGroup Group { get; set; }

    [Parameter]
    public bool IsGroupParent { get; set; } = false;

    /// <summary>
    /// Text displayed by the component
    /// </summary>
    [Parameter]
    public string Label { get; set; }

    /// <summary>
    /// Is the unique or derived value from <see cref="Group"/>
    /// </summary>
    [Parameter]
    public bool Value { get; set; } = false;

    /// <summary>
    /// Call back with individual <see cref="Value"/>
    /// </summary>
    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<bool>> ValueExpression { get; set; }

    [Parameter]
    public EventCallback MouseDown { get; set; }

    [Parameter]
    public EventCallback MouseUp { get; set; }

    [Parameter]
    public EventCallback TouchStart { get; set; }

    [Parameter]
    public EventCallback TouchEnd { get; set; }

    /// <summary>
    /// The template of the tooltip
    /// </summary>
    [Parameter]
    public RenderFragment TooltipTemplate { get; set; }

    [Parameter]
    public bool NoPointerEvents { get; set; } = false;

    /// <summary>
    /// To add extra attributes to the input like class
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes
    {
        get { return _additionalAttributes; } 
        set { _additionalAttributes = value; }
    }
    private Dictionary<string, object> _additionalAttributes;

    private bool _disposedValue;

    private EditContext EditContext { get; set; }
    private FieldIdentifier FieldIdentifier { get; set; }

    private bool CurrentValue
    {
        get { return Value; }
        set
        {
            // Equal values return early, so no change is reported and nothing is pushed to the
            // group. This guard also ends the loop where a parent pushes to its children, each
            // child reports back to the group, and the group recomputes the parent.
            if (value == Value)
                return;

            Value = value;
            // The caption state follows the new bool, which clears a partial state once the value
            // is set directly.
            PartialValue = BoolToState(Value);
            NotifyValueChanged();
        }
    }

    /// <summary>
    /// The value purely used to determine what the caption should look like
    /// </summary>
    private CheckboxState PartialValue { get; set; }

    private string DisabledClass => Disabled ? "disabled" : string.Empty;

    private string PartialCheckedCssClass
        => (PartialValue == CheckboxState.Partial) ? "partial" : string.Empty;

    private string NoPointerEventsStyle => 
        NoPointerEvents 
            ? "pointer-events: none;" 
            : string.Empty;

    /// <summary>
    /// A "class" entry is used only when it holds a string.
    /// </summary>
    private string CssClass
        => AdditionalAttributes != null
            && AdditionalAttributes.TryGetValue("class", out object c)
            && c is string
            ? c as string
            : string.Empty;

    /// <summary>
    /// EditContext is only set when UseEditContext is true, so this must not be evaluated
    /// otherwise.
    /// </summary>
    private string FieldIdentifierCssClass
        => UseEditContext
            ? EditContext.FieldCssClass(FieldIdentifier)
            : string.Empty;

    /// <summary>
    /// Only a real bool counts. A "disabled" entry holding any other type leaves the box enabled.
    /// </summary>
    private bool Disabled
        => AdditionalAttributes != null
            && AdditionalAttributes.TryGetValue("disabled", out object d)
            && d is bool
            ? (bool)d
            : false;

    /// <summary>
    /// Parameters are assigned here by hand, and the base receives an empty view.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (UseEditContext)
        {
            // The edit context is captured and the validation handler subscribed only on the first
            // call. Later calls only check that the cascaded context is the same instance.
            if (EditContext == null)
            {
                if (CascadedEditContext == null)
                    throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
                      $"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
                      $"an {nameof(EditForm)}.");

                if (ValueExpression == null)
                    throw new InvalidOperationException($"{GetType()} requires a key for the 'ValueExpression' " +
                      $"parameter. Normally this is provided automatically when using 'bind-Value'.");

                EditContext = CascadedEditContext;
                FieldIdentifier = FieldIdentifier.Create(ValueExpression);
                EditContext.OnValidationRequested += EditContext_OnValidationRequested;
            }
            else if (CascadedEditContext != EditContext)
            {
                throw new InvalidOperationException($"{GetType()} does not support changing the " +
                  $"{nameof(EditContext)} dynamically.");
            }

            // The dictionary is passed by ref because the helper may replace it, and the CssClass
            // and Disabled getters read it afterwards.
            DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(
                EditContext, FieldIdentifier, ref _additionalAttributes);
        }

        // We don't want the base class implementation to automatically supply parameters
        // to us, because if it did, it would set the EditContext if you supplied the
        // EditForm with an explicit value.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnInitialized()
    {
        if (UseEditContext)
            _validationMessageStore = new ValidationMessageStore(EditContext);

        // Registration runs after SetParametersAsync, so Group and IsGroupParent already hold
        // their final values.
        if (Group != null)
        {
            if (IsGroupParent)
            {
                Group.SetParent(this);
            }
            else
            {
                Group.AddChild(this);
                // Only children listen for parent changes. Dispose relies on this and unsubscribes
                // children only.
                Group.ParentChanged += Group_ParentChanged;
            }
        }
    }

    /// <summary>
    /// When the subset changes
    /// </summary>
    /// <param name="subset"></param>
    public void SubsetChanged(IEnumerable<bool> subset)
    {
        // All returns true for an empty sequence, so a group with no values shows as checked.
        if (subset.All(a => a))
        {
            if(PartialValue != CheckboxState.Checked)
            {
                PartialValue = CheckboxState.Checked;
                // If Value is already true, because a partial parent keeps its last bool, the
                // setter returns early and nothing is notified.
                CurrentValue = true;
            }
        }
        else if (subset.All(a => !a))
        {
            if (PartialValue != CheckboxState.Unchecked)
            {
                PartialValue = CheckboxState.Unchecked;
                CurrentValue = false;
            }
        }
        else
        {
            // A partial state only changes the display. Value keeps its last bool and nobody is
            // notified.
            if (PartialValue != CheckboxState.Partial)
            {
                PartialValue = CheckboxState.Partial;
            }
        }
    }

    private void NotifyValueChanged()
    {
        if (ValueChanged.HasDelegate)
        {
            // The callback is started but not awaited, so its completion and any exceptions are
            // not observed here.
            ValueChanged.InvokeAsync(Value);
        }

        if (Group != null)
        {
            if (IsGroupParent)
            {
                // A parent pushes its bool to every child through ParentChanged.
                Group.OnParentChanged(Value);
            }
            else
            {
                // A child asks the group to recompute the parent from its siblings.
                Group.OnChildChanged();
            }
        }

        if (UseEditContext)
        {
            // Call the edit context to tell him that the value has changed. 
            // So he is going to run the binded function of the model that he holds
            EditContext.NotifyFieldChanged(FieldIdentifier);
        }
    }

    #region helper

    // going from an enum checkbox state to a bool checkbox state
    private static bool StateToBool(CheckboxState state) => state != CheckboxState.Unchecked;

    // going from a bool checkbox state to an enum checkbox state
    private static CheckboxState BoolToState(bool @bool)
        => @bool ? CheckboxState.Checked : CheckboxState.Unchecked;

    // When we want to check equality between an enum checkbox state and a bool checkbox state
    private static bool IsStateEqualToBool(CheckboxState state, bool @bool)
        => (state == CheckboxState.Checked && @bool)
        || (state == CheckboxState.Unchecked && !@bool);

    #endregion

    #region Validation original code

    private ValidationMessageStore _validationMessageStore;

    private void EditContext_OnValidationRequested(object sender, ValidationRequestedEventArgs e)
    {
    }

    #endregion

    #region Group functions

    private void Group_ParentChanged(bool value)
    {
        // This goes through the setter, so a child whose value really changes reports back to the
        // group.
        CurrentValue = value;
    }
    #endregion


    private void OnMouseDown(MouseEventArgs args)
    {
        if (MouseDown.HasDelegate)
        {
            MouseDown.InvokeAsync();
        }
    }
    private void OnMouseUp(MouseEventArgs args)
    {
        if (MouseUp.HasDelegate)
        {
            MouseUp.InvokeAsync();
        }
    }
    private void OnTouchStart(TouchEventArgs args)
    {
        if (TouchStart.HasDelegate)
        {
            TouchStart.InvokeAsync();
        }
    }
    private void OnTouchEnd(TouchEventArgs args)
    {
        if (TouchEnd.HasDelegate)
        {
            TouchEnd.InvokeAsync();
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // This mirrors the subscription in OnInitialized, which only children make.
                if (Group != null && !IsGroupParent)
                {
                    Group.ParentChanged -= Group_ParentChanged;
                }
            }
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Ne modifiez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
