/*
 * Wraps each routed page's Body in one div with class container, a wrapper the host-page test
 * looks for in the served HTML.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace blazor2.Shared
{
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.AddContent(2, Body);
            builder.CloseElement();
        }
    }
}
