using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.ViewModels.Forms;

/// <summary>
/// Async validation on top of EditContext: each EditContext keeps the async field validators and the
/// inputs registered on it. <see cref="ValidateAsync"/> runs the form validation and waits for the
/// validators it started (and the field checks in flight) before telling whether the form is valid;
/// the inputs show a loader while one of their fields is being checked.
/// </summary>
public static class EditContextExtensions
{
    /// <summary>How long <see cref="ValidateAsync"/> waits for validators that never report their end.</summary>
    public static TimeSpan AsyncValidationTimeout { get; set; } = TimeSpan.FromSeconds(30);

    private static readonly ConditionalWeakTable<EditContext, AsyncValidationRegistry> Registries = new();
    private static readonly ConditionalWeakTable<object, AsyncValidationRegistry> Owners = new();

    public static void RegisterAsyncValidator(this EditContext editContext, IAsyncFieldValidator validator)
    {
        ArgumentNullException.ThrowIfNull(editContext);
        ArgumentNullException.ThrowIfNull(validator);

        DisposeAsyncValidator(validator);
        var registry = Registries.GetValue(editContext, _ => new AsyncValidationRegistry());
        registry.Add(validator);
        Owners.AddOrUpdate(validator, registry);
    }

    public static void DisposeAsyncValidator(IAsyncFieldValidator validator)
    {
        if (validator is not null && Owners.TryGetValue(validator, out var registry))
        {
            registry.Remove(validator);
            Owners.Remove(validator);
        }
    }

    public static void RegisterAsyncValidatedInput(this EditContext editContext, IAsyncValidatedInput input)
    {
        ArgumentNullException.ThrowIfNull(editContext);
        ArgumentNullException.ThrowIfNull(input);

        DisposeAsyncValidatedInput(input);
        var registry = Registries.GetValue(editContext, _ => new AsyncValidationRegistry());
        registry.Add(input);
        Owners.AddOrUpdate(input, registry);
    }

    public static void DisposeAsyncValidatedInput(IAsyncValidatedInput input)
    {
        if (input is not null && Owners.TryGetValue(input, out var registry))
        {
            registry.Remove(input);
            Owners.Remove(input);
        }
    }

    /// <summary>
    /// Validates the form (DataAnnotations and every validator listening to OnValidationRequested),
    /// waits for the async validators to finish, and returns true when no validation message is left.
    /// </summary>
    public static async Task<bool> ValidateAsync(this EditContext editContext)
    {
        ArgumentNullException.ThrowIfNull(editContext);

        editContext.Validate();

        if (Registries.TryGetValue(editContext, out var registry))
        {
            await registry.WaitIdleAsync(AsyncValidationTimeout);
        }

        editContext.NotifyValidationStateChanged();
        return !editContext.GetValidationMessages().Any();
    }

    /// <summary>
    /// Removes every validation message of the form (all message stores) and marks all fields as
    /// unmodified, so the form shows as freshly loaded until the next change or validation.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields, typeof(EditContext))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields, "Microsoft.AspNetCore.Components.Forms.FieldState", "Microsoft.AspNetCore.Components.Forms")]
    [UnconditionalSuppressMessage("Trimming", "IL2075", Justification = "The fields are kept by the DynamicDependency attributes.")]
    public static void ResetValidation(this EditContext editContext)
    {
        ArgumentNullException.ThrowIfNull(editContext);

        foreach (var store in GetMessageStores(editContext))
        {
            store.Clear();
        }

        editContext.MarkAsUnmodified();
        editContext.NotifyValidationStateChanged();
    }

    /// <summary>
    /// EditContext gives no list of the message stores attached to it: they are read from its field
    /// states (each field state knows the stores holding messages for its field).
    /// </summary>
    [UnconditionalSuppressMessage("Trimming", "IL2075", Justification = "The fields are kept by the DynamicDependency attributes of ResetValidation.")]
    private static HashSet<ValidationMessageStore> GetMessageStores(EditContext editContext)
    {
        var stores = new HashSet<ValidationMessageStore>();
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;

        if (typeof(EditContext).GetField("_fieldStates", flags)?.GetValue(editContext) is not System.Collections.IDictionary fieldStates)
        {
            return stores;
        }

        foreach (var fieldState in fieldStates.Values)
        {
            if (fieldState?.GetType().GetField("_validationMessageStores", flags)?.GetValue(fieldState) is IEnumerable<ValidationMessageStore> fieldStores)
            {
                stores.UnionWith(fieldStores);
            }
        }

        return stores;
    }

