/*
 * Builds the root component by hand: a Router scans this assembly for routable components, renders
 * a matched route through RouteView, and otherwise shows a fixed paragraph. The sequence numbers 0
 * to 6 stay fixed per call site, because the renderer diffs trees by them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace blazor2
{
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
            builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => found =>
            {
                found.OpenComponent<RouteView>(3);
                found.AddAttribute(4, "RouteData", routeData);
                found.CloseComponent();
            }));
            builder.AddAttribute(5, "NotFound", (RenderFragment)(notFound => notFound.AddMarkupContent(6, "<p>Sorry, there's nothing at this address.</p>")));
            builder.CloseComponent();
        }
    }
}
