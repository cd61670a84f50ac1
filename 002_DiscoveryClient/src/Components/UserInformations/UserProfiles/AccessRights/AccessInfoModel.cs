/*
 * Holds the data for one access-rights entry as settable properties with no logic: tier types,
 * profile names, three integer positions, a label, an optional icon, an open flag and a class.
 */
using Privivan.Authentification.Dtos;
using Privivan.Blazor.Components.Icon;

namespace Discovery.Client.Components.UserInformations.UserProfiles.AccessRights;

public class AccessInfoModel
{
    public List<TierType> TierTypes { get;set; }

    public List<string> Profiles { get;set; }

    public int Group { get; set; }
    public int Section { get; set; }

    public int Item { get; set; }

    public string Label { get; set; }

    public Icons? Icons { get; set; }

    public bool IsOpen { get; set; }

    public string Class { get; set; }
}