    private sealed class AsyncValidationRegistry
    {
        private readonly Dictionary<IAsyncFieldValidator, ValidatorHandlers> _validators = new();
        private readonly List<IAsyncValidatedInput> _inputs = new();
        private readonly HashSet<IAsyncFieldValidator> _runningValidations = new();
        private readonly Dictionary<FieldIdentifier, int> _runningFieldValidations = new();
        private TaskCompletionSource? _idle;

        private bool IsIdle => _runningValidations.Count == 0 && _runningFieldValidations.Count == 0;

        public void Add(IAsyncFieldValidator validator)
        {
            if (_validators.ContainsKey(validator))
            {
                return;
            }

            var handlers = new ValidatorHandlers(
                () => _runningValidations.Add(validator),
                () => { _runningValidations.Remove(validator); CheckIdle(); },
                OnFieldValidationStart,
                OnFieldValidationEnd);

            validator.ValidationStart += handlers.Start;
            validator.ValidationEnd += handlers.End;
            validator.FieldValidationStart += handlers.FieldStart;
            validator.FieldValidationEnd += handlers.FieldEnd;
            _validators.Add(validator, handlers);
        }

        public void Remove(IAsyncFieldValidator validator)
        {
            if (!_validators.Remove(validator, out var handlers))
            {
                return;
            }

            validator.ValidationStart -= handlers.Start;
            validator.ValidationEnd -= handlers.End;
            validator.FieldValidationStart -= handlers.FieldStart;
            validator.FieldValidationEnd -= handlers.FieldEnd;
            _runningValidations.Remove(validator);
            CheckIdle();
        }

        public void Add(IAsyncValidatedInput input)
        {
            if (!_inputs.Contains(input))
            {
                _inputs.Add(input);
            }
        }

        public void Remove(IAsyncValidatedInput input) => _inputs.Remove(input);

        public async Task WaitIdleAsync(TimeSpan timeout)
        {
            if (!IsIdle)
            {
                _idle ??= new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                await Task.WhenAny(_idle.Task, Task.Delay(timeout));
            }

            // Lets a validator that reports its end before storing its messages finish storing them.
            await Task.Yield();
        }

        private void OnFieldValidationStart(FieldIdentifier fieldIdentifier)
        {
            _runningFieldValidations[fieldIdentifier] = _runningFieldValidations.GetValueOrDefault(fieldIdentifier) + 1;
            UpdateInputs(fieldIdentifier);
        }

        private void OnFieldValidationEnd(FieldIdentifier fieldIdentifier)
        {
            if (_runningFieldValidations.TryGetValue(fieldIdentifier, out var count))
            {
                if (count <= 1)
                {
                    _runningFieldValidations.Remove(fieldIdentifier);
                }
                else
                {
                    _runningFieldValidations[fieldIdentifier] = count - 1;
                }
            }

            UpdateInputs(fieldIdentifier);
            CheckIdle();
        }

        private void UpdateInputs(FieldIdentifier fieldIdentifier)
        {
            foreach (var input in _inputs.ToArray())
            {
                var fields = input.FieldIdentifiers;
                if (fields is null || !fields.Contains(fieldIdentifier))
                {
                    continue;
                }

                var isLoading = fields.Any(_runningFieldValidations.ContainsKey);
                if (input.IsLoading != isLoading)
                {
                    input.IsLoading = isLoading;
                }
            }
        }

        private void CheckIdle()
        {
            if (_idle is not null && IsIdle)
            {
                var idle = _idle;
                _idle = null;
                idle.TrySetResult();
            }
        }

        private sealed record ValidatorHandlers(
            Action Start,
            Action End,
            Action<FieldIdentifier> FieldStart,
            Action<FieldIdentifier> FieldEnd);
    }
}
