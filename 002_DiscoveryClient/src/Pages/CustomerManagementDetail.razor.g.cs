namespace Discovery.Client.Pages
{
    using Microsoft.AspNetCore.Components;
    using Discovery.BusinessLogic;
    using Discovery.BusinessLogic.Services;
    using Discovery.Client.Components.CustomerManagement.DetailInformationsTab;
    using Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab;
    using Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;
    using Discovery.Client.Services;
        using Privivan.Blazor.Components.DataGrid;
    using IbanNet.DependencyInjection;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.Extensions.Localization;
    using ZalnoMex.Blazor.MVVM;
    using System.Security.Claims;
    public partial class CustomerManagementDetail : ComponentBase, IWithBreadcrumbPage
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Discovery.Client.Components.Headers.PageNavHeader>(0);
            __builder.AddAttribute(1, "Links", 
               NavigationLinks
            );
            __builder.CloseComponent();
            if (MediaQueries.IsDesktop)
            {
                if (Page == "logiciels-et-services")
                {
                    __builder.OpenComponent<Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab.Softwares>(2);
                    __builder.AddAttribute(3, "CustomerPcfCode", 
                     CustomerPcfCode
                    );
                    __builder.AddAttribute(4, "IsWithoutLicence", 
                     CustomerManagementDetailPageCache.IsWithoutLicence
                    );
                    __builder.CloseComponent();
                }
                else if (Page == "informations")
                {
                    __builder.OpenComponent<Discovery.Client.Components.CustomerManagement.DetailInformationsTab.Informations>(5);
                    __builder.AddAttribute(6, "CustomerPcfCode", 
                     CustomerPcfCode
                    );
                    __builder.CloseComponent();
                }
                else if (Page == "versions-essai")
                {
                    __builder.OpenComponent<Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab.CustomerManagementDetailTrialVersions>(7);
                    __builder.AddAttribute(8, "CustomerPcfCode", 
                     CustomerPcfCode
                    );
                    __builder.AddAttribute(9, "CustomerEmail", 
                     PrimaryContactEmail
                    );
                    __builder.AddAttribute(10, "CustomerCompanyName", 
                     CustomerCompanyName
                    );
                    __builder.CloseComponent();
                }
            }
        }
    }
}
