// Stand-in for SharpVectors' SvgViewbox, the SVG renderer of SharpVectors.Converters.Wpf, which NuGet does not
// serve here. It keeps Source and draws nothing.
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public Uri Source { get; set; }
    }
}
