using System;
using System.Reflection;
using System.Xml;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>An XmlUrlResolver used by the sequence serializer to work around issues with 
	/// validating sequences loaded from memory streams rather than file streams.  Also,
	/// it mitigates any dependency on for .xsd files.</summary>
	public class SequenceXmlUrlResolver : XmlUrlResolver
	{
		/// <summary>
		/// Overriden to resolve any relative uri to a urn, with no file reference.
		/// </summary>
		/// <param name="baseUri"></param>
		/// <param name="relativeUri"></param>
		/// <returns></returns>
		public override Uri ResolveUri(Uri baseUri, string relativeUri)
		{			
			// The base URI is ignored and every relative URI becomes a urn, so no file path is
			// involved. For example, "Sequence.xsd" becomes "urn:Sequence.xsd", whose AbsolutePath
			// "Sequence.xsd" is matched in GetEntity.
			return new Uri(new Uri("urn:"),relativeUri);
		}

		/// <summary>
		/// Overriden to return a stream of a resource pulled out from the assembly if the URI is one of our .xsd files
		/// </summary>
		/// <param name="absoluteUri"></param>
		/// <param name="role"></param>
		/// <param name="ofObjectToReturn"></param>
		/// <returns></returns>
		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
		{
			object theObject;
			// Known schema names are served from embedded resources. GetManifestResourceStream
			// returns null when a resource name is not in the assembly. Any other URI goes to the
			// base resolver.
			switch(absoluteUri.AbsolutePath)
			{
				case "TMComponentModel.xsd":
					theObject = this.GetType().Assembly.GetManifestResourceStream("Agilent.TMFramework.Sequencing.Design.TMComponentModel.xsd");
					break;
				case "TMComponentModel_XMLTypes.xsd":
					theObject = this.GetType().Assembly.GetManifestResourceStream("Agilent.TMFramework.Sequencing.Design.TMComponentModel_XMLTypes.xsd");
					break;
				case "Sequence.xsd":
					theObject = this.GetType().Assembly.GetManifestResourceStream("Agilent.TMFramework.Sequencing.Design.Sequence.xsd");
					break;
				default:
					theObject = base.GetEntity(absoluteUri, role, ofObjectToReturn);
					break;
			}
			return theObject;
		}
	}
}
