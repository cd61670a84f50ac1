/*
 * Keeps a list of form registrations and scrolls the browser to the first registered form that
 * reports a field in error. Register adds one node per EditContext and ignores repeats. Unregister
 * removes it. FocusInErrorInput checks nodes in registration order, awaits the chosen node's
 * actions, then calls the JavaScript function scrollToY. The top offset is the shared Padding if
 * set, else a header height fetched from JavaScript and cached.
 */
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.Inputs.Validations;

public class ErrorScrollerHandle:IEnumerable<ErrorScrollerHandleNode>
{
    private readonly IJSRuntime _jSRuntime;
    private int _headerHeight;
    private readonly List<ErrorScrollerHandleNode> _errorScrollerHandleNodes = new();

    public ErrorScrollerHandle(IJSRuntime jSRuntime)
    {
        _jSRuntime = jSRuntime;
    }

    public void Register(EditContext editContext, List<ErrorScrollerAction>?actions=null,ElementReference? elementReference=null,string? idSuffix=null,string? sectionId = null,int? padding=null, params string[] propertyNames)
    {
        if (Exists(editContext))
        {
            return;
        }
        // Padding is shared by all nodes, so each new registration overwrites it, even with null.
        Padding = padding;
        _errorScrollerHandleNodes.Add(new ErrorScrollerHandleNode(idSuffix,editContext,actions,elementReference,sectionId,propertyNames));
    }

    public void Register(EditContext editContext, List<ErrorScrollerAction>?actions=null,string? querySelector=null,string? idSuffix=null,string? sectionId = null,int? padding=null, params string[] propertyNames)
    {
        if (Exists(editContext))
        {
            return;
        }
        Padding = padding;
        _errorScrollerHandleNodes.Add(new ErrorScrollerHandleNode(idSuffix,editContext,actions,querySelector,sectionId,propertyNames));
    }
     
    public void Unregister(EditContext editContext)
    {
        if (Exists(editContext))
        {
            // Register allows one node per EditContext, so this removes at most that one.
            _errorScrollerHandleNodes.RemoveAll(e=>e.EditContext.Equals(editContext));
        }
    }

    public int? Padding { get; set; }

    public int HeaderHeight
    {
        get
        {
            // Zero means not read yet, so a header height of zero is fetched again on every
            // access. The cast throws unless the runtime implements IJSInProcessRuntime.
            if (_headerHeight==0)
            {
                _headerHeight=((IJSInProcessRuntime)_jSRuntime).Invoke<int>("getHeaderHeight");
            }

            return _headerHeight;
        }
    }

    public async Task FocusInErrorInput()
    {
        
        var fieldId = default(string);

        var currentNode= default(ErrorScrollerHandleNode);
        // The first node whose GetInErrorFieldId returns non-null wins; later nodes are not
        // checked.
        foreach (var node in _errorScrollerHandleNodes)
        {
            fieldId = node.GetInErrorFieldId();
            if (fieldId != null)
            {
                currentNode = node;
                break;
            }
        }
        
        // An empty id also ends the search above, but then nothing is scrolled.
        if (!string.IsNullOrEmpty(fieldId))
        {
            foreach (var action in currentNode.Actions)
            {
               await action.Action();
            }
            // A query selector outranks an element reference; with neither, null is sent. The
            // scroll target is the section id if set, else the field id.
            object? elementReference=null;
            if (!string.IsNullOrEmpty(currentNode.QuerySelector))
            {
                elementReference=currentNode.QuerySelector;
            }
            else
            {
                elementReference=currentNode.ElementReference.HasValue ? currentNode.ElementReference.Value:null;
            }
            ((IJSInProcessRuntime)_jSRuntime).InvokeVoid("scrollToY",currentNode.SectionId??fieldId, elementReference, 10, Padding.HasValue?Padding.Value:HeaderHeight);

        }

    }

    private bool Exists(EditContext editContext)
    {
        return _errorScrollerHandleNodes.Any(c=>c.EditContext.Equals(editContext));
    }

    public IEnumerator<ErrorScrollerHandleNode> GetEnumerator()
    {
        return _errorScrollerHandleNodes.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _errorScrollerHandleNodes.GetEnumerator();
    }
}
