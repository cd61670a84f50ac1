using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Filter;

/// <summary>
/// Holds filter values in a TModel created by reflection. Only property names passed to CreateValue
/// or CreateEventCallback are tracked for Reset and CanReset.
/// </summary>
public class FilterContext<TModel> where TModel : class
{
    /// <summary>
    /// Instance du model.
    /// </summary>
    private readonly TModel _model;

    /// <summary>
    /// Composant qui utilise ce contexte
    /// </summary>
    public DataGrid<TModel> DataGrid { get; set; }

    /// <summary>
    /// Nom des propriétés généré a travers le contexte.
    /// </summary>
    private readonly HashSet<string> _generatedProperty = new();

    /// <inheritdoc cref="FilterContext{TModel}"/>
    public FilterContext()
    {
        // TModel needs a public parameterless constructor, or this throws.
        _model = Activator.CreateInstance<TModel>();
    }

    /// <summary>
    /// Permet de crée une value pour stocker une valeur.
    /// </summary>
    /// <typeparam name="T">Type de la valeur.</typeparam>
    /// <param name="propertyName">Nom de la propriété sur le model.</param>
    /// <param name="convertExpression">Expression qui permet de convertir le résultat en type passé en paramètre.</param>
    /// <returns>Valeur.</returns>
    public T CreateValue<T>(string propertyName, Func<object, T> convertExpression = default)
    {
        // The name is tracked even if the property does not exist; later lookups skip or treat it
        // as empty.
        _generatedProperty.Add(propertyName);

        var result = GetPropertyValue(propertyName);
        if(convertExpression != null)
        {
            return convertExpression(result);
        }

        // An unknown property yields null, and casting null to a non-nullable value type throws.
        return (T)result;
    }

    /// <summary>
    /// Permet de crée une callback sur une propriété.
    /// </summary>
    /// <typeparam name="T">Type de la valeur.</typeparam>
    /// <param name="propertyName">Nom de la propriété sur le model.</param>
    /// <param name="convertExpression">Expression qui permet de convertir le résultat en type passé en paramètre.</param>
    /// <returns>Valeur.</returns>
    public EventCallback<T> CreateEventCallback<T,T2>(string propertyName, Func<T, T2> convertExpression = default)
    {
        _generatedProperty.Add(propertyName);

        var propertyInfo = _model.GetType().GetProperty(propertyName);
        var targetExpression = Expression.Constant(_model);
        // Throws ArgumentException if the model has no such property.
        var propertyExpression = Expression.Property(targetExpression, propertyName);
        var valueParameterExpression = Expression.Parameter(typeof(T), "value");

        Expression valueAssignExpression = valueParameterExpression;

        if (convertExpression != null)
        {
            valueAssignExpression = Expression.Call(
                Expression.Constant(convertExpression.Target),
                convertExpression.Method,
                valueParameterExpression);
        }

        // Compiles value => _model.Property = convert(value). The converter's result must be
        // assignable to the property type.
        var assignExpression = Expression.Lambda<Action<T>>(
            Expression.Assign(propertyExpression, valueAssignExpression),
            valueParameterExpression);

        // The receiver is not a component, so invoking the callback does not by itself trigger a
        // render.
        return EventCallback.Factory.Create(this, assignExpression.Compile());
    }

    /// <summary>
    /// Permet de récupérer la valeur d'une propriété.
    /// </summary>
    /// <param name="propertyName">Nom de la propriété.</param>
    /// <returns>Valeur de la propriété.</returns>
    public object GetPropertyValue(string propertyName)
    {
        var propertyInfo = GetPropertyInfo(propertyName);
        if(propertyInfo == default)
        {
            return default;
        }
        return propertyInfo.GetValue(_model);
    }

    /// <summary>
    /// Permet de reset le filtre.
    /// </summary>
    public void Reset()
    {
        // Only tracked properties are reset: value types go to their zero value, reference types
        // to null.
        foreach (var propertyName in _generatedProperty)
        {
            var propertyInfo = GetPropertyInfo(propertyName);
            if (propertyInfo == default)
            {
                continue;
            }

            var defaultValue = CreateDefaultValue(propertyInfo.PropertyType);
            var value = propertyInfo.GetValue(_model);

            if (defaultValue != value)
            {
                propertyInfo.SetValue(_model, defaultValue);
            }
        }
    }

