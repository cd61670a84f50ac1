/*
 * Provides a base for Blazor components that validate form fields asynchronously. On
 * initialization it requires a cascading EditContext, registers itself as an async validator,
 * creates a ValidationMessageStore and lets the subclass hook edit-context events. Errors are
 * collected per field in a private dictionary and reach the message store only when StoreErrors
 * runs, which sends every message or just the first per field depending on PushAllErrors. Field
 * values are read through compiled property-getter delegates that subclasses place in
 * _getValueFuncs. Disposal unhooks the events and passes the instance to DisposeAsyncValidator.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Discovery.ViewModels.Forms;

namespace Discovery.Client.Components.Inputs;

public abstract class FieldValidatorBase<T> : ComponentBase, IAsyncFieldValidator, IDisposable
{
    /// <summary>
    /// Pending messages per field, kept apart from MessageStore until StoreErrors; lists are
    /// emptied by the clear methods but keys are never removed, so a field once pushed keeps an
    /// empty list.
    /// </summary>
    private readonly Dictionary<FieldIdentifier, List<string>> _storedMessages = new();
    /// <summary>
    /// Filled by subclasses and read by GetFieldValue; a field with no entry reads as default(T).
    /// </summary>
    protected readonly Dictionary<FieldIdentifier, Func<object, T>> _getValueFuncs = new();
    private bool _disposedValue;

    #region Events

    /// <summary>
    /// These events are raised only through the protected On* methods below, so subclasses decide
    /// when each fires.
    /// </summary>
    public event Action ValidationStart;
    public event Action ValidationEnd;
    public event Action<FieldIdentifier> FieldValidationStart;
    public event Action<FieldIdentifier> FieldValidationEnd;

    #endregion

    #region Cascading Parameters

    [CascadingParameter]
    protected EditContext CurrentEditContext { get; set; }

    #endregion

    #region Parameters

    [Parameter]
    public string ErrorMessage { get; set; }

    [Parameter]
    public bool PushAllErrors { get; set; }

    [Parameter] public bool IsViewModel { get; set; } = true;

    #endregion



    protected ValidationMessageStore MessageStore { get; private set; }

    #region Methods

    /// <summary>
    /// The EditContext check comes first because registration and the message store both need it;
    /// ConnectEditContextEvents runs last so subclass handlers can rely on MessageStore being set.
    /// </summary>
    protected override void OnInitialized()
    {

        if (CurrentEditContext == null)
        {
            throw new InvalidOperationException($"Le composant '{GetType()}' doit avoir un CascadingParameter de type '{nameof(EditContext)}'. " +
                $"Vous pouvez inclure '{GetType()}' dans un '{nameof(EditForm)}'.");
        }

        CurrentEditContext.RegisterAsyncValidator(this);

        //Création d'un MessageStore pour mon editcontext
        MessageStore = new(CurrentEditContext);

        ConnectEditContextEvents();
    }
    protected abstract void ConnectEditContextEvents();
    protected abstract void DisconnectEditContextEvents();

    #region Fields

    /// <summary>
    /// Rejects null, empty or whitespace names, then resolves the name against the edit context's
    /// model; a result equal to the default FieldIdentifier is rejected too.
    /// </summary>
    protected FieldIdentifier CheckFieldIntegrity(string fieldName)
    {
        if (string.IsNullOrWhiteSpace(fieldName))
        {
            throw new InvalidOperationException($"Vous devez fournir une valeur au paramètre '{nameof(fieldName)}'");
        }

        var fieldIdentifier = CurrentEditContext.Field(fieldName);

        if (fieldIdentifier.Equals(default(FieldIdentifier)))
        {
            throw new InvalidOperationException($"Aucun champ trouvé sous le nom '{fieldName}'.");
        }

        return fieldIdentifier;
    }

    /// <summary>
    /// Builds model =&gt; ((M)model).FieldName, where M is the runtime type of
    /// fieldIdentifier.Model, so the delegate only accepts models of that type; building throws if
    /// M has no such property or its type does not fit T.
    /// </summary>
    protected Func<object, T> CompileFunc(ref FieldIdentifier fieldIdentifier)
    {
        ParameterExpression model = Expression.Parameter(typeof(object), "model");

        Expression<Func<object, T>> exp = Expression.Lambda<Func<object, T>>(
            Expression.Property(
                Expression.Convert(model, fieldIdentifier.Model.GetType()),
                fieldIdentifier.FieldName
            ),
            model
        );

        Func<object, T> res = exp.Compile();

        return res;
    }

    /// <summary>
    /// Returns default(T) when no getter is registered, so a missing getter cannot be told apart
    /// from a field holding the default value.
    /// </summary>
    protected T GetFieldValue(ref FieldIdentifier fieldIdentifier)
    {
        if (!_getValueFuncs.TryGetValue(fieldIdentifier, out Func<object, T> func))
        {
            return default(T);
        }

        T value = func(fieldIdentifier.Model);

        return value;
    }
    #endregion

    #region Events

    protected void OnValidationStart()
    {
        ValidationStart?.Invoke();
    }

    protected void OnValidationEnd()
    {
        ValidationEnd?.Invoke();
    }

    protected void OnFieldValidationStart(FieldIdentifier fieldIdentifier)
    {
        FieldValidationStart?.Invoke(fieldIdentifier);
    }

    protected void OnFieldValidationEnd(FieldIdentifier fieldIdentifier)
    {
        FieldValidationEnd?.Invoke(fieldIdentifier);
    }

    #endregion

    #region Errors

    /// <summary>
    /// Counts only pending messages, not what MessageStore currently holds.
    /// </summary>
    protected bool HasErrors()
    {
        int count = _storedMessages
            .Sum(s => s.Value.Count);

        return count > 0;
    }

    protected bool HasErrors(FieldIdentifier fieldIdentifier)
    {
        if (_storedMessages.TryGetValue(fieldIdentifier, out List<string> messages) && messages.Any())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Permet de store une erreur pour un champs, mais ne l'émet pas dans le validationStore
    /// </summary>
    /// <param name="fieldIdentifier"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    protected bool PushError(FieldIdentifier fieldIdentifier, string message)
    {
        if (!_storedMessages.TryGetValue(fieldIdentifier, out var messages))
        {
            messages = new();
            _storedMessages.Add(fieldIdentifier, messages);
        }

        // Duplicate messages for the same field are ignored; true means the message was new.
        if (!messages.Contains(message))
        {
            messages.Add(message);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a copy, so callers may iterate while errors are pushed or removed.
    /// </summary>
    protected IEnumerable<string> GetErrors(FieldIdentifier fieldIdentifier)
    {
        if (!_storedMessages.TryGetValue(fieldIdentifier, out var messages))
        {
            return Array.Empty<string>();
        }

        return messages.ToArray();
    }

    protected bool RemoveError(FieldIdentifier fieldIdentifier, string message)
    {
        if (_storedMessages.TryGetValue(fieldIdentifier, out var messages))
        {
            // Removes every equal message and returns true if at least one was found.
            return messages.RemoveAll(m => m == message) > 0;
        }

        return false;
    }

    /// <summary>
    /// Only this overload clears MessageStore; the per-field overloads touch pending messages
    /// alone. The result reflects pending lists only: true if any had messages.
    /// </summary>
    protected bool ClearErrors()
    {

        MessageStore.Clear();

        bool hasRemovedElements = false;

        foreach (var storedMessage in _storedMessages)
        {
            if (!hasRemovedElements && storedMessage.Value.Any())
            {
                hasRemovedElements = true;
            }
            storedMessage.Value.Clear();
        }

        return hasRemovedElements;
    }

    protected bool ClearErrors(FieldIdentifier fieldIdentifier)
    {
        if (_storedMessages.TryGetValue(fieldIdentifier, out var messages))
        {
            bool hasRemovedElements = messages.Any();
            messages.Clear();

            return hasRemovedElements;
        }

        return false;
    }

    /// <summary>
    /// Retire les erreurs SAUF celles passées par la fonction
    /// </summary>
    protected bool ClearErrors(FieldIdentifier fieldIdentifier, Predicate<string> except)
    {
        if (_storedMessages.TryGetValue(fieldIdentifier, out var messages))
        {
            // Keeps the messages for which except returns true; for example with except = m =>
            // m.StartsWith("Server"), the list ["Required", "Server error"] becomes ["Server
            // error"] and the call returns true.
            return messages.RemoveAll(messages => !except(messages)) > 0;
        }

        return false;
    }

    /// <summary>
    /// Adds to MessageStore without clearing it first; ClearErrors() is the method that empties it.
    /// </summary>
    protected void StoreErrors()
    {
        foreach (var mesages in _storedMessages)
        {
            if (PushAllErrors)
            {
                //Dans ce cas, on envoi toutes les erreurs à l'affichage
                foreach (var message in mesages.Value)
                {
                    MessageStore.Add(mesages.Key, message);
                }
            }
            else
            {
                //Dans ce cas, on envoi uniquement la première erreur parmis la liste trouvée
                if (mesages.Value.Any())
                {
                    // Insertion order decides which message shows: the first one pushed for the
                    // field.
                    var firstMessage = mesages.Value.First();

                    MessageStore.Add(mesages.Key, firstMessage);
                }
            }

        }
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag turns repeated Dispose calls into no-ops.
        if (!_disposedValue)
        {
            if (disposing)
            {
                // Event handlers are unhooked before the validator is passed to
                // DisposeAsyncValidator.
                DisconnectEditContextEvents();

                EditContextExtensions.DisposeAsyncValidator(this);
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #endregion
}
