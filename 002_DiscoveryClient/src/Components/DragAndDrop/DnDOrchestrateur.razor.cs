using Microsoft.AspNetCore.Components;
namespace Discovery.Client.Components.DragAndDrop;

public partial class DnDOrchestrateur<T>
{
    /// <summary>
    /// Liste des données du container
    /// </summary>
    [Parameter]
    public IEnumerable<T> Data { get; set; }

    /// <summary>
    /// Liste des DnDlistes fille du container
    /// </summary>
    public List<DnDList<T>> Childrens = new();

    public T SelectedItem;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public Action<T> AddAction { get; set; }


    /// <summary>
    /// DragMove uses this to find the payload's current list.
    /// </summary>
    [Parameter]
    public Func<T, T, bool> CompareItems { get; set; }

    [Parameter]
    public Func<T, bool> IsItemOnActionsList { get; set; }

    [Parameter]
    public Func<T, bool> IsItemOnActionsHistoryList { get; set; }

    [Parameter]
    public Func<T, bool> IsItemDesabledList { get; set; }

    // Element que l'on bouge d'une list à une autre
    public T Payload { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

    }

    /// <summary>
    /// Ajouter une DnDListe fille au conteneur
    /// </summary>
    /// <param name="dnDropList"></param>
    public void AddChild(DnDList<T> dnDropList)
    {
        // There is no duplicate check, so a list added twice is visited twice by every move.
        Childrens.Add(dnDropList);
    }


    /// <summary>
    /// Ajouter un item a une liste
    /// </summary>
    /// <param name="idList"></param>
    /// <param name="item"></param>
    public void AddItemToList(string idList, T item)
    {
        // First throws InvalidOperationException when no child has this Id. With duplicate Ids the
        // first one registered wins.
        this.Childrens.First(w => w.Id.Equals(idList)).AddItem(item);
    }

    /// <summary>
    /// Enlever un item a une liste
    /// </summary>
    /// <param name="idList"></param>
    /// <param name="item"></param>
    public void RemoveItemToList(string idList, T item)
    {
        this.Childrens.Where(w => w.Id.Equals(idList)).First().RemoveItem(item);
    }

    /// <summary>
    /// Bouger un item d'une liste à une autre en click
    /// </summary>
    /// <param name="item"></param>
    /// <param name="source"></param>
    /// <returns></returns>
    public bool ClickMove(T item, DnDList<T> source)
    {
        var wasMoved = false;
        foreach (var liste in Childrens)
        {
            if (liste != source)
            {
                // A predicate call with false, false asks whether this list accepts the item. The
                // later call with true, false updates the item after it is added.
                if (liste.FilterPredicate.Invoke(item, false, false))
                {

                    wasMoved = true;

                    // Enlever item de la liste source
                    source.RemoveItem(item);

                    // L'ajouter la a la bonne liste 
                    liste.AddItem(item);

                    // Mettre à jour l'item
                    liste.FilterPredicate.Invoke(item, true, false);

                    // Ajouter a la liste de suivi de deplacement d actions
                    AddAction(item);

                  

                    // Only the first accepting list in Childrens order receives the item, so
                    // registration order decides which list wins.
                    break;
                }
            }
        }

        return wasMoved;
    }

    /// <summary>
    /// Bouger plusieur items d'une liste a une autre
    /// </summary>
    /// <param name="items"></param>
    /// <param name="source"></param>
    /// <returns></returns>
    public bool MoveAll(List<T> items , DnDList<T> source)
    {
        var moveAsDone = false;

        // The moves run over a copy, so the caller's collection can change during the moves
        // without breaking the loop.
        List<T> itemstomove = new();
        itemstomove.AddRange(items);

        foreach (var item in itemstomove)
        {
            // There is no break here. Each accepting list other than the source gets the item, and
            // each move records an action.
            foreach (var liste in Childrens)
            {
                if (liste != source)
                {
                    if (liste.FilterPredicate.Invoke(item, false, false))
                    {

                        moveAsDone = true;

                        // Enlever item de la liste source
                        source.RemoveItem(item);

                        // L'ajouter la a la bonne liste 
                        liste.AddItem(item);

                        // Mettre à jour l'item
                        liste.FilterPredicate.Invoke(item, true, false);

                        // Ajouter a la liste de suivi de deplacement d actions
                        AddAction(item);
                    }
                }
            }
        }

        return moveAsDone;
    }
    public bool DragMove(DnDList<T> source)
    {
        var causeModification = false;

        // Here source is the list being dropped on. This predicate result is returned only when
        // the payload is not found in another list.
        causeModification = source.FilterPredicate.Invoke(Payload, false,false);

        foreach (var liste in Childrens)
        {
            if (liste != source)
            {
                foreach (var item in liste.Items)
                {
                    if (CompareItems.Invoke(item, Payload))
                    {

                        liste.RemoveItem(Payload);
                       
                        source.AddItem(Payload);
                        source.FilterPredicate.Invoke(Payload, true, false);
                        AddAction(Payload);
                        // Returning right after RemoveItem stops the enumeration of liste.Items,
                        // which was just modified.
                        return true;

                    }
                }
            }
        }
        return causeModification;
    }

    public void AddToAction(T item)
    {
        AddAction(item);
    }

    /// <summary>
    /// Mettre a jour le messages qui indique le nombres d items dans la liste
    /// </summary>
    /// <param name="listId">Id de la liste pour laquelle on veut mettre à jour</param>
    /// <param name="updatedText">Texte a mettre a jour</param>
    public void UpdateCountItemsText(string listId, string updatedText)
    {
        // An unknown or null listId throws a NullReferenceException.
        Childrens.Where(c => c.Id == listId.ToString()).FirstOrDefault().RefreshCountItemsText(updatedText);
    }

    public bool IsItemOnActionList(T item)
    {
        // This throws when the matching delegate parameter was not supplied. The same holds for
        // the two methods below.
        return IsItemOnActionsList(item);
    }

    public bool IsItemOnActionHistoryList(T item)
    {
        return IsItemOnActionsHistoryList(item);
    }

    public bool IsItemDisabled(T item)
    {
        return IsItemDesabledList(item);
    }

    /// <summary>
    /// Prendre une liste et activer une bordure rouge lorsque la liste depasse la limite de temps alloué 
    /// </summary>
    /// <param name="listId"></param>
    /// <param name="hasError"></param>
    public void HasErrorMessage(string listId, bool hasError)
    {
        Childrens.Where(c => c.Id == listId.ToString()).FirstOrDefault().HasErrorMessage(hasError);
    }

    /// <summary>
    /// Lorsqu on appuie sur le bouton Nouvelle compilation. Vider toutes les listes et re les remplir avec les nouvelles donnée
    /// </summary>
    /// <param name="Datas"></param>
    public void UpdateNewDatas(IEnumerable<T> Datas)
    {
        // Data is replaced first. Each list is then cleared and refilled with the items it
        // accepts. The third argument true marks a refill.
        Data = Datas;
        foreach (var childrenList in Childrens)
        {
            childrenList.ClearDatas();

            foreach (var item in Data)
            {
                // An item accepted by several lists is added to each of them.
                if(childrenList.FilterPredicate.Invoke(item,false,true))
                {
                    AddItemToList(childrenList.Id, item);
                }
            }
        }
        StateHasChanged();
    }

}
