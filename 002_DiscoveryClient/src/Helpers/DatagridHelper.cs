using System.Globalization;
using Privivan.Blazor.Components;
using Privivan.Common.Paginate;
using Privivan.Blazor.Components.DataGrid;
using Microsoft.AspNetCore.Components;
using Discovery.Dto.Saas;
using System.ComponentModel;
using GridCondition = Privivan.Blazor.Components.Condition;
using PaginateCondition = Privivan.Common.Paginate.Condition;

namespace Discovery.Client.Helpers;

public static class DatagridHelper
{
    public enum PaginationValues
    {
        DIX = 10,
        VINGT = 20,
        CINQUANTE = 50,
        CENT = 100,
    }

    public static readonly int[] PaginationStartValues = new int[]
    {
        (int)PaginationValues.DIX,
        (int)PaginationValues.VINGT,
        (int)PaginationValues.CINQUANTE,
        (int)PaginationValues.CENT
    };

    public static int[] CalculatePaginationIntArray(int totalItemCount)
    {
        var paginationStartValuesLength = Enum.GetValues(typeof(PaginationValues))
            .Cast<int>()
            .ToArray()
            .TakeWhile(value => value < totalItemCount)
            .Count();
        return paginationStartValuesLength switch
        {
            1 => new int[] { 10, 20 },
            2 => new int[] { 10, 20, 50 },
            3 or 4 => new int[] { 10, 20, 50, 100 },
            _ => new int[] { 10 },
        };
    }

    public static string ShowLicenceStatusError(DiscoverySaasLicenceStatus licenceStatus)
    {
        return licenceStatus switch
        {
            DiscoverySaasLicenceStatus.EnAttente => DataGridRessources.LicStatusEnAttente,
            DiscoverySaasLicenceStatus.ClosSaas => DataGridRessources.LicStatusClosSaas,
            DiscoverySaasLicenceStatus.PotNotUsed => DataGridRessources.LicStatusPotNotUsed,
            DiscoverySaasLicenceStatus.NotUsed => DataGridRessources.LicStatusNotUsed,
            DiscoverySaasLicenceStatus.NeedPatch => DataGridRessources.LicStatusNeedPatch,
            DiscoverySaasLicenceStatus.NotActive => DataGridRessources.LicStatusNotActive,
            DiscoverySaasLicenceStatus.Cancelled => DataGridRessources.LicStatusCancelled,
            DiscoverySaasLicenceStatus.Active => DataGridRessources.LicStatusActive,
            _ => DataGridRessources.LicStatusDefaultError
        };
    }

    public static readonly string[] DefaultDateTimeFormats =
    {
        "dd",
        "dd/MM",
        "dd/MM/yyyy",
    };

    public static object GetValueChangedFromString(Type dataType, string value, string[] formats = null)
    {
        if (value == null)
        {
            return null;
        }

        if (dataType.IsEnum)
        {
            if (Enum.TryParse(dataType, value, out var resEnum))
            {
                return resEnum;
            }
            else
            {
                return null;
            }
        }

        //Types list : https://docs.microsoft.com/fr-fr/dotnet/api/system.typecode?view=netcore-3.1
        switch (Type.GetTypeCode(dataType))
        {
            case TypeCode.Boolean:
                if (bool.TryParse(value, out var resBool))
                {
                    return resBool;
                }
                else
                {
                    return null;
                }
            case TypeCode.Char:
                if (value.Length == 1)
                {
                    return value[0];
                }
                else
                {
                    return null;
                }
            //TypeCode description : https://learn.microsoft.com/fr-fr/dotnet/api/system.typecode?view=netcore-3.1
            case >= TypeCode.SByte and <= TypeCode.Int64:
                if (long.TryParse(value, out var resLong))
                {
                    try
                    {
                        return Convert.ChangeType(resLong, dataType);
                    }
                    catch (OverflowException)
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            case TypeCode.UInt64:
                if (ulong.TryParse(value, out var resULong))
                {
                    return resULong;
                }
                else
                {
                    return null;
                }
            case >= TypeCode.Single and <= TypeCode.Decimal:
                if (decimal.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var resDecimal))
                {
                    return Convert.ChangeType(resDecimal, dataType);
                }
                else
                {
                    return null;
                }
            case TypeCode.DateTime:
                if (DateTime.TryParseExact(value, formats ?? DefaultDateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var resDate))
                {
                    return resDate;
                }
                else
                {
                    return null;
                }
            default:
                return string.IsNullOrEmpty(value) ? null : value;
        }
    }

