// Stand-in for Xamarin.Forms' ExportRendererAttribute (shipped with each platform): registers a
// renderer for an element type when Forms.Init scans the assemblies.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