    /// <summary>
    /// Permet de réinitialisé le datagrid.
    /// </summary>
    /// <returns>Vrai si le filtre a bien été réinitialisé.</returns>
    public async Task<bool> ResetDataGridAsync()
    {
        // No grid is attached, so there is nothing to refresh.
        if(DataGrid == default)
        {
            return false;
        }

        // Permet de n'avoir qu'un seul appel au serveur.
        DataGrid.LockRefresh();

        // Becomes true as soon as one rule differs from its type's default.
        var hasBeenReseted = false;
        foreach (var filter in DataGrid.FilterRules)
        {
            var defaultValue = CreateDefaultValue(filter.DataType);
            var value = filter.Value;
            if (defaultValue != value)
            {
                filter.Value = defaultValue;
                hasBeenReseted = true;
            }
        }

        // Aucun filtre n'a été remis.
        if (!hasBeenReseted)
        {
            // The unlock is needed on this path too, or the grid stays locked.
            DataGrid.UnlockRefresh();
            return false;
        }

        // The model is reset only when the grid had something to reset.
        Reset();

        // Unlocked before the update so this single refresh actually reaches the server.
        DataGrid.UnlockRefresh();
        await DataGrid.UpdateFilterAsync();
        return true;
    }

    /// <summary>
    /// Permet de définir la valeur d'une propriété.
    /// </summary>
    /// <param name="propertyName">Nom de la propriété.</param>
    /// <param name="value">Valeur de la propriété.</param>
    public void SetValue(string propertyName, object value)
    {
        // Unknown names are ignored. Names set here are not tracked, so Reset leaves them alone.
        var propertyInfo = GetPropertyInfo(propertyName);
        if (propertyInfo == default)
        {
            return;
        }

        propertyInfo.SetValue(_model, value);
    }

    /// <summary>
    /// Permet de savoir si l'objet est vide c'est à dire si aucun filtre ne peux être réinitialisé.
    /// </summary>
    /// <returns>Vrai si l'objet est vide</returns>
    public bool IsEmpty()
    {
        return !CanReset();
    }

    /// <summary>
    /// Permet de récupérer le <see cref="PropertyInfo"/> correspondant à la propriété sur le model.
    /// </summary>
    /// <param name="propertyName">Nom de la propriété.</param>
    /// <returns><see cref="PropertyInfo"/>.</returns>
    private PropertyInfo? GetPropertyInfo(string propertyName)
    {
        return _model.GetType().GetProperty(propertyName);
    }

    /// <summary>
    /// Permet de crée une valeur par défaut d'une propriété.
    /// </summary>
    /// <param name="propertyType">Type de la propriété.</param>
    /// <returns>Valeur par défaut.</returns>
    private static object CreateDefaultValue(Type? propertyType)
    {
        if (propertyType == default)
        {
            return default;
        }

        // Examples: int gives 0, DateTime gives DateTime.MinValue, int? gives null, string gives
        // null.
        if (propertyType.IsValueType)
        {
            return Activator.CreateInstance(propertyType);
        }

        return default;
    }

    /// <summary>
    /// Permet de savoir si il y a des propriétés non réinitialisées.
    /// </summary>
    /// <returns><code>true</code> si des propriétés non traitées ne sont pas lié au datagrid.</returns>
    public bool CanReset()
    {
        // True as soon as one tracked property holds a non-default value. A blank or
        // whitespace-only string counts as empty: "  " is not resettable, "abc" is.
        foreach(var propertyName in _generatedProperty)
        {
            var propertyType = GetPropertyInfo(propertyName)?.PropertyType;
            var defaultValue = CreateDefaultValue(propertyType);
            var value = GetPropertyValue(propertyName);

            if (defaultValue == default && value == default)
            {
                continue;
            }

            if (defaultValue == default && value != default && propertyType == typeof(string) && string.IsNullOrWhiteSpace((string)value))
            {
                continue;
            }
            if (defaultValue == default && value != default)
            {
                return true;
            }

            // Equals compares boxed values by content: a boxed 0 equals 0, while 5 makes the
            // filter resettable.
            if (!defaultValue.Equals(value))
            {
                return true;
            }
        }

        return false;
    }
}
