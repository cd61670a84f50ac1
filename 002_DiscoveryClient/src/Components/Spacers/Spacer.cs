/*
 * Renders an empty div whose classes set a spacing step and a direction; each SpacerN subclass
 * only fixes the step N, from 1 to 6.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Spacers;

public abstract class SpacerBase : ComponentBase
{
    [Parameter] public bool Vertical { get; set; }
    [Parameter] public bool Horizontal { get; set; }

    /// <summary>
    /// Supplied by each subclass and written into the class name.
    /// </summary>
    protected abstract int Size { get; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Spacer3 with Vertical set renders spacer spacer-3 vertical; both flags can be set
        // together.
        builder.AddAttribute(1, "class", $"spacer spacer-{Size}{(Vertical ? " vertical" : "")}{(Horizontal ? " horizontal" : "")}");
        builder.CloseElement();
    }
}

public class Spacer1 : SpacerBase { protected override int Size => 1; }
public class Spacer2 : SpacerBase { protected override int Size => 2; }
public class Spacer3 : SpacerBase { protected override int Size => 3; }
public class Spacer4 : SpacerBase { protected override int Size => 4; }
public class Spacer5 : SpacerBase { protected override int Size => 5; }
public class Spacer6 : SpacerBase { protected override int Size => 6; }
