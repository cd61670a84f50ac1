/*
 * Extends modal options with a list of collapsible items and an optional argument dictionary,
 * which only the first constructor sets.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;

namespace Discovery.Client.Components.Users;
public class ModalOptionsCollapsibleList : ModalOptions
{
    public ModalOptionsCollapsibleList(
        List<CollapsibleListItem> collapsibleListItems,
        Dictionary<string, object> args,
        ModalType modalType,
        string title,
        IModalButton closeButton,
        params IModalButton[] buttons)
        : base(modalType, title, closeButton, buttons)
    {
        CollapsibleListItems = collapsibleListItems;
        Args = args;
    }

    public ModalOptionsCollapsibleList(
        List<CollapsibleListItem> collapsibleListItems,
        ModalType modalType,
        string title,
        IModalButton closeButton,
        params IModalButton[] buttons)
        : base(modalType, title, closeButton, buttons)
    {
        CollapsibleListItems = collapsibleListItems;
    }

    public List<CollapsibleListItem> CollapsibleListItems { get; set; }

    public Dictionary<string, object> Args { get; set; }

    /// <summary>
    /// Only type "string" reads Args: a stored value is cast to string, a missing key gives an
    /// empty string, and any other type returns a new bare object. Args must be set first, since
    /// the second constructor leaves it null and the lookup would then throw.
    /// </summary>
    public object GetDictionnaryValue(string key, string type)
    {
        if (type == "string")
        {
            if (Args.TryGetValue(key, out object value))
            {
                return (string)value;
            }
            else
            {
                return string.Empty;
            }
        }
        else
        {
            return new object();
        }
    }
}
