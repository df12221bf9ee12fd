// Stand-in for Org.Xml.Sax.IXMLReader (Mono.Android): the reader Html hands to a tag handler.
namespace Org.Xml.Sax
{
    public partial interface IXMLReader : Android.Runtime.IJavaObject
    {
    }
}