    public static PaginateCondition ConvertCondition(GridCondition condition)
    {
        return condition switch
        {
            GridCondition.NotEmpty => PaginateCondition.NotEmpty,
            GridCondition.IsEmpty => PaginateCondition.IsEmpty,
            GridCondition.NotContains => PaginateCondition.NotContains,
            GridCondition.Contains => PaginateCondition.Contains,

            GridCondition.NotEquals => PaginateCondition.NotEquals,
            GridCondition.Equals => PaginateCondition.Equals,

            GridCondition.LessThanOrNull => PaginateCondition.LessThanOrNull,
            GridCondition.LessThan => PaginateCondition.LessThan,

            GridCondition.GreaterThanOrNull => PaginateCondition.GreaterThanOrNull,
            GridCondition.GreaterThan => PaginateCondition.GreaterThan,  
            _ => PaginateCondition.Contains
        };
    }

    public static RenderFragment SortNone =>
        builder => {
            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(2, "viewBox", "0 0 24 24");
            builder.AddAttribute(3, "class", "none");

            builder.OpenElement(4, "polygon");
            builder.AddAttribute(5, "points", "12,15.987 8.648,12.643 7.619,13.672 12,18.053 16.381,13.672 15.352,12.643");
            builder.CloseElement();

            builder.OpenElement(6, "polygon");
            builder.AddAttribute(7, "points", "12,8.013 15.352,11.357 16.381,10.328 12,5.947 7.619,10.328 8.648,11.357");
            builder.CloseElement();

            builder.CloseElement();
        };

    public static RenderFragment SortAscending =>
        builder => {
            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(2, "viewBox", "0 0 24 24");
            builder.AddAttribute(3, "class", "ascending");

            builder.OpenElement(4, "path");
            builder.AddAttribute(5, "d", "M7.41 15.41L12 10.83l4.59 4.58L18 14l-6-6-6 6z");
            builder.CloseElement();

            builder.CloseElement();
        };

    public static RenderFragment SortDescending =>
        builder => {
            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(2, "viewBox", "0 0 24 24");
            builder.AddAttribute(3, "class", "descending");

            builder.OpenElement(4, "path");
            builder.AddAttribute(5, "d", "M7.41 8.59L12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z");
            builder.CloseElement();

            builder.CloseElement();
        };

    public static string ActionColumnWidth(int actionCount = -1)
    {
        // 34 is IconSize, 8 is IconMarginEnd by default
        if (actionCount < 0)
        {
            return "4rem";
        }

        double ActionsWidth(int c)
        {
            const double iconSize = 34.0;
            double iconMarginEnd = iconSize;

            double width = 0;
            while (c > 0)
            {
                width += iconMarginEnd;
                iconMarginEnd = iconSize + 8;
                c--;
            }

            return (width + 32) / 16;
        }

        return Math.Max(6.0, ActionsWidth(actionCount)).ToString("F4", CultureInfo.InvariantCulture) + "rem";
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public class DataGridRessources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal DataGridRessources() {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Discovery.Client.Helpers.DataGridRessources", typeof(DataGridRessources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    public static string LicStatusActive {
        get {
            return ResourceManager.GetString("LicStatusActive", resourceCulture);
        }
    }
    
    public static string LicStatusCancelled {
        get {
            return ResourceManager.GetString("LicStatusCancelled", resourceCulture);
        }
    }
    
    public static string LicStatusClosSaas {
        get {
            return ResourceManager.GetString("LicStatusClosSaas", resourceCulture);
        }
    }
    
    public static string LicStatusDefaultError {
        get {
            return ResourceManager.GetString("LicStatusDefaultError", resourceCulture);
        }
    }
    
    public static string LicStatusEnAttente {
        get {
            return ResourceManager.GetString("LicStatusEnAttente", resourceCulture);
        }
    }
    
    public static string LicStatusNeedPatch {
        get {
            return ResourceManager.GetString("LicStatusNeedPatch", resourceCulture);
        }
    }
    
    public static string LicStatusNotActive {
        get {
            return ResourceManager.GetString("LicStatusNotActive", resourceCulture);
        }
    }
    
    public static string LicStatusNotUsed {
        get {
            return ResourceManager.GetString("LicStatusNotUsed", resourceCulture);
        }
    }
    
    public static string LicStatusPotNotUsed {
        get {
            return ResourceManager.GetString("LicStatusPotNotUsed", resourceCulture);
        }
    }
}
