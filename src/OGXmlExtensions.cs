using System.IO;
using System.Xml;
using System.Xml.Serialization;

public static class OGXmlExtensions
{
    /// <summary>
    /// Serializes with XmlSerializer under rootName (the type's name when null). With
    /// omitDeclarationAndNamespaces false the XML declaration and the default namespaces stay.
    /// </summary>
    public static string ConvertObjectToXmlString(this object obj, string rootName, bool omitDeclarationAndNamespaces)
    {
        XmlSerializer serializer = rootName == null
            ? new XmlSerializer(obj.GetType())
            : new XmlSerializer(obj.GetType(), new XmlRootAttribute(XmlConvert.EncodeLocalName(rootName)));
        StringWriter sw = new StringWriter();
        if (omitDeclarationAndNamespaces)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                serializer.Serialize(writer, obj, namespaces);
            }
        }
        else
        {
            serializer.Serialize(sw, obj);
        }
        return sw.ToString();
    }
}
