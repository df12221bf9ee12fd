// Stand-in for Com.Caverock.Androidsvg.SVG and SVGParseException (AndroidSVG binding).
// The document is parsed as XML and kept; rendering draws nothing.
using System.IO;
using System.Xml;

namespace Com.Caverock.Androidsvg
{
    public partial class SVGParseException : Java.Lang.Exception
    {
        public SVGParseException(string message) : base(message) { }
        public SVGParseException(string message, System.Exception cause) : base(message, cause) { }
    }

    public partial class SVG : Java.Lang.Object
    {
        private SVG(XmlDocument document) { Document = document; }

        public XmlDocument Document { get; }

        public static SVG GetFromInputStream(Stream inputStream)
        {
            var document = new XmlDocument { XmlResolver = null };
            try
            {
                using (var reader = XmlReader.Create(inputStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    document.Load(reader);
                }
            }
            catch (XmlException exc)
            {
                throw new SVGParseException("SVG parse error: " + exc.Message, exc);
            }
            if (document.DocumentElement == null || document.DocumentElement.LocalName != "svg")
            {
                throw new SVGParseException("Root element is not <svg>");
            }
            return new SVG(document);
        }

        public void RenderToCanvas(Android.Graphics.Canvas canvas) { }
    }
}
